using UnityEngine;

/// <summary>
/// Objects that can be turned on and off.
/// </summary>
public interface SwitchMachineI {
	bool doOperation();
	bool stopOperation();
}
