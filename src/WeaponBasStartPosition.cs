/*
 * A weapon whose shot origin is startingPosition, taken from ctransform's local space into world
 * space.
 */
using UnityEngine;

public class WeaponBasStartPosition : WeaponBase 
{
	public Vector3 startingPosition 		= new Vector3(0, 0, 1);
	public override Vector3 getStartingPosition()
	{
		return(this.ctransform.TransformPoint(this.startingPosition));
	}
}
