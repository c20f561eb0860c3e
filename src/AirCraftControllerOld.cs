/*
 * Steers a physics body through its ConfigurableJoint. Start puts the joint's linear drives in
 * velocity mode and zeroes its targets. While userControl is set, Update turns the input axes and
 * the Shift/Control keys into a doMove call. doMove sets the joint's target angular velocity and,
 * through handleSpeedInc, its target linear velocity. Both doMove overloads write the shared
 * targetDir, and FixedUpdate turns the transform toward it each physics step by at most angSpeed
 * radians per second.
 */
using UnityEngine;

public class AirCraftControllerOld : MonoBehaviour {
	
	private ConfigurableJoint cg;
	
	public float cartSpring;
	public float cartDump;
	public float cartForce;
	
	public float angSpring;
	public float angDump;
	public float angForce;
	
	public bool userControl=true;
		
	public float maxCartSpeed;
	public float cartAcceleration;

	public float angSpeed;
		
	
	// Use this for initialization
	void Start () {
		cg = (ConfigurableJoint)gameObject.GetComponent(typeof(ConfigurableJoint));
		
		ConfJoint.setCartesianDrives(cg,JointDriveMode.Velocity,cartSpring,cartDump,cartForce);
		// Assigning the flag twice leaves its value as it was; only the two assignments take
		// place. The same pair recurs in Update and aFixedUpdate.
		cg.configuredInWorldSpace = !cg.configuredInWorldSpace;
		cg.configuredInWorldSpace = !cg.configuredInWorldSpace;
		cg.targetAngularVelocity = Vector3.zero;
		cg.targetPosition = Vector3.zero;
		
		targetDir = transform.forward;
	}
	
	// Update is called once per frame
	void Update () {
		cg.configuredInWorldSpace = !cg.configuredInWorldSpace;
		cg.configuredInWorldSpace = !cg.configuredInWorldSpace;		
		if( userControl){
			float vertical= Input.GetAxis("Vertical");
			float horizontal= Input.GetAxis("Horizontal");
			
			float speedInc=0;
			
			float angSpeedY = vertical*angSpeed;
			float angSpeedX = horizontal*angSpeed;
			
			if( Input.GetKey(KeyCode.LeftShift)) speedInc=1;
			if( Input.GetKey(KeyCode.LeftControl)) speedInc=-1;
			
			doMove(angSpeedY,angSpeedX,speedInc);
			
		}
		

	}
	
	/// <summary>
	/// Starts from the body's current speed, adds or subtracts cartAcceleration once per call
	/// without scaling by time, then clamps to 0..maxCartSpeed. For example, speed 4, acceleration
	/// 1, max 4.5 and speedInc 1 give 5, which is clamped to 4.5 and written as (0,0,-4.5).
	/// </summary>
	public void handleSpeedInc(float actualSpeed, float speedInc){
		if( speedInc < 0){
			actualSpeed-=cartAcceleration;
		}else if( speedInc>0){
			actualSpeed+=cartAcceleration;
		}
		
		if( actualSpeed>maxCartSpeed){
			actualSpeed = maxCartSpeed;
		}else if( actualSpeed <0){
			actualSpeed=0;
		}
		
		cg.targetVelocity = new Vector3(0,0,-actualSpeed);
	}
	
	
	
	public void doMove(float angularSpeedX,float angularSpeedY, float speedInc){
		Vector3 angular = Vector3.zero;
		angular.x = angularSpeedX;
		angular.y = angularSpeedY;
		
			
			angular.x = Mathf.Clamp(angular.x, -angSpeed, angSpeed);
			angular.y = Mathf.Clamp(angular.y, -angSpeed, angSpeed);
			
		cg.targetAngularVelocity = angular;
		// The joint turns the craft here, so FixedUpdate keeps the heading it flies now.
		targetDir = transform.forward;
		
		Vector3 velocity = rigidbody.velocity;
		float actualSpeed = velocity.magnitude;

		handleSpeedInc(actualSpeed,speedInc);
	}
	
	public Vector3 targetDir;
	public void  doMove ( Vector3 dir ,   float speedInc){
		
		targetDir = dir;
		
		Vector3 velocity = rigidbody.velocity;
		float actualSpeed = velocity.magnitude;
		
		handleSpeedInc(actualSpeed,speedInc);
	}
	
	public void  aFixedUpdate (){
		if( targetDir.magnitude > 0){
				
		

			Vector3 dir2 =  transform.InverseTransformDirection(targetDir);
			float angleDif = Vector3.Angle(Vector3.forward,dir2)*Mathf.Deg2Rad;
			float angleRatio;
			
			if( angleDif!=0){
				float speedRad = angleDif/Time.fixedDeltaTime;
				speedRad = Mathf.Clamp(speedRad,-angSpeed,angSpeed);
				speedRad*=Time.fixedDeltaTime;
				angleRatio = speedRad/angleDif;
			}else{
				angleRatio = 1;
			}

			
			Quaternion q = Quaternion.LookRotation(targetDir,transform.up);


				transform.rotation = Quaternion.Slerp(transform.rotation, q , angleRatio);
		}	
		
		cg.configuredInWorldSpace = !cg.configuredInWorldSpace;
		cg.configuredInWorldSpace = !cg.configuredInWorldSpace;
	}

	public void FixedUpdate(){
		Quaternion qq = Quaternion.identity;
		Transform t = transform;
		Vector3 dir = t.InverseTransformDirection(targetDir);
		float angleDif = Vector3.Angle(Vector3.forward,dir)*Mathf.Deg2Rad;
		float angleRatio;
		
		if( angleDif!=0){
			// angleDif/dt is the rate needed to close the gap in one step; it is capped at
			// angSpeed and turned back into an angle. With dt 0.02, angSpeed 2 and a 0.1 rad gap,
			// the rate 5 is capped to 2, the step is 0.04 rad and the Slerp fraction is 0.4.
			float speedRad = angleDif/Time.fixedDeltaTime;
			speedRad = Mathf.Clamp(speedRad,-angSpeed,angSpeed);
			speedRad*=Time.fixedDeltaTime;
			angleRatio = speedRad/angleDif;
		}else{
			angleRatio = 1;
		}

		qq.SetFromToRotation(Vector3.forward, dir);
		// Right-multiplying applies the partial rotation in the craft's local frame, which is the
		// frame dir was expressed in.
		t.rotation *= Quaternion.Slerp(Quaternion.identity, qq, angleRatio);

	}
}
