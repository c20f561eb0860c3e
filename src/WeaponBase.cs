/*
 * Base weapon component that resolves its ObjGameBase owner, lets it operate only while isActive,
 * and keeps ogbTarget in step with the target held by the inherited target controller. Subclasses
 * override bullet, shot origin, ammo text and reload. WeaponHolder reads targetMode and
 * targetLocked to decide whether a shot may go.
 */
using UnityEngine;

public class WeaponBase : TargetMachine, TargetMachineI, TargetMachineFunc, WeaponBaseInterface
{
	public enum TargetMode
	{
		NoNeedOfTarget,
		NeedTaget,
		NeedLockedTarget,
	}
	public ObjGameBase owner;

	public string weaponeName;
	public Transform ctransform;
	
	[HideInInspector]
	public ObjGameBase ogbTarget;

	public TargetMode targetMode;

	public bool targetLocked;  	// effective only on weapon atraches to ship
	public bool isActive 	= true;

	virtual public void reload(int quantity)
	{}

	public override void Start () 
	{
		base.Start();
		// With no owner assigned it is looked up from ctransform, so ctransform must be set before
		// this runs.
		if(owner == null)
			owner = Utils.getComponentInParent<ObjGameBase>(ctransform);
	}

	public override bool canOperate()
	{
		return(this.isActive);
	}

	// WeaponBaseInterface
	public void setOwner(Transform owner)
	{
		WeaponBase weapon = this;
		// Searches owner and its children; if none is found the previous owner is kept.
		ObjGameBase ownerGb = owner.GetComponentInChildren<ObjGameBase>();
		if(weapon != null && ownerGb != null)
		{
			weapon.owner = ownerGb;
		}
		
		
	}

	virtual public Transform bullet
	{
		get { return(null); }
		set {}
	}

	virtual public  BulletGeneral bulletGeneral
	{
		get;set;
	}

	
	public override ObjGameBase target
	{
		set
		{
			base._targetController.target = value;
			if(value != null)
			{
				// ogbTarget caches the ObjGameBase component of the new target; null clears it.
				ogbTarget = value.GetComponent<ObjGameBase>();
			}
			else
			{
				ogbTarget = null;
			}
		}
		
		get
		{
			return(base._targetController.target);
		}
	}

	virtual public UnityEngine.Vector3 getStartingPosition()
	{
		return(UnityEngine.Vector3.zero);
	}

	virtual public string getAmmoInfo()
	{
		return(string.Empty);
	}
}
