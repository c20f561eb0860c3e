using UnityEngine;

/// <summary>
/// A weapon, which belongs to the ship it is mounted on.
/// </summary>
public interface WeaponBaseInterface {
	void setOwner(Transform owner);
}
