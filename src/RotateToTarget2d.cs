using UnityEngine;

/// <summary>
/// Rotate to target on 2 dimension, useful for a weapon that can rotate as plane qurrounded 
/// by target able to rotate like a flying Quad (with forward and up controls!=
/// </summary>
public class RotateToTarget2d : TargetMachine
{
	/// <summary>
	/// The angular velocity.
	/// </summary>
	public float angularVelocity;
	
	/// <summary>
	/// The main transform.
	/// </summary>
	public Transform mainTransform;
	/// <summary>
	/// The main transform parent.
	/// </summary>
	public Transform mainTransformParent;
	/// <summary>
	/// The index of the coordinate to set to zero.
	/// </summary>
	public int coordinateToSetToZero = -1;
		

	// Use this for initialization
	public override void Start () {		
		base.Start();
			if ( mainTransform == null)
				mainTransform = transform;
			// The parent is captured once; later reparenting is not picked up.
			mainTransformParent = mainTransform.parent;
	
	}
	
	// Update is called once per frame
	void Update () 
	{			
		if ( target == null)
			return;
		// canOperate gates aiming as well as firing.
		if ( !canOperate()) {
			return;
		}
		// Aims at the target collider's bounds center; target.ccollider must be set.
		EulerUtils.pointToTarget(mainTransform,mainTransformParent,target.ccollider.bounds.center,angularVelocity, coordinateToSetToZero);
		
	}
	
}
