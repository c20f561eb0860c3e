/*
 * Turns the object toward a stored target direction and drives its speed through the joint's
 * target velocity. doMove saves the direction and passes the current rigidbody speed to
 * handleSpeedInc, which sets cg.targetVelocity. FixedUpdate then rotates the transform toward
 * targetDir, by at most angSpeed radians per second. When the game status is not gamePlaying,
 * Update and FixedUpdate zero the joint target velocity, and doMove zeroes the rigidbody velocity.
 * doUserControl turns the mouse and the Shift and Ctrl keys into signed angles and a speed step.
 */
using UnityEngine;


public class AirCraftController3 : MonoBehaviour
{
    
    public ConfigurableJoint cg;
    public float cartForce;
    public float angForce;
    public float maxCartSpeed;
    public float cartAcceleration;
    public bool userControl = true;
    public float angSpeed;
    public Vector3 targetDir;
    public Camera cam;
    public Transform ctransform;

    private void Start()
    {
        targetDir = transform.forward;
        cam = Camera.main;
        ctransform = transform;
    }

    private void Update()
    {
        if (BaseController.c.status != GameStatusEnum.gamePlaying)
        {
            cg.targetVelocity = Vector3.zero;
            return;
        }
    }

    private void doUserControl(out float angularSpeedx, out float angularSpeedy, out float speedInc)
    {
        Vector3 pos = Input.mousePosition;
        pos.x = Input.GetAxis("Mouse X");
        pos.y = Input.GetAxis("Mouse Y");
        if (Event.current != null)
            pos = Event.current.mousePosition;

        Ray ray = cam.ScreenPointToRay(pos);
        Vector3 mousePosition = ray.GetPoint(1000.0f);
        mousePosition = ctransform.InverseTransformPoint(mousePosition);

        Vector3 direction = mousePosition - ctransform.position;

        Quaternion baseQ = Quaternion.FromToRotation(ctransform.forward, direction);
        Vector3 baseQEuler = baseQ.eulerAngles;
        angularSpeedx = baseQEuler.x;
        angularSpeedy = baseQEuler.y;

        // Euler angles come back in [0, 360), so this maps them to a signed range; for example,
        // 350 becomes -10.
        if (angularSpeedx > 180.0f)
            angularSpeedx -= 360.0f;

        if (angularSpeedy > 180.0f)
            angularSpeedy -= 360.0f;

        speedInc = 0.0f;

        // If both keys are held, Ctrl wins because it is checked last.
        if (Input.GetKey(KeyCode.LeftShift))
            speedInc = 1.0f;

        if (Input.GetKey(KeyCode.LeftControl))
            speedInc = -1.0f;
    }

    public void handleSpeedInc(float actualSpeed, float speedInc)
    {
        if (speedInc < 0.0f)
            actualSpeed -= cartAcceleration;
        else if (speedInc > 0.0f)
            actualSpeed += cartAcceleration;

        // For example, speed 4, cartAcceleration 1 and maxCartSpeed 4 with speedInc 1 gives 5,
        // which is clamped to 4.
        if (actualSpeed > maxCartSpeed)
            actualSpeed = maxCartSpeed;
        else if (actualSpeed < 0.0f)
            actualSpeed = 0.0f;

        cg.targetVelocity = new Vector3(0.0f, 0.0f, -actualSpeed);
    }

    public void doMove(Vector3 dir, float speedInc)
    {
        if (BaseController.c.status != GameStatusEnum.gamePlaying)
        {
            rigidbody.velocity = Vector3.zero;
            return;
        }
        
        targetDir = dir;
        float actualSpeed = rigidbody.velocity.magnitude;
        handleSpeedInc(actualSpeed, speedInc);
    }

    public void FixedUpdate()
    {
        if (BaseController.c.status != GameStatusEnum.gamePlaying)
        {
            cg.targetVelocity = Vector3.zero;
            return;
        }

        Quaternion targetRotation = Quaternion.identity;

        Transform t = transform;
        Vector3 localTargetDir = t.InverseTransformDirection(targetDir);
        // Angle in radians, in the range [0, π].
        float angleDiff = Vector3.Angle(Vector3.forward, localTargetDir) * Mathf.Deg2Rad;

        float maxRotation;

        if (angleDiff != 0)
        {
            // With angleDiff 0.5, a fixedDeltaTime of 0.02 and angSpeed 5, speedRad is 25, clamped
            // to 5, then becomes 0.1, so maxRotation is 0.2. Each step then covers a fifth of the
            // turn.
            float speedRad = angleDiff / Time.fixedDeltaTime;
            speedRad = Mathf.Clamp(speedRad, -angSpeed, angSpeed);
            speedRad *= Time.fixedDeltaTime;
            maxRotation = speedRad / angleDiff;
        }
        else
        {
            // A zero angle would divide by zero above, and the slerp target here is identity
            // anyway.
            maxRotation = 1.0f;
        }

        targetRotation.SetFromToRotation(Vector3.forward, localTargetDir);
        // Multiplying on the right applies the turn in local space, which matches localTargetDir.
        t.rotation *= Quaternion.Slerp(Quaternion.identity, targetRotation, maxRotation);
    }
}
