/*
 * Steers and propels a rigidbody through a ConfigurableJoint driven in velocity mode. While the
 * game is playing, Update turns the mouse position into targetDir and the speed keys into
 * speedInc, and doMove passes speedInc to handleSpeedInc, which sets the joint's targetVelocity.
 * FixedUpdate then turns the transform toward targetDir at no more than angSpeed radians per
 * second. In any other game state both zero the target velocity and stop.
 */
using UnityEngine;

public class AirCraftController2 : MonoBehaviour,KeyboardControlled {

    /// <summary>
    /// Found in Start; all drive targets are written here, so Start must run before the update
    /// methods.
    /// </summary>
    ConfigurableJoint cg;
    public float cartSpring;
    public float cartDump;
    public float cartForce;
    public float angSpring;
    public float angDump;
    public float angForce;
    public float maxCartSpeed;
    public float cartAcceleration;
    public float angSpeed;
    public Vector3 targetDir;
    public float speedInc;
    public Camera cam;
    public Transform ctransform;
    public Transform sparcleEffect;
    public NetworkKeyboard input;
    public NetworkKeyboard keyboardInput {
        get { return input; }
        set { input = value;}
    }
    public bool toDebug = false;
    public ParticleEmitter trail;
	// Use this for initialization
	void Start () {	
        cg = (ConfigurableJoint)(gameObject.GetComponent(typeof(ConfigurableJoint)));
		ConfJoint.setCartesianDrives(cg, JointDriveMode.Velocity, cartSpring, cartDump, cartForce);
        
        cg.targetAngularVelocity = Vector3.zero;
        cg.targetPosition = Vector3.zero;
        targetDir = transform.forward;	
        cam = Camera.main;
        ctransform = transform;
        cg.targetVelocity = rigidbody.velocity;
        cg.configuredInWorldSpace = !cg.configuredInWorldSpace;
        cg.configuredInWorldSpace = !cg.configuredInWorldSpace;

        // Current speed is passed as both arguments, so any motion counts as accelerating: speed
        // 10 with cartAcceleration 2 and maxCartSpeed 30 gives a target of (0, 0, -12).
        handleSpeedInc(rigidbody.velocity.magnitude, rigidbody.velocity.magnitude);
    }
    Vector3 oldSpeed;
    void hLateUpdate() {
        float diff = rigidbody.velocity.magnitude - oldSpeed.magnitude;
        print(diff / Time.deltaTime);
        oldSpeed = rigidbody.velocity;
    }
    void Update() {
        if (BaseController.c.status != GameStatusEnum.gamePlaying) {
            cg.targetVelocity = Vector3.zero;
            return;
        }

        cg.configuredInWorldSpace = !cg.configuredInWorldSpace;
        cg.configuredInWorldSpace = !cg.configuredInWorldSpace;
        float angularSpeedX = 0;
        float angularSpeedY = 0;

        if (input != null) {
            // doUserControl below writes its out parameter into this same field, so its key result
            // is what doMove receives.
            speedInc = 0;
            if ( input.getKey(KeyCode.LeftShift) || input.getKey(KeyCode.UpArrow)) {
                speedInc = 1;                 
            }            
            if (input.getKey(KeyCode.LeftControl) || input.getKey(KeyCode.DownArrow)) {
                speedInc = -1;                
            }
            doUserControl(out angularSpeedX, out angularSpeedY, out speedInc);
            doMove(angularSpeedX, angularSpeedY, speedInc);

        }
    }
    /// <summary>
    /// Both angular speeds always come back 0, so this path never asks the joint to spin.
    /// </summary>
    void doUserControl(out float angularSpeedx, out float angularSpeedy, out float speedInc) {
        if (input != null) {
            Vector3 mp = MouseControl.mousePos;
            float toll = 2f;
            if (Mathf.Abs(mp.x) < toll) mp.x = 0;
            if (Mathf.Abs(mp.y) < toll) mp.y = 0;

            // Treats mp as an offset from the screen centre, scaled by 4: (10, 1) becomes (40, 0)
            // after the dead zone, plus the centre.
            mp = mp * 4 + new Vector3(cam.pixelWidth, cam.pixelHeight) * 0.5f;
            Ray r = cam.ScreenPointToRay(mp);
            Vector3 point = r.GetPoint(10);
            Vector3 dir = point - cam.transform.position;
            angularSpeedx = angularSpeedy = 0;
            targetDir = dir;
        }
        else {
            Debug.Log("Should not happen");
            // Fallback on Unity axes: small turns about local z from Horizontal and about local x
            // from Vertical, then aim along the new forward.
            float h = Input.GetAxis("Horizontal");
            float v = Input.GetAxis("Vertical");
            ctransform.rotation = ctransform.rotation * Quaternion.FromToRotation(Vector3.up, new Vector3(0.5f * h * 0.1f, 1, 0));
            ctransform.rotation = ctransform.rotation * Quaternion.FromToRotation(Vector3.forward, new Vector3(0, -v * 0.03f, 1));
            targetDir = ctransform.forward;
            angularSpeedx = angularSpeedy = 0;
        }

        speedInc = 0;
        // Reads the network keyboard, so a remote player sets its own speed; Control wins when
        // both keys are held.
        if (input.getKey(KeyCode.LeftShift) || input.getKey(KeyCode.UpArrow)) {
            speedInc = 1;
        }

        if (input.getKey(KeyCode.LeftControl) || input.getKey(KeyCode.DownArrow)) {
            speedInc = -1;
        }

    }
    /// <summary>
    /// Braking subtracts three times cartAcceleration, accelerating adds it once, then the speed is
    /// clamped to 0 through maxCartSpeed: base 5, acceleration 2 and braking give -1, clamped to 0.
    /// </summary>
    public void handleSpeedInc(float actualSpeed, float speedIncLocal) {
        speedInc = speedIncLocal;
        if (speedIncLocal < 0) actualSpeed -= cartAcceleration * 3;
        else if (speedIncLocal > 0) actualSpeed += cartAcceleration;
        if (actualSpeed > maxCartSpeed) actualSpeed = maxCartSpeed;
        else if (actualSpeed < 0) actualSpeed = 0;
        cg.targetVelocity = new Vector3(0, 0, -actualSpeed);
    }

    public void doMove(float angularSpeedX, float angularSpeedY, float speedIncLocal) {
        Vector3 angular = Vector3.zero;
        angular.x = angularSpeedX;
        angular.y = angularSpeedY;
        angular.x = Mathf.Clamp(angular.x, -angSpeed, angSpeed);
        angular.y = Mathf.Clamp(angular.y, -angSpeed, angSpeed);
        cg.targetAngularVelocity = angular;

        Vector3 speed = rigidbody.velocity;
        
            // The smaller of real and commanded speed keeps the command at most one step ahead of
            // the body: body 8, target 12, acceleration 2 gives 10.
            float actualSpeed = Mathf.Min(speed.magnitude, cg.targetVelocity.magnitude);            
            handleSpeedInc(actualSpeed, speedIncLocal);
    }

    public void doMove(Vector3 dir, float speedIncLocal) {
        targetDir = dir;
        Vector3 speed = rigidbody.velocity;

        float actualSpeed = speed.magnitude;
        handleSpeedInc(actualSpeed, speedIncLocal);
        
    }
        
    public void aFixedUpdate() {
        if (targetDir.magnitude > 0) { 
            Vector3 ltarget = transform.InverseTransformDirection(targetDir);
            float angle = Vector3.Angle(Vector3.forward, ltarget) * Mathf.Deg2Rad;
            float angleRatio;
            if (angle != 0) {
                // Share of the gap to turn now: the speed needed to close it in one step, capped
                // at angSpeed, times the step, over the gap. Gap 0.5 rad, step 0.02 s and angSpeed
                // 2 give 0.04 / 0.5 = 0.08.
                float aWillRotate = angle / Time.fixedDeltaTime;
                aWillRotate = Mathf.Clamp(aWillRotate, -angSpeed, angSpeed);
                aWillRotate *= Time.deltaTime;
                angleRatio = aWillRotate / angle;
            }
            else {
                angleRatio = 1;
            }

            Quaternion ltargetRotation = Quaternion.LookRotation(targetDir, transform.up);
            transform.rotation = Quaternion.Slerp(transform.rotation, ltargetRotation, angleRatio);
        }

        cg.configuredInWorldSpace = !cg.configuredInWorldSpace;
        cg.configuredInWorldSpace = !cg.configuredInWorldSpace;
    }
    [HideInInspector]
    public Quaternion aircraftUpdateRotation;
    public void FixedUpdate() {
        if (BaseController.c.status != GameStatusEnum.gamePlaying) {
            cg.targetVelocity = Vector3.zero;
            return;
        }
        Quaternion targetRotation=Quaternion.identity;
        Transform t = transform;
        Vector3 ltarget = t.InverseTransformDirection(targetDir);
        if (targetDir.magnitude < .001f) return;
        float angle = Vector3.Angle(Vector3.forward, ltarget) * Mathf.Deg2Rad;
        float angleRatio;
        if (angle != 0) {
            // Small gaps close at once: 0.01 rad in 0.02 s needs 0.5 rad/s, under angSpeed 2, so
            // the ratio is 1.
            float aWillRotate = angle / Time.deltaTime;
            aWillRotate = Mathf.Clamp(aWillRotate, -angSpeed, angSpeed);
            aWillRotate *= Time.deltaTime;
            angleRatio = aWillRotate / angle;
        }
        else {
            angleRatio = 1;
        }
        // Built in local space, so multiplying onto t.rotation turns the craft about its own axes;
        // the partial step is kept in aircraftUpdateRotation.
        targetRotation.SetFromToRotation(Vector3.forward, ltarget);
        aircraftUpdateRotation = Quaternion.Slerp(Quaternion.identity, targetRotation, angleRatio);
        t.rotation *= aircraftUpdateRotation;
    }
    /// <summary>
    /// Spawns the spark prefab at the first contact with its up axis on the contact normal, muted
    /// while sound is off.
    /// </summary>
    void OnCollisionEnter(Collision info) {
        if (sparcleEffect == null) return;
        Quaternion q = Quaternion.FromToRotation(Vector3.up, info.contacts[0].normal);
        Transform sparcle = (Transform)Instantiate(sparcleEffect, info.contacts[0].point, q);
        sparcle.audio.mute = !BaseController.c.soundActive;
        
    }

}
