/*
 * A BulletGeneral whose velocity comes from setInitialData instead of from speed at Start;
 * setInitialData also records the owner in objToAvoidContact. Its collider stays off for four
 * frames and it expires silently like a bullet. On destruction it broadcasts the destroy event and
 * spawns its explosion prefab, falling back to GameFacility.c.damageSparcle.
 */
using UnityEngine;
using System.Collections;


public class MissileGeneral : BulletGeneral {
	public Transform explosion;
	public ObjGameBase objToAvoidContact;
	
	IEnumerator Start() {
		endTime=Time.time+timeToLive;

		collider.enabled=false;
		yield return 0;
		yield return 0;
		yield return 0;
		yield return 0;
		collider.enabled=true;
	}
	
	void Update () {
		if (Time.time>endTime) forceDestruction(new CollisionTiny(0),DestructionType.silent); 
	}
	public override bool checkDestuction(CollisionTiny collisioneInfo, DestructionType dt) {
		broadcastDestroyEvent();
		// With no explosion set, the damage spark is used in every non-silent case.
		Transform t=explosion; if (t==null) t=GameFacility.c.damageSparcle;
		if (dt==DestructionType.silent) {
		} else if (collisioneInfo.empty) {
			Instantiate(t,ctransform.position,ctransform.rotation);
		} else if (dt==DestructionType.normal||dt==DestructionType.noDamage) {
			Instantiate(t,collisioneInfo.point,Quaternion.FromToRotation(Vector3.up,Vector3.Reflect(rigidbody.velocity,collisioneInfo.normal)));
		} else if (dt==DestructionType.doneDamage) {
			Instantiate(t,collisioneInfo.point,Quaternion.FromToRotation(Vector3.up,collisioneInfo.normal));
		}
		Destroy(this.gameObject);
		return true;
	}
	public override bool setInitialData(Vector3 initialVelocity,ObjGameBase target,ObjGameBase owner, Rigidbody r,WeaponCustomization wc) {
		base.setInitialData(initialVelocity,target,owner,r,wc);
		rigidbody.velocity=initialVelocity;
		objToAvoidContact=owner;
		return true;
	}
}
