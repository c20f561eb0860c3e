using UnityEngine;
/// <summary>
/// Switch machine is a generic interface to control all the objects wich are on/off
/// both as a sound, particle generat or physical object
/// </summary>
public class SwitchMachine : MonoBehaviour, SwitchMachineI
{
	
	/// <summary>
	/// Controlleds if this machine, when turned on or o, is able to control an other machine.
	/// </summary>
	public SwitchMachine controlledForOperation;
	/// <summary>
	/// Internal Does the operation.
	/// </summary>
	/// <returns>
	/// The operation.
	/// </returns>
	public virtual bool internalDoOperation ()
	{
		// The default hooks do nothing and report success.
		return true;
	}
	/// <summary>
	/// Internal stop thge operation.
	/// </summary>
	/// <returns>
	/// The stop operation.
	/// </returns>
	public virtual bool internalStopOperation ()
	{
		return true;
	}
	/// <summary>
	/// Determine if is able to operate wiht this machine
	/// </summary>
	/// <returns>
	/// The operate.
	/// </returns>
	public virtual bool canOperate()
	{
		return true;
	}

	/// <summary>
	/// Does the operation.
	/// </summary>
	/// <returns>
	/// The operation.
	/// </returns>
	public  bool doOperation ()
	{
		// A false canOperate skips both the chained machine and this one.
		if (!canOperate())
			return false;

		// The chained machine starts before this one; chains must not loop back, or calls recurse
		// without end.
		if ( controlledForOperation != null) {
			controlledForOperation.doOperation();
		}	
		// The hook's result is ignored; success is reported once canOperate passed.
		internalDoOperation();
		return true;
	}

	/// <summary>
	/// Stops the operation.
	/// </summary>
	/// <returns>
	/// The operation.
	/// </returns>
	public  bool stopOperation ()
	{
		// Stopping ignores canOperate and always reports success.
		if ( controlledForOperation != null) {
			controlledForOperation.stopOperation();
		}	
		internalStopOperation();
		return true;
	}



}
