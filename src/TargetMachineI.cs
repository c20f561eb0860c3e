using UnityEngine;

/// <summary>
/// Anything that can be given a target.
/// </summary>
public interface TargetMachineI {
	ObjGameBase target { get; set; }
}
