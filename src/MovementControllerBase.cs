using UnityEngine;
/// <summary>
/// Movement controller base.
/// </summary>
public class MovementControllerBase : MonoBehaviour, IMovementControllerBase
{


  
	/// <summary>
	/// Control the specified op.
	/// </summary>
	/// <param name='op'>
	/// Op.
	/// </param>
	public virtual void controlMovement (MovementControllerOperation op)
	{
	}
	/// <summary>
	/// Controls the movement.
	/// </summary>
	/// <param name='op'>
	/// Op.
	/// </param>
	/// <param name='seconds'>
	/// Seconds.
	/// </param>
	public virtual void controlMovement (MovementControllerOperation op, float seconds)
	{
		
	}
	
	
	
	
	/// <summary>
	/// Every operation is a no-op here; subclasses override only what they support.
	/// </summary>
	public virtual void doMove (Vector3 v)
	{
	}

	public virtual void doRotate (Vector3 v)
	{
	}

	public virtual void doOrientate (Quaternion q)
	{
	}
 
}
