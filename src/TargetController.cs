using UnityEngine;
using System;
/// <summary>
/// Target controller.
/// </summary>
[Serializable]
public class TargetController 
{
	/// <summary>
	/// The target of the controller
	/// </summary>
	public ObjGameBase _target;
	/// <summary>
	/// This target machine is controlled for...
	/// </summary>
	public TargetMachine [] controlledForTarget;

	#region TargetMachince implementation
	public virtual ObjGameBase target {
		get {
			
			return _target;
		}
		// Setting the target pushes the same value to each listed machine, which writes it to its
		// own controller; these links must not form a loop.
		set {
			_target = value;
			// A null list is allowed here.
			if ( controlledForTarget != null) {
				foreach(TargetMachine t in controlledForTarget)
				{
					t.target = value;
				}
			}
				
		}
	}
	#endregion
	
	
	
	 
	
}
