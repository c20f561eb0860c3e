/*
 * Drives a projectile that flies along its forward axis, ignores contacts for its first 0.1 s and
 * removes itself silently once timeToLive runs out. On destruction it spawns GameFacility.c's
 * no-damage spark, placed and turned according to the kind of destruction. setInitialData adds
 * WeaponCustomization bonuses before flight.
 */
using UnityEngine;
using System.Collections;

public class BulletGeneral : ObjGameBase {
	public float speed;
	public float timeToLive;
	[HideInInspector] public float endTime;
	public float pushPower=3f;

	public void Awake() {
		base.Awake();
	}

	IEnumerator Start() {
		rigidbody.velocity=transform.forward*speed;
		endTime=Time.time+timeToLive;

		float timeToActivate=Time.time+0.1f;
		// Disabled so no contact is reported until the 0.1 s loop below has passed.
		collider.enabled=false;
		while (Time.time<timeToActivate) yield return 0;
		collider.enabled=true;
	}

	void Update () {
		if (Time.time>endTime) forceDestruction(new CollisionTiny(0),DestructionType.silent); 
	}

	public override bool checkDestuction (CollisionTiny collisioneInfo, DestructionType dt)
	{
		if (dt==DestructionType.silent) {
		} else  if (collisioneInfo.empty) {
			Instantiate(GameFacility.c.noDamageSparcle,ctransform.position,ctransform.rotation);
		} else if (dt==DestructionType.normal||dt==DestructionType.noDamage) {
			// The spark's up axis follows the bounced velocity: moving at (0,0,10) into a wall
			// with normal (0,0,-1) reflects to (0,0,-10), so the spark points along -z.
			Instantiate(GameFacility.c.noDamageSparcle,collisioneInfo.point,Quaternion.FromToRotation(Vector3.up,Vector3.Reflect(rigidbody.velocity,collisioneInfo.normal)));
		} else if (dt==DestructionType.doneDamage) {
			Instantiate(GameFacility.c.noDamageSparcle,collisioneInfo.point,Quaternion.FromToRotation(Vector3.up,collisioneInfo.normal));
		}
		Destroy(this.gameObject);
		return true;
	}
	public virtual bool setInitialData(Vector3 initialVelocity,ObjGameBase target,ObjGameBase owner, Rigidbody r,WeaponCustomization wc) {
		if (wc!=null && cgb!=null) {
			cgb.destructivePower+=wc.b_increaseDestructivePower;
			cgb.resistence+=wc.b_increaseResistence;
			speed+=wc.b_increaseSpeed;
		}
		return false;
	}

}
