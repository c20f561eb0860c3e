using UnityEngine;

/// <summary>
/// Hooks for ships on reactivation and destruction. Overriding OnDestroy removes the base team-list
/// removal.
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
		if(type == ObjGameBaseType.ship)
		{

		}

	}
}
