using UnityEngine;

/// <summary>
/// Target machines that keep their target in a TargetController.
/// </summary>
public interface TargetMachineFunc {
	TargetController targetController { get; set; }
}
