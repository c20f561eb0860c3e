using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Ties a collider to its game object and registers it in the static cache, keyed by collider, so
/// contact records can find the game side of whatever was hit. A solid, non-trigger contact can
/// arrive from physics or from OnCollisionEnter2 called directly with a built CollisionTiny. The
/// code then works out which side is a bullet, missile or ship and calls the matching handler on
/// one side's ObjGameBase. Obstacles without one only matter to bullets and missiles.
/// </summary>
public class ColliderGameBase : MonoBehaviour {
	/// <summary>
	/// Filled in Awake and cleared in OnDestroy; the CollisionTiny constructors read it to resolve
	/// hit colliders.
	/// </summary>
	public static Dictionary<Collider,ColliderGameBase> cache=new Dictionary<Collider,ColliderGameBase>();
	/// <summary>
	/// Next id to hand out; each Awake takes one and increments it, so ids are unique within a run.
	/// </summary>
	public static int ColliderGameBaseId=0;

	public int id;
	public ObjGameBase gBase;
	public Transform ctransform;
	public Collider ccollider;

	public int resistence;//this is for collider

	public int destructivePower;
	public int collisionResistence;

	public int collisionDestructPower;

	public int damageMultiplier=1;
	
	protected void Awake() {
		id=ColliderGameBaseId++;

		if (ccollider==null) ccollider=this.collider;
		if (ctransform==null) ctransform=this.transform;

		// Looks for the ObjGameBase on this object, then on up to three ancestors, stopping at the
		// first one found; higher ancestors are not searched.
		if (gBase==null)	{
			gBase=gameObject.GetComponent<ObjGameBase>();
			if (gBase==null && transform.parent!=null) {
				gBase=transform.parent.GetComponent<ObjGameBase>();
				if (gBase==null && transform.parent.parent!=null) {
					gBase=transform.parent.parent.GetComponent<ObjGameBase>();
					if (gBase==null && transform.parent.parent.parent!=null) {
						gBase=transform.parent.parent.parent.GetComponent<ObjGameBase>();
					}
				}
			}
		}

		cache[ccollider]=this;

	}

	// Only this component's own registration goes; a later one for the same collider stays. A
	// component that never had a collider (a weapon part on its own) has none to release.
	protected void OnDestroy() {
		ColliderGameBase registered;
		if (ccollider!=null && cache.TryGetValue(ccollider,out registered) && registered==this) cache.Remove(ccollider);
	}

	public void OnCollisionEnter(Collision cInfo) {
		if (cInfo.collider.isTrigger) return;
		OnCollisionEnter2(new CollisionTiny(cInfo));
	}
	public void OnCollisionEnter2(CollisionTiny cInfo) {
		Collider otherCollider=cInfo.collider; if (otherCollider==null) return;
		if (otherCollider.isTrigger) return;
		// The other collider is unregistered: only a bullet or missile on this side reacts,
		// treating it as an obstacle with no ColliderGameBase.
		if (cInfo.otherColliderGameBase==null) {
			if (gBase!=null && (gBase.type==ObjGameBaseType.bullet || gBase.type==ObjGameBaseType.missile)) gBase.collisionWithObstacle(cInfo,this,null);
			return;
		}

		ColliderGameBase other=cInfo.otherColliderGameBase;
		ObjGameBase otherGameBase=cInfo.otherObjGameBase;
		if (other.ccollider!=null && other.ccollider.isTrigger) return;

		if (otherGameBase==null) {
			if (gBase!=null && (gBase.type==ObjGameBaseType.bullet || gBase.type==ObjGameBaseType.missile)) gBase.collisionWithObstacle(cInfo,this,other);
			return;}
		if (gBase==null) {
			if (otherGameBase.type==ObjGameBaseType.bullet || otherGameBase.type==ObjGameBaseType.missile) otherGameBase.collisionWithObstacle(cInfo,other,this);
			return;}

		// Bullets take precedence over missiles, and missiles over ships. In a
		// bullet-versus-missile contact, the missile's collisionWithBullet runs with the bullet's
		// collider as third argument; when both are bullets, this side handles it.
		if (gBase.type==ObjGameBaseType.bullet || otherGameBase.type==ObjGameBaseType.bullet) {
			if (otherGameBase.type==ObjGameBaseType.bullet) gBase.collisionWithBullet(cInfo,this,other);		else
			otherGameBase.collisionWithBullet(cInfo,other,this);

		}
		else if (gBase.type==ObjGameBaseType.missile || otherGameBase.type==ObjGameBaseType.missile) {
			if (otherGameBase.type==ObjGameBaseType.missile) gBase.collisionWithMissile(cInfo,this,other); else 
			otherGameBase.collisionWithMissile(cInfo,other,this);
		}
		else {
			if (otherGameBase.type==ObjGameBaseType.ship) gBase.collisionWithShip(cInfo,this,other); else
			otherGameBase.collisionWithShip(cInfo,other,this);
		}

	}



}
