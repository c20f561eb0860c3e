using UnityEngine;

/// <summary>
/// Drives a MovementMotor from move and rotate requests, with timed stops for forward motion and
/// for all movement.
/// </summary>
public class MotorMovementController : MovementControllerBase  
{
	public MovementMotor motor;
	public Rigidbody crigidbody;
	
	public float speed = 1;
	public float speedRotation = 1;
	/// <summary>
	/// -1 means no stop pending; any other value is the Time.time until which the stop holds.
	/// </summary>
	public float stopAllMovements = -1;
	public float stopRotating=-1;
	public float stopMoving = -1;
	
	public event ControlMovemntFeedback controlMovemntFeedback;
		
	// Use this for initialization
	public void Awake () 
	{
		
	}
	
	public void Start () 
	{
		if ( motor == null)
			motor = this.GetComponentInChildren<MovementMotor>();
		
		if ( crigidbody == null) {
			// Fallback order: assigned body, this object's rigidbody, then the first one in
			// children.
			crigidbody = this.rigidbody;
			if ( crigidbody == null) {
			crigidbody = this.GetComponentInChildren<Rigidbody>();				
			}			
			
		}
		
	}

	#region controlli
	
		
	public override void controlMovement(MovementControllerOperation op) 
	{
		if ( op == MovementControllerOperation.stopMoving) {
			// 1,000,000 s is about 11.6 days, so the stop holds until startMoving clears it.
			stopMoving  = Time.time + 1000000f; // milioni di secondi 10giorni ?!
		}
		if ( op == MovementControllerOperation.startMoving) {
			stopMoving  = -1;
		}
		
		if ( controlMovemntFeedback != null ) {
			// An open-ended stop is reported with 0 seconds.
			controlMovemntFeedback(op,0);
		}
		
	}

	public override void controlMovement (MovementControllerOperation op, float seconds)
	{
		
		
		if ( op == MovementControllerOperation.stopMoving) {
			stopMoving  = Time.time + seconds;
		}
		if ( op == MovementControllerOperation.startMoving) {
			stopMoving  = -1;
		}
		
		if ( controlMovemntFeedback != null ) {
			controlMovemntFeedback(op,seconds);
		}		
	}
	#endregion
	
	/// <summary>
	/// Performs the stop all movement associated with the object
	/// </summary>
	public void doStopAllMovement ()
	{
		Vector3 v= crigidbody.velocity;
		v.x = v.z =0;
		motor.stopAllMovement();
	}
	

	/// <summary>
	/// Performs the rotate using speedRotation
	/// </summary>
	/// <param name='v'>
	/// V.
	/// </param>
	public override void doRotate (Vector3 v)
	{
		float angle = EulerUtils.getAngleX(transform,v);
		
		// velocity rotazione non controllata
		float tSr = angle / speedRotation;
		
		// Example: angle 90, speedRotation 2: 90 / 2 = 45, clamped to 2. speedRotation must not be
		// zero.
		tSr = Mathf.Clamp (tSr,-speedRotation,speedRotation);
		// Unlike doMove, an expired stop is not reset to -1 here.
		if ( stopMoving != -1 ) {
			if ( stopMoving > Time.time) {
				motor.stopDirectionMovement();
			}
		}
		
		motor.targetAngularVelocity = Vector3.up * tSr ;
	}
	
	/// <summary>
	/// Performs the move using speedRotation 
	/// NB. Controlled roation is a bad choice for many objects
	/// </summary>
	/// <param name='v'>
	/// V.
	/// </param>
	public override void doMove (Vector3 v)
	{
		// check all movement stopped from a crashed machine
		if ( stopAllMovements != -1 ) {
			// While the stop is in the future, doMove returns early; once past, it is cleared.
			if ( stopAllMovements > Time.time) {
				doStopAllMovement();
				return ;
			}
			else {
				stopAllMovements = -1;				
			}
		}
	 
		Vector3 cv = crigidbody.velocity;
			
		float angle = EulerUtils.getAngleX(transform,v);
		
		// velocity rotazione non controllata
		float tSr = angle / speedRotation;
		
		tSr = Mathf.Clamp (tSr,-speedRotation,speedRotation);
		float ts2 = speed;
		// Turns sharper than 45 degrees halve the forward speed.
		if ( Mathf.Abs(angle) > 45 ) {
			ts2 = speed * 0.5f;
		}
		
		// stopped for control external
		if ( stopMoving != -1 ) {
			if ( stopMoving > Time.time) {
				motor.stopDirectionMovement();
				ts2 = 0;
			}
			else { stopMoving = -1;
			}
		}
		 
		// Zero input clears horizontal velocity on the body directly and keeps the vertical part.
		if ( v == Vector3.zero )
		{
			ts2=0;
			cv.x = cv.z =  0 ;		
			crigidbody.velocity = cv;	
		}
		// Forward is the object's local z axis.
		Vector3 vc = transform.TransformDirection (new Vector3 (0f, 0f, 1f)) * ts2;
		motor.targetVelocity = vc;
		motor.targetAngularVelocity = Vector3.up * tSr ;
	}
}
