/*
 * A BulletGeneral variant whose collider stays off for a single frame instead of 0.1 s. Its
 * checkDestuction spawns the same sparks as the base, then returns true and leaves the game object
 * in place.
 */
using UnityEngine;
using System.Collections;

public class BulletGeneralForPrefabr : BulletGeneral {
	public bool initialized=false;
	public void Awake() {
		base.Awake();
	}
	
	IEnumerator Start() {
		rigidbody.velocity=transform.forward*speed;
		endTime=Time.time+timeToLive;
		collider.enabled=false;
		// This one yielded frame is the whole delay before contacts count.
		yield return 0;
		collider.enabled=true;
	}

	public override bool checkDestuction (CollisionTiny collisioneInfo, DestructionType dt)
	{
		if (dt==DestructionType.silent) {
		} else if (collisioneInfo.empty) {
			Instantiate(GameFacility.c.noDamageSparcle,ctransform.position,ctransform.rotation);
		} else if (dt==DestructionType.normal||dt==DestructionType.noDamage) {
			Instantiate(GameFacility.c.noDamageSparcle,collisioneInfo.point,Quaternion.FromToRotation(Vector3.up,Vector3.Reflect(rigidbody.velocity,collisioneInfo.normal)));
		} else if (dt==DestructionType.doneDamage) {
			Instantiate(GameFacility.c.noDamageSparcle,collisioneInfo.point,Quaternion.FromToRotation(Vector3.up,collisioneInfo.normal));
		}

		return true;
	}
}
