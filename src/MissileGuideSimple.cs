/*
 * Turns toward the target's collider by at most speedRotation degrees per frame, then points the
 * body's current speed along its new forward.
 */
using UnityEngine;

public class MissileGuideSimple : TargetMachine
{
	public float speedRotation;
	
	private Transform ctransfrom;
	
	public override void Start()
	{
		base.Start();
		
		ctransfrom = transform;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (target == null)
			return;
		
		Quaternion q = Quaternion.FromToRotation(ctransfrom.forward, target.ccollider.transform.position - ctransfrom.position);
		ctransfrom.rotation = Quaternion.RotateTowards(ctransfrom.rotation, q * ctransfrom.rotation, speedRotation);
		
		// Only the direction changes and the speed magnitude is kept.
		rigidbody.velocity = transform.forward * rigidbody.velocity.magnitude;
	}
}
