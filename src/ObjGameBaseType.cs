using UnityEngine;

/// <summary>
/// Kind of a game object; only ships join the team lists.
/// </summary>
public enum ObjGameBaseType {
	ship,
	bullet,
	missile,
}
