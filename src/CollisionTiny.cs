using UnityEngine;

/// <summary>
/// A compact contact record built from a physics Collision, a RaycastHit, or a synthetic approach
/// toward a registered collider, plus an empty form for destruction without contact. Each non-empty
/// constructor looks the hit collider up in ColliderGameBase.cache to fill the game-side
/// references, leaving them null for unregistered colliders.
/// </summary>
public struct CollisionTiny {
	public bool empty;
	public bool isPhysicalContact;
	public Rigidbody rigidbody;
	public Collider collider;
	public Vector3 point;
	public Vector3 normal;
	public Vector3 direction;
	public ColliderGameBase otherColliderGameBase;
	public ObjGameBase otherObjGameBase;
	public bool isOneShot;

	/// <summary>
	/// The int argument is not read; any value yields the empty record.
	/// </summary>
	public CollisionTiny(int o) {
		empty=true;
		isPhysicalContact=false;
		rigidbody=null;
		collider=null;
		point=Vector3.zero;
		normal=Vector3.zero;
		direction=Vector3.zero;
		otherColliderGameBase=null;
		otherObjGameBase=null;
		isOneShot=true;
	}

	public CollisionTiny(Collision c) {
		isOneShot=true;
		empty=false;
		rigidbody=c.rigidbody;
		collider=c.collider;
		// Only the first contact point is kept; direction points into the surface, opposite the
		// normal.
		point=c.contacts[0].point;
		normal=c.contacts[0].normal;
		isPhysicalContact=true;
		direction=-c.contacts[0].normal;
		if (ColliderGameBase.cache.ContainsKey(collider)) {
			otherColliderGameBase=ColliderGameBase.cache[collider];
			if (rigidbody==null) rigidbody=otherColliderGameBase.rigidbody;
			otherObjGameBase=otherColliderGameBase.gBase;
		} else {
			otherColliderGameBase=null;
			otherObjGameBase=null;
		}
	}

	public CollisionTiny(RaycastHit c, Vector3 rayDirection) {
		isOneShot=true;
		empty=false;
		rigidbody=c.rigidbody;
		if (rigidbody==null) rigidbody=c.collider.rigidbody;
		collider=c.collider;
		point=c.point;
		normal=c.normal;
		isPhysicalContact=false;
		direction=rayDirection.normalized;
		if (ColliderGameBase.cache.ContainsKey(collider)) {
			otherColliderGameBase=ColliderGameBase.cache[collider];
			otherObjGameBase=otherColliderGameBase.gBase;
			if (rigidbody==null) rigidbody=otherColliderGameBase.rigidbody;
		} else {
			otherColliderGameBase=null;
			otherObjGameBase=null;
		}
	}

	public CollisionTiny(Vector3 mainColliderStartPoint, ColliderGameBase other) {
		isOneShot=true;
		empty=false;
		if (other.gBase!=null) rigidbody=other.gBase.rigidbody;
		else rigidbody=null;
		collider=other.ccollider;
		// Example: bounds centred at the origin with extents 1 and a start at (5,0,0) give point
		// (1,0,0), normal (1,0,0) and direction (-1,0,0). A start exactly at the centre leaves the
		// normal zero.
		point=other.ccollider.ClosestPointOnBounds(mainColliderStartPoint);
		normal=point-other.ccollider.bounds.center;
		normal.Normalize();
		direction=-normal;
		isPhysicalContact=false;
		otherColliderGameBase=other;
		otherObjGameBase=otherColliderGameBase.gBase;
	}
}
