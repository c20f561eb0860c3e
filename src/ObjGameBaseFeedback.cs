using UnityEngine;

/// <summary>
/// Hooks for ships on reactivation and destruction.
/// </summary>
public class ObjGameBaseFeedback : ObjGameBase, DeactivationUtilsInterface
{
	public void reactivate()
	{
	 	if(type == ObjGameBaseType.ship)
		{

		}
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		if(type == ObjGameBaseType.ship)
		{

		}

	}
}
