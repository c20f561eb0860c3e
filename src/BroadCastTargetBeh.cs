using UnityEngine;
/// <summary>
/// A target machines control Transmitt a target for an other enter event like SwitchMachine
/// </summary>
public class BroadCastTargetBeh : SwitchMachine, TargetMachineI,TargetMachineFunc
{
	[HideInInspector]
	public TargetController _targetMachine;
	[HideInInspector]
	public ObjGameBase _target;

	#region TargetMachineI implementation

	/// <summary>
	/// Setting the controller or target here only stores it; nothing is forwarded to other
	/// machines.
	/// </summary>
	public TargetController targetController {
		get {
			return _targetMachine;
		}
		set {
			_targetMachine = value;
		}
	}
	
	public ObjGameBase target {
		get {
			return _target;
		}
		set {
			_target = value;
		}
	}

	#endregion








}
