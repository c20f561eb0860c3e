/*
 * Bullet and weapon modifier values, all zero by default; nothing here applies them.
 */
using UnityEngine;

public class WeaponCustomization : MonoBehaviour 
{
	// bullets
	public float b_increaseSpeed 					= 0;
	public int b_increaseDestructivePower 			= 0;
	public int b_increaseResistence					= 0;

	// weapons
	public float w_increaseTimeToReload 		= 0;
	public float w_increaseTimeBeforeNextShot 	= 0;

}
