using UnityEngine;

/// <summary>
/// Deals repeated damage to one target, at most once every timeForNextDamage seconds, until
/// timeToLive has passed since the target was last assigned or reassigned.
/// </summary>
public class TimeDamage : WaponTargetMachine {
	public ColliderGameBase otherCollider;
	[HideInInspector] public float endTime;
	public float timeToLive;
	public float nextTimeDamage=-1f;
	public float timeForNextDamage=0.5f;

	public void doDamage() {
		// The default of -1 lets the first call damage immediately; a target already gone takes no more.
		if (Time.time<nextTimeDamage || otherCollider==null) return;
		CollisionTiny cti=new CollisionTiny(transform.position,otherCollider);
		otherCollider.gBase.collisionWithBullet(cti,otherCollider,this);
		nextTimeDamage=Time.time+timeForNextDamage;
	}

	public void Awake() {
	}

	public override ObjGameBase target {
		get {
			return tc.target;
		}
		set {
			if (tc.target!=value) {
			tc.target=value;
			// The target's collider must be in the cache, or the lookup throws.
			otherCollider=ColliderGameBase.cache[tc.target.ccollider];
			endTime=Time.time+timeToLive;
			doDamage();
		} else {
				// Reassigning the same target renews the lifetime rather than restarting damage.
				endTime=Time.time+timeToLive;
			}

		}
	}
	void Update () {
		doDamage();
		if (endTime<Time.time) Destroy(this.gameObject);
	}
}
