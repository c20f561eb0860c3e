using UnityEngine;

/// <summary>
/// Behaviours told by DeactivationUtils when their object is enabled again.
/// </summary>
public interface DeactivationUtilsInterface {
	void reactivate();
}
