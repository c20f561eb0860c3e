using UnityEngine;
using System;

public class RotateToTarget : TargetMachine
{
	
	/// <summary>
	/// The speed rotation.
	/// </summary>
	public float speedRotation = 2f;

	/// <summary>
	/// The root.
	/// </summary>
	public Transform root;
	/// <summary>
	/// The to debug.
	/// </summary>
	public bool toDebug;
	/// <summary>
	/// The max degree respect root.
	/// </summary>
	public float maxDegreeRespectRoot = 80;
	
	/// <summary>
	/// The initila rotation.
	/// </summary>
	public Quaternion initilaRotation;

	/// <summary>
	/// The ctransform.
	/// </summary>
	
	private Transform ctransform;
	
	
	// Use this for initialization
	public override void Start ()
	{
		// base.Start first so the inherited target is applied before aiming.
		base.Start();	
		ctransform = this.transform;
		// The starting local rotation is the reference for the angle limit.
		initilaRotation = ctransform.localRotation;
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
 		if ( target == null)
			return;			
		
		// target.ccollider must be set; it is not checked for null here.
		Vector3 v = target.ccollider.bounds.center; 
		Vector3 d = v - ctransform.position;
		d.Normalize();
		Quaternion qd = Quaternion.LookRotation(d, Vector3.up);
		// speedRotation is degrees per frame, so the turn rate follows frame rate: 2 at 60 fps is
		// 120 degrees per second.
		ctransform.rotation = Quaternion.RotateTowards (ctransform.rotation,qd,speedRotation);
		// root only enables the limit; its own transform is not read.
		if ( root != null)
		{
			// Offset of the current local rotation from the starting one.
			qd = ctransform.localRotation *  Quaternion.Inverse(initilaRotation) ;
			
			float ang;
			Vector3 dir;
			qd .ToAngleAxis(out ang, out dir);
			// ToAngleAxis gives 0 to 360: past 180 the offset is the other way round the axis.
			if ( ang > 180)
				ang -= 360;
			if ( Mathf.Abs(ang) > maxDegreeRespectRoot)
			{
				if ( ang < 0 )
				{
					ang = -maxDegreeRespectRoot;
				}
				else {
					ang = maxDegreeRespectRoot;
				}
				// An offset past the limit is pulled back onto it, around the same axis.
				ctransform.localRotation = Quaternion.AngleAxis(ang,dir) * initilaRotation;
			}
		}
		
		
		if ( toDebug) {
			Debug.DrawLine( ctransform.position, ctransform.position + ctransform.forward * 20,Color.white);
			Utils.drawCross(v,2,Color.white);	
		}
		
		
	}
}
