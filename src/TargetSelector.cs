/*
 * Picks targets from a priority trigger in turn and decides each frame whether the chosen one is
 * locked. selectTarget walks the sorted list, skipping objects already picked, and clears that
 * memory once all are used. Update runs the lock test against cgbTarget, which internalDoOperation
 * sets.
 */
using UnityEngine;
using System.Collections.Generic;

public class TargetSelector : TargetMachine {
	
	public ObjGameBase owner;
	public TriggerPriority source=null;
	public Dictionary<ColliderGameBase,bool> alreadySelected=new Dictionary<ColliderGameBase, bool>();
	[HideInInspector]
	private Transform ctransform;
	
	public bool isTargetLocked;
	
	public ColliderGameBase cgbTarget;
	
	public float timeForLock;
	public float timeWhenTargetIsLock;
	
	public float maxAngleForTarget=0;
	
	void Awake(){
		ctransform=transform;
		if(source==null){
			source=GetComponentInChildren<TriggerPriority>();
		}
	}
	
	/// <summary>
	/// calledTimes limits the restart to one: after clearing alreadySelected, a second pass returns
	/// the first non-null entry, or null if the list holds none.
	/// </summary>
	public ColliderGameBase selectTarget(int calledTimes){
		// This is false when source is null, since its type is already TriggerPriority.
		if(source is TriggerPriority){
			foreach(KeyValuePair<ColliderGameBase,float> t in source.sortedTargets){
				if(t.Key==null){
					continue;
				}
				if(alreadySelected.ContainsKey(t.Key)){
					continue;
				}
				alreadySelected[t.Key]=true;
				return t.Key;
			}
			alreadySelected.Clear();
			if(calledTimes==0){
				return selectTarget(1);
			}
		}
		else{
			// Without priority data, the first object that a plain trigger traces is returned.
			Trigger source=GetComponentInChildren<Trigger>();
			if(source==null){
				return null;
			}
			foreach(KeyValuePair<ColliderGameBase,Collider> t in source.tracedObj){
				if(t.Key==null){
					continue;
				}
				return t.Key;
			}
		}
		return null;
	}
	
	public override ObjGameBase target{
		get{ 
			return _targetController.target; 
		}
		set{
			// Setting a different target restarts the lock timer; setting the same one keeps it.
			if(_targetController.target!=value){
				_targetController.target=value;
				timeWhenTargetIsLock=Time.time+timeForLock;
				isTargetLocked=false;
			}
		}
	}
	
	public override bool internalDoOperation(){
		ColliderGameBase cgb=selectTarget(0);
		if(cgb==null){
			return true;
		}
		if(cgbTarget==cgb){
			return true;
		}
		target=cgb.gBase;
		cgbTarget=cgb;
		print("selected "+cgb.gBase.ctransform.name);
		
		return true;
	}
	
	public void selectTarget(){
		doOperation();
	}
	
	public void Update(){
		if(cgbTarget==null){
			return;
		}
		target=cgbTarget.gBase;
		Collider c=VisibilityHelp.isVisibile(ctransform.position,cgbTarget.ctransform.position,owner,cgbTarget.gBase,0f,ObjGameBase.BulletVisbilityLayerMask,false);
		// A returned collider that is not the target's own clears the lock; a hit on the target
		// leaves the lock state as it was.
		if(c){
			ColliderGameBase newCgb=null;
			if(!ColliderGameBase.cache.TryGetValue(c,out newCgb)){
				isTargetLocked=false;
			}
			else if(newCgb!=cgbTarget){
				isTargetLocked=false;
			}
		}
		else{
			// With maxAngleForTarget above 0, the target must stay inside that angle for
			// timeForLock seconds; leaving the cone restarts the timer.
			if(maxAngleForTarget>0){
				float angleToTarget= Vector3.Angle(ctransform.forward,cgbTarget.ctransform.position-ctransform.position);
				if(angleToTarget>maxAngleForTarget){
					timeWhenTargetIsLock=Time.time+timeForLock;
					isTargetLocked=false;
				}
				else if(!isTargetLocked && Time.time>timeWhenTargetIsLock){
					isTargetLocked=true;
					target=cgbTarget.gBase;
				}
			}
			else{
				isTargetLocked=true;
				target=cgbTarget.gBase;
			}
		}
	}
}
