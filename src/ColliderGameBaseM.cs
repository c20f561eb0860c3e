using UnityEngine;

/// <summary>
/// Registers extra colliders under this same component, so hits on any of them resolve here; on
/// destroy, each is removed only if it still maps to this one.
/// </summary>
public class ColliderGameBaseM : ColliderGameBase {
	public Collider[] otherColliders;
	
	protected void Awake() {
		base.Awake();
		
		foreach(Collider c in otherColliders) {
			ColliderGameBase.cache[c]=this;
		}
	}
	
	protected void OnDestroy() {
		base.OnDestroy();
		
		ColliderGameBase registered;
		foreach(Collider c in otherColliders) {
			if (ColliderGameBase.cache.TryGetValue(c,out registered) && registered==this) ColliderGameBase.cache.Remove(c);
		}
	}
}
