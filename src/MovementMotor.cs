using UnityEngine;

/// <summary>
/// Drives a rigidbody toward a target velocity and an angular velocity or rotation in FixedUpdate.
/// </summary>
public class MovementMotor : MonoBehaviour
{
	public int driveVelocity = 1; //0 = no velocity drive, 1 = drive to targetVelocity, 2 = drive forward at targetVelocitMagnitude
	
	public Vector3 targetVelocity;
	public float velocitySmoothing;
	
	//alternative to targetVelocity, tells the robot to move forward or backward at a certain velocity
	public float targetVelocitMagnitude;
	
	public int driveRotation = 1; //0 = no rotation drive, 1 = drive to targetAngularVelocity, 2 = rotate to targetRotation
	
	//rotate IN to the [targetAngularVelocity]s direction per second
	public Vector3 targetAngularVelocity;
	public float rotationSmoothing;
	
	//rotate TO the given targetRotation
	public Quaternion targetRotation;
	public float maxSpeedRotation = 3;
	public Rigidbody crigidbody;
	private Transform ctransform;
	
	public CharacterController cController; //if defined, the motor use it to move the object instead of the rigidbody
	
	private void Awake ()
	{
		if (crigidbody == null)
		{
			crigidbody = rigidbody;
		}
		
		ctransform = transform;
	}
	
	public bool toDebug;
	
	private void Update()
	{
		if (cController != null)
		{
			// Moves through the CharacterController in Update, alongside the rigidbody drive in
			// FixedUpdate.
			cController.SimpleMove(targetVelocity);
		}
	}
	
	void FixedUpdate()
	{
		if (driveRotation == 1)
		{
			Vector3 currentAngularVelocity = crigidbody.angularVelocity;
			
			// Calculate the difference between the current angular velocity and the desired angular velocity
			Vector3 velocityChange = (targetAngularVelocity - currentAngularVelocity);
			
			// Make the physical object accelerate towards the target angular velocity by applying the difference
			// Scaled by some dampening factor - so that the acceleration will reach this value asymptotically
			// and not be larger than the difference at any time (would result in oszillation)
			crigidbody.angularVelocity = currentAngularVelocity + velocityChange * rotationSmoothing;
		}
		//rotate to the direction specified by targetRotation
		else if (driveRotation == 2)
		{
			Quaternion current = ctransform.rotation;
			// Caps the turn at maxSpeedRotation times the step per physics step.
			Quaternion newRot = EulerUtils.FromToRotation_amount(current, targetRotation, maxSpeedRotation * Time.fixedDeltaTime, false);
			
			if (toDebug)
			{
				float angle;
				Vector3 axis;
				newRot.ToAngleAxis(out angle, out axis);
				print(angle + " " + Time.fixedDeltaTime);
			}
				
			
			// newRot is applied as a delta on top of the current rotation.
			crigidbody.rotation = newRot * crigidbody.rotation;
		}
		
		if (driveVelocity == 2)
		{
			// Mode 2 overwrites targetVelocity each step from the current facing.
			targetVelocity = ctransform.forward * targetVelocitMagnitude;
		}
		
		if (driveVelocity != 0)
		{	
			Vector3 deltaVelocity = targetVelocity - crigidbody.velocity;
  
			if (crigidbody.useGravity)
			{
				// With gravity on, vertical speed is left to physics so the body can still fall.
				deltaVelocity.y = 0;
			}
			// Acceleration mode ignores mass, so the same smoothing works for any body.
			crigidbody.AddForce(deltaVelocity * velocitySmoothing, ForceMode.Acceleration);
		}
	}
	
	public void allignToPosition(Vector3 position)
	{
		Vector3 direction = position - ctransform.position;
		
		// Sets only the target; mode 2 then turns toward it over the following physics steps.
		targetRotation = Quaternion.FromToRotation(ctransform.forward, direction) * ctransform.rotation;
	}
	
	public void stopAllMovement()
	{	
		Vector3 nv = Vector3.zero;
		//DO NOT stop moving y if rigidbody uses gravity
		if (crigidbody.useGravity)
		{
			nv.y = crigidbody.velocity.y;
		}
		crigidbody.velocity = nv;
				
		crigidbody.angularVelocity = Vector3.zero;
		targetAngularVelocity = Vector3.zero;
		targetVelocity = Vector3.zero;
		
	}
	
	public void stopDirectionMovement()
	{
		Vector3 nv = Vector3.zero;
		//DO NOT stop moving y if rigidbody uses gravity
		if (crigidbody.useGravity)
		{
			nv.y = crigidbody.velocity.y;
		}
		crigidbody.velocity = nv;
	}
}
