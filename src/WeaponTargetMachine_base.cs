using UnityEngine;

/// <summary>
/// a Target Machines which is used to implement an object which include a Shoot Machine (for example a Quad)
/// </summary>
public class WeaponTargetMachine_base : TargetMachine 
{
	
}
