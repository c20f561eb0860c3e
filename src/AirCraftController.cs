/*
 * Steers this rigidbody by moving the body its ConfigurableJoint connects to, and the joint's
 * position drives pull the rigidbody after it. Start caches the joint and the anchor body, so
 * Update depends on it having run. Each frame Update puts the anchor back on the rigidbody,
 * rotates it from the arrow axes and moves it ahead by a clamped speed.
 */
using UnityEngine;

public class AirCraftController : MonoBehaviour {

    //configurable joint, we need this to configure the rigid body that is going to be controlled.
    ConfigurableJoint cg; 
    //each value represent a specific value to control the configurable joint.
    public float cartSpring;
    public float cartDump;
    public float cartForce;
    public float angSpring;
    public float angDump;
    public float angForce;
    public float maxCartSpeed;
    public float cartAcceleration;
    public float angAcceleration;
    
    Rigidbody anchorBody;

    void Start()
    {
        cg = (ConfigurableJoint)this.gameObject.GetComponent(typeof(ConfigurableJoint));
        ConfJoint.setCartesianDrives(cg, JointDriveMode.Position, cartSpring, cartDump, cartForce);
        ConfJoint.setAngularDrives(cg, JointDriveMode.Position, angSpring, angDump, angForce);
        // Flipping the flag twice leaves configuredInWorldSpace at the value it started with.
        cg.configuredInWorldSpace = !cg.configuredInWorldSpace;
        cg.configuredInWorldSpace = !cg.configuredInWorldSpace;
        cg.targetAngularVelocity = Vector3.zero;
        cg.targetPosition = Vector3.zero;
        // The connected body is the target that both movement methods move.
        anchorBody = cg.connectedBody;
    }

    void angularMovement(float x, float y)
    {
        Vector3 anchorTorque = Vector3.zero;

        // Only the sign of each axis counts: an input of 0.3 rotates by the same angAcceleration
        // degrees as 1.
        if (x < 0)
            anchorTorque.y = -angAcceleration;
        else if (x > 0)
            anchorTorque.y = angAcceleration;

        if (y < 0)
            anchorTorque.x = -angAcceleration;
        else if (y > 0)
            anchorTorque.x = angAcceleration;

        Quaternion rotation = Quaternion.Euler(anchorTorque.x, anchorTorque.y, anchorTorque.z);
        // Multiplying on the right applies the Euler offset in the anchor's local frame.
        anchorBody.rotation = anchorBody.rotation * rotation;
    }

    void frontalMovement(float speedInc)
    {
        Vector3 actualSpeed = rigidbody.velocity;
        float speedMagnitude = actualSpeed.magnitude;

        if (speedInc < 0)
            speedMagnitude -= cartAcceleration;
        else if (speedInc > 0)
            speedMagnitude += cartAcceleration;
            
        // Clamps the speed to [0, maxCartSpeed]: speed 9 plus cartAcceleration 2 gives 11, so a
        // maxCartSpeed of 10 caps it at 10.
        if (speedMagnitude > maxCartSpeed)
            speedMagnitude = maxCartSpeed;
        else if (speedMagnitude < 0)
            speedMagnitude = 0;

        // For example, speed 10 at a deltaTime of 0.02 puts the anchor 10 × 0.02 × 4 = 0.8 units
        // ahead.
        Vector3 anchorPos = rigidbody.position + transform.forward * speedMagnitude * Time.deltaTime * 4;

        anchorBody.position = anchorPos;
    }
    
    void Update()
    {

        // Resetting the anchor keeps each frame's offset relative to where the body is now.
        anchorBody.position = rigidbody.position;
        anchorBody.rotation = rigidbody.rotation;
        //Input, configures the setup rotation and move the anchor's body.
        float vertical = Input.GetAxis("Vertical");
        float horizontal = Input.GetAxis("Horizontal");
        float speedInc = 0;

        if (Input.GetKey(KeyCode.LeftShift))
            speedInc = 1;
        //backward
        if (Input.GetKey(KeyCode.LeftControl))
            speedInc = -1;

        // The Horizontal axis drives yaw, the Vertical axis pitch.
        angularMovement(horizontal, vertical);
        frontalMovement(speedInc);
    }
}
