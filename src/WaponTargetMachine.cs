using UnityEngine;
/// <summary>
/// Waepon target machine based on collider
/// </summary>

public class WaponTargetMachine : ColliderGameBase, TargetMachineI
{
	/// <summary>
	/// The target controller.
	/// </summary>
	public TargetController tc;


	#region TargetMachineI implementation
	/// <summary>
	/// Gets or sets the target.
	/// </summary>
	/// <value>
	/// The target.
	/// </value>
	public virtual ObjGameBase target {
		// tc must be set; setting the target also forwards it through tc's listed machines.
		get {
			return tc.target;
		}
		set {
			tc.target = value;
		}
	}
	#endregion
}
