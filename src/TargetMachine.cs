using UnityEngine;
using System;
/// <summary>
/// A target machines control Transmitt a target for an other enter event like SwitchMachine
/// </summary>
[Serializable]
public class TargetMachine : SwitchMachine, TargetMachineI,TargetMachineFunc {
	
	/// <summary>
	/// The target controller.
	/// </summary>
	public TargetController _targetController;

	/// <summary>
	/// Starts this instance.
	/// </summary>

	public virtual void Start()
	{
		// _targetController must be set; reassigning the target pushes it down to
		// controlledForTarget at start.
		if ( _targetController.target != null) {
			target = _targetController.target;
		}
	}
#region TargetMachine implementation
	
	/// <summary>
	/// Gets or sets the target.
	/// </summary>
	/// <value>
	/// The target.
	/// </value>
	public virtual ObjGameBase target {
		get {
			// The target lives in the controller, so machines sharing one controller share the
			// target.
			return _targetController.target;
		}
		set {
			_targetController.target = value;
		}
	}

	public virtual TargetController targetController {
		get {
			return _targetController;
		}
		set {
			_targetController =value;
		}
	}

	
	
#endregion

	/// <summary>
	/// Static function to transmitt target to all childs
	/// </summary>
	/// <param name='target'>
	/// Target.
	/// </param>
	/// <param name='to'>
	/// To.
	/// </param>
	public static void assignToChild(ObjGameBase target, Transform to)
	{
		// GetComponentsInChildren includes the machines on to itself and skips inactive ones.
		TargetMachine [] c = to.GetComponentsInChildren<TargetMachine>();
		foreach (TargetMachine t in c)
		{
			t.target = target;
		}		
	}
	 
	
	/// <summary>
	/// Does the operation.
	/// </summary>
	/// <returns>
	/// The operation.
	/// </returns>
	public override bool internalDoOperation ()
	{
		// controlledForTarget must not be null here, as foreach throws on null.
		foreach(TargetMachine t in _targetController.controlledForTarget )
		{
			t.doOperation();
		}
		if ( controlledForOperation != null) {
			controlledForOperation.doOperation();
		}
		return true;
	}
	
	
}
