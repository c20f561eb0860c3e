using UnityEngine;

/// <summary>
/// Arrow-key control: up and down set forward speed, left and right set yaw rate through the motor.
/// </summary>
public class MovementRobot2 : MonoBehaviour
{
	public Vector3 movementDirection; //final movement direction, it can be changed from other scripts to move the object through world
	
	public MovementMotor motor;
	
	public float speed = 1;
	public float speedRotation = 1;
	
	private void Awake ()
	{
		if (motor == null)
		{
			// Requires a MovementMotor on this object or a child.
			motor = (MovementMotor) GetComponentInChildren(typeof(MovementMotor));
		}
	}
	
	void Start ()
	{
		movementDirection = Vector3.zero;
	}
	
	// Update is called once per frame
	void Update ()
	{
		movementDirection = transform.TransformDirection(new Vector3(0,0,1)) * speed; //from local space to world space
		movementDirection.Normalize();
		
		if (Input.GetKey(KeyCode.UpArrow))
			motor.targetVelocitMagnitude = speed;
		else if (Input.GetKey(KeyCode.DownArrow))
			motor.targetVelocitMagnitude = -speed;
		else
			motor.targetVelocitMagnitude = 0;
		
		
		
		float hrotation = 0;
		
		if (Input.GetKey(KeyCode.RightArrow))
			hrotation = speedRotation;
		else if (Input.GetKey(KeyCode.LeftArrow))
			hrotation = -speedRotation;
		
		// Yaw only around world up, in radians per second as angularVelocity uses.
		motor.targetAngularVelocity = Vector3.up * hrotation;
	}
}
