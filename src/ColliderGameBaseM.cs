using UnityEngine;

/// <summary>
/// Collider group: the extra colliders resolve to this same component.
/// </summary>
public class ColliderGameBaseM : ColliderGameBase {
	public Collider[] otherColliders;
	
	protected void Awake() {
		base.Awake();
		
		foreach(Collider c in otherColliders) {
			ColliderGameBase.cache[c]=this;
		}
	}
}
