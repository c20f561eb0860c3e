using UnityEngine;

/// <summary>
/// Marker placed at the lead point for the target, using the weapon's projectile speed.
/// </summary>
public class TargetAimingHelper : ObjBoundSceenInfo2d
{
	public WeaponBase weapon;
	
	[HideInInspector]
	private GetObjBound objBound;
	
	public override void Start()
	{
		// Forced before base.Start so the lead offset applies through the transform path.
		positionSource = PositionSource.PositionFromTransform;
		base.Start();
	}
	
	public Rigidbody crigidbody;
	
	public override ObjGameBase target
	{
		get {return _targetController.target;}
		set
		{
			base.target = value;
			if (value != null)
			{
				crigidbody = _targetController.target.GetComponentInChildren<Rigidbody>();
			}
		}
	}
	
	public override void Update()
	{
		base.Update();
	}
	
	/// <summary>
	/// Solves |d + v t|^2 = (s t)^2 for time t, with d from the weapon to the target, v the target
	/// forward times 5 and s the projectile speed, then moves the point along v.
	/// </summary>
	public override void customFunction(ref Vector3 objPosition, ref bool isVisible )
	{
		if (weapon == null)
		{
			return;
		}
		
		Vector3 dirFromTo = objPosition - weapon.getStartingPosition();
		Vector3 dirMainObj = _targetController.target.ctransform.forward * 5;
		
		// The angle at the target, between its motion and the line back to the weapon, as the
		// linear term -2 |v| |d| cos takes it.
		float angle = Vector3.Angle(dirMainObj, -dirFromTo);
	
		float cos = Mathf.Cos(Mathf.Deg2Rad * angle);
		
		float mDirFrom = dirFromTo.magnitude;
		float mDirTo = dirMainObj.magnitude;
		
		float projectileSpeed;
		// With no bullet, the very large speed gives t near zero, so the lead point stays almost
		// on the target.
		if (weapon.bulletGeneral)
			projectileSpeed = weapon.bulletGeneral.speed;
		else
			projectileSpeed = 1000000;
		
	
		// Quadratic solver
		float a = mDirTo * mDirTo - projectileSpeed * projectileSpeed;
		float b = -2.0f * mDirTo * mDirFrom * cos;
		float c = mDirFrom * mDirFrom;
		
		float t0;
		float t1;
		// If the target and projectile speeds match, the equation is linear: t = -c / b.
		if (Mathf.Abs(a) < 0.0001f)
		{
			if (Mathf.Abs(b) < 0.0001f)
				return;
			
			t0 = t1 = -c / b;
			
		}
		else
		{
			// A negative discriminant makes Sqrt NaN and puts NaN into the position.
			float det = Mathf.Sqrt(b * b - 4.0f * a * c);
			float divisor = 2.0f * a;
			t0 = (-b + det) / divisor;
			t1 = (-b - det) / divisor;
		}
	
		// Pick correct solution
		if (Mathf.Abs(t0) < Mathf.Abs(t1))
		{
		}
		else
		{
			float tmp = t0;
			t0 = t1;
			t1 = tmp;
		}
		
		// The root of smaller magnitude is used when the target faces within 90 degrees of the
		// weapon (it comes closer), otherwise the other root.
		if (Mathf.Abs(angle) < 90)
			objPosition += dirMainObj * t0;
		else
			objPosition += dirMainObj * t1;
	}
	
}
