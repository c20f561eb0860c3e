using UnityEngine;

/// <summary>
/// Machines which control a weapon system with a center 
/// </summary>

public class ShootToTarget : TargetMachine 
{
	/// <summary>
	/// The checkVisibility check if between the target and this weapon the linea is covered by an obstacle.
	/// </summary>
	public bool checkVisibility = true;
	
	/// <summary>
	/// The angle tollerance used to consider an object in the cross line between the shoot and the target.
	/// </summary>
	public float angleTollerance = 0.1f;
	
	/// <summary>
	/// The max distance TObe reached to start shoot.
	/// </summary>
	public float maxDistance = 100f;
	
	/// <summary>
	/// The owner.
	/// </summary>
	public ObjGameBase owner;

	public override void Start ()
	{
		base.Start();	
		
		// Found from the hierarchy when not set; passed to the visibility ray.
		if ( owner == null)
			owner = ObjGameBase.FindObjGameBaseOwner(transform);
	}
		
	public bool canShootToTarget()
	{		
		if ( target == null)
			return false;
		if (!canOperate())
			return false;
		
		ObjGameBase e = target;
		
		if ( e.ccollider == null )
			return false;
		
		
		Vector3 tp = transform.position;
		Vector3 v = e.ccollider.bounds.center;				
		Vector3 toTarget =   v - tp;
		// across the target
		
		float angleWithTarget = Vector3.Angle(transform.forward,toTarget);
		// Vector3.Angle is in degrees; the default 0.1 needs near exact alignment.
		if ( angleWithTarget > angleTollerance) {
			return false;
		}
			// controllo se distanza buona
			if ( toTarget.magnitude > maxDistance) {
				return false;
			}
				// controlli se visibile!
			if ( checkVisibility)
			{
			// Layers 10, 12 and 13 are left out of the ray; a shot is allowed only when nothing is
			// hit.
			Collider cwho = VisibilityHelp.Raycast_ObjGameBase(tp,v,owner,target,ObjGameBase.BulletVisbilityLayerMask,false);
			
			if ( cwho == null) {
				
				return true;
			}	
			return false;
			}
		return true;
		
	}
	void Update ()
	{  
 		  // Fires on every frame the checks pass; any rate limit is left to the switched machines.
 		  if ( canShootToTarget())
		  {
		 	doOperation();
		  }
		
	}
}
