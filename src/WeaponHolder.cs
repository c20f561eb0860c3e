/*
 * A weapon that holds one child weapon per prefab slot and forwards bullet data and the shot
 * origin to the active one. Start reparents it under attachedTo, replaces each dummy child w0, w1,
 * ... with a cloned or moved prefab, adds every placed weapon to the target controller, and builds
 * or positions a target selector. Update runs only while the game is playing and input is
 * assigned. It switches weapons on number keys, picks targets, copies the selector's target and
 * lock state to the active weapon, and fires it on the left mouse button when its target mode
 * allows.
 */
using UnityEngine;
using System;

public class WeaponHolder : WeaponBase
{

	// flow control
	public Transform[] weaponsPrefabr 		= new Transform[5];

	/// <summary>
	/// Resized in Start to the length of weaponsPrefabr; a slot stays null when its dummy child or
	/// its prefab is missing.
	/// </summary>
	[HideInInspector]
	public WeaponBase[] weapons				= new WeaponBase[5];

	public Transform attachedTo				= null;	
	
	// knowledge of the target
	public Transform targetSelectorPrefabr 	= null;
	
	// knowledge of the target
	public TargetSelector targetSelector 	= null;
	
	// weapon controll
	public int activeWeaponIndex			= 0;
	/// <summary>
	/// Set at the end of Start from weapons[activeWeaponIndex]. bullet, bulletGeneral and
	/// getStartingPosition read it without a null check, so it must be set before they are used.
	/// </summary>
	public WeaponBase activeWeapon			= null;
	
	// possibile to operate no network commends
	public NetworkKeyboard input							= null;

	public bool[] activeWeaponInitial						= null;

	public override Transform bullet
	{
		get {return(this.activeWeapon.bullet);}
		set{}
	}
	
	public override BulletGeneral bulletGeneral
	{
		get {return(this.activeWeapon.bulletGeneral);}
		set {}
	}
	
	public override Vector3 getStartingPosition()
	{
		return(activeWeapon.getStartingPosition());
	}

	public override void Start () 
	{
		base.Start();

		// reintroduction of me as son
		this.transform.parent 		= this.attachedTo;
		// The holder sits exactly on attachedTo, so each dummy's local pose can be applied as an
		// offset from attachedTo below.
		this.transform.localPosition= Vector3.zero;
		this.transform.localRotation= Quaternion.identity;
		
		// char builder of weapons, a slot for each prefab
		Array.Resize(ref this.weapons, this.weaponsPrefabr.Length);
		// Example: with three prefabs, children w0, w1 and w2 are looked up; a missing child skips
		// its slot and nothing is destroyed for it.
		for(int i = 0; i < this.weaponsPrefabr.Length; ++i)
		{
			// get what to change
			Transform nextPosition = this.transform.FindChild("w" + i);
			
			if(nextPosition == null)
				continue;

			// clone weapon
			if(this.weaponsPrefabr[i] != null)
			{
				Transform newWeapon 	= null;
				// A root-level transform is instantiated at the dummy's world pose; one that
				// already has a parent is moved there instead of cloned.
				if(this.weaponsPrefabr[i].parent == null)
				{
					newWeapon = (Transform)Instantiate(this.weaponsPrefabr[i],
					                                            this.attachedTo.TransformPoint(nextPosition.localPosition),
					                                            this.attachedTo.rotation * nextPosition.localRotation);
					newWeapon.name			= "weapon" + i; 
				}
				else
				{
					newWeapon 	= this.weaponsPrefabr[i];
					newWeapon.position	= this.attachedTo.TransformPoint(nextPosition.localPosition);
					newWeapon.rotation	= this.attachedTo.rotation * nextPosition.localRotation;
				}

				// this
				newWeapon.parent 		= nextPosition.parent; 
				// Null if the placed object has no WeaponBase, yet it is still appended to
				// controlledForTarget.
				this.weapons[i] 		= newWeapon.GetComponent<WeaponBase>();

				// important phase for distance calculation
				Array.Resize(ref targetController.controlledForTarget, targetController.controlledForTarget.Length + 1);
				// controlledForTarget grows by one for each filled slot, after any entries it
				// already had.
				targetController.controlledForTarget[targetController.controlledForTarget.Length - 1] = weapons[i];
			}


			// finally kill of the copy of the dummy
			Destroy(nextPosition.gameObject);
		}
		
		// take target from target selector prefabr
		if(this.targetSelector == null && this.targetSelectorPrefabr != null)
		{
			// build the selector
			Transform selector 		= (Transform)Instantiate(this.targetSelectorPrefabr);
			// The selector is parented to attachedTo, not to this holder.
			selector.parent 		= this.attachedTo;

			this.targetSelector 	= selector.GetComponent<TargetSelector>();
		}
		
		if(this.targetSelector != null)
		{
			this.targetSelector.transform.position = this.attachedTo.position;
			this.targetSelector.transform.rotation = this.attachedTo.rotation;

			// The selector is placed at attachedTo's pose and given it as its source transform.
			this.targetSelector.source.mainTransform = this.attachedTo;

					// A value of -1 is filled from attachedTo's ObjGameBase teamID; without an
					// ObjGameBase it stays -1.
					if(this.targetSelector.source.teamID_toExclude == -1)
					{
						ObjGameBase gb = this.attachedTo.GetComponent<ObjGameBase>();
						if(gb != null)
						{
							this.targetSelector.source.teamID_toExclude =  this.attachedTo.GetComponent<ObjGameBase>().teamID;
						}
					}
		}
		
		// main weapon
		this.activeWeapon = this.weapons[this.activeWeaponIndex];
		
	}

	void Update()
	{
		// No weapon switching, targeting or firing happens outside gamePlaying or without input.
		if(BaseController.c.status != GameStatusEnum.gamePlaying)
		{
			return;
		}

		if(input == null)
		{
			return;
		}

		// change weapon selection with no network off course
		int numWeaponAvail 			= weapons.Length;
		// -1 means no key was pressed. If several number keys go down in one frame the highest one
		// wins, since each later check overwrites it.
		int indexWeaponSelected 	= -1;
		if(input != null)
		{
			if(input.keyDown(KeyCode.Alpha1))
				indexWeaponSelected 	= 0;
			
			if(input.keyDown(KeyCode.Alpha2))
				indexWeaponSelected 	= 1;
			
			if(input.keyDown(KeyCode.Alpha3))
				indexWeaponSelected 	= 2;
			
			if(input.keyDown(KeyCode.Alpha4))
				indexWeaponSelected 	= 3;
			
			if(input.keyDown(KeyCode.Alpha5))
				indexWeaponSelected 	= 4;
			
			// Alpha6 gives index 5, which the bounds check ignores unless there are at least six
			// slots.
			if(input.keyDown(KeyCode.Alpha6))
				indexWeaponSelected 	= 5;
		}
		
		// An empty or inactive slot only shows a message and keeps the current weapon; the sound
		// plays either way.
		if((indexWeaponSelected != -1) && (indexWeaponSelected < numWeaponAvail))
		{
			BaseController.doSound(BaseController.c.soundOperation1);
			if( weapons[indexWeaponSelected] == null || weapons[indexWeaponSelected].isActive == false )
			{
				InPlayMovingUpInfo.showMovingUpInfo("Weapon not active", false);
			}
			else
			{
				// selected as active
				activeWeapon = weapons[indexWeaponSelected];
				activeWeaponIndex = indexWeaponSelected;
				
				InPlayMovingUpInfo.showMovingUpInfo(activeWeapon.weaponeName + " active", false);
			}
		}
		
		
		if(activeWeapon != null)
		{
			// target operation
			if(targetSelector != null)
			{
				if(input != null)
				{
					// Tab or the right mouse button asks the selector to pick a target.
					if(input.keyDown(KeyCode.Tab) || input.getMouseButtonDown(1))
					{
						this.targetSelector.selectTarget();
						BaseController.doSound(BaseController.c.soundOperation2);
					}
				}

				// no network here
				// jsut agorithm

				if(targetSelector.target != activeWeapon.target)
				{
					// Assigned only on change, so the WeaponBase setter that refreshes ogbTarget
					// runs only when the target differs.
					activeWeapon.target = targetSelector.target;
				}
				// The lock state is copied every frame, whether or not the target changed.
				activeWeapon.targetLocked = targetSelector.isTargetLocked;
				
			}
			
			// weapon operation
			if(input != null)
			{
				// The button is polled while held, so this fires every frame. NoNeedOfTarget
				// always fires, NeedTaget needs any target, and NeedLockedTarget needs a target
				// the selector reports as locked.
				if(this.input.getMouseButton(0))
				{
					bool go = true;

					if(activeWeapon.target == null)
					{
						if(activeWeapon.targetMode == WeaponBase.TargetMode.NeedTaget ||
						   activeWeapon.targetMode == WeaponBase.TargetMode.NeedLockedTarget)
						{
							InPlayMovingUpInfo.showMovingUpInfo(activeWeapon.weaponeName + " need a target", false);	
							go = false;
						}

					}
						else
						{
							if(activeWeapon.targetMode == WeaponBase.TargetMode.NeedLockedTarget)
							{
								if(targetSelector.isTargetLocked == false)
								{
									InPlayMovingUpInfo.showMovingUpInfo(activeWeapon.weaponeName + " taget must be locked", false);	
									go = false;
								}
							}
						}

					if(go == true)
					{
						activeWeapon.doOperation();
					}
					
				}

			}
			
		}




	}
	
	public override bool internalDoOperation()
	{
		// Only delegates to the base; Update fires the held weapons through
		// activeWeapon.doOperation.
		return(base.internalDoOperation());
	}
}
