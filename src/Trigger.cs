/*
 * Tracks which game objects are inside a trigger volume, filtered by team, and raises Entered and
 * Exited events as they come and go. checkToTrace maps a Unity collider to its game collider
 * through a shared cache, and tracedObj holds each traced object once with the collider that
 * entered. A detached trigger keeps following its former parent and destroys itself when the
 * parent is gone.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Trigger : MonoBehaviour {

	[HideInInspector]
	public Transform parent;
	[HideInInspector]
	public Vector3 displacement;
	[HideInInspector]
	public Quaternion rotationDisplacement;
	public bool toDebug;
	
	public int teamID_toTrace=-1;
	public int teamID_toExclude=-1;
	
	public Dictionary<ColliderGameBase,Collider> tracedObj=new Dictionary<ColliderGameBase, Collider>();

	public delegate void EnteredObject(ColliderGameBase obj, Trigger where);
	public event EnteredObject Entered;
    public delegate void ExitedObject(ColliderGameBase obj, Trigger where);
	public event ExitedObject Exited;
	
	public void Awake(){
	}
	
	public void detauchFromParent(bool useUpdateToFollow){
		parent=transform.parent;
		displacement=transform.localPosition;
		rotationDisplacement=transform.localRotation;
		transform.parent=null;
		StartCoroutine(followOldParent());
	}
	
	/// <summary>
	/// Copies the parent's pose plus the stored local offset every frame, as if still a child.
	/// </summary>
	IEnumerator followOldParent(){
		Transform ctransform=transform;
		while(parent!=null){
			ctransform.position=parent.transform.TransformPoint(displacement);
			// The stored local rotation is applied after the parent's rotation, as for a child.
			ctransform.rotation=parent.transform.rotation*rotationDisplacement;
			yield return 0;
		}
		Destroy(gameObject);
	}
	
	public ColliderGameBase checkToTrace(Collider c){
		if(!ColliderGameBase.cache.ContainsKey(c)){
			return null;
		}
		
		ColliderGameBase cgb = ColliderGameBase.cache[c];
		ObjGameBase ogb = ColliderGameBase.cache[c].gBase;
		if(ogb==null){
			return null;
		}
		// Objects with team -1 are never traced.
		if(ogb.teamID==-1){
			return null;
		}
		
		ColliderGameBase ret=cgb;
		// A value of -1 turns a filter off; e.g. trace -1 and exclude 3 passes every team but 3.
		if(teamID_toTrace!=-1){
			if(ogb.teamID!=teamID_toTrace){
				ret=null;
			}
		}
		if(teamID_toExclude!=-1){
			if(ogb.teamID==teamID_toExclude){
				ret=null;
			}
		}
		if(toDebug && ogb.type!=ObjGameBaseType.bullet){
			if(ret==null){
				print("discarded "+ogb.ctransform.name);
			}
			else{
				print("traced "+ogb.ctransform.name);
			}
		}
		return ret;
	}
	
    public void OnTriggerEnter(Collider other) {
		ColliderGameBase cgb = checkToTrace(other);
		if(cgb==null){
			return;
		}
		// An object already traced raises no second Entered event.
		if(tracedObj.ContainsKey(cgb)){
			return;
		}
        tracedObj[cgb] = other;
		if(Entered!=null){
			Entered(cgb,this);
		}
    }

    public void OnTriggerExit(Collider other) {	
		ColliderGameBase cgb = checkToTrace(other);
		if(cgb==null){
			return;
		}
		if(!tracedObj.ContainsKey(cgb)){
			return;
		}
		tracedObj.Remove(cgb);
		if(Exited!=null){
			Exited(cgb,this);
		}
    }
	
	/// <summary>
	/// Lets subclasses raise the events, which C# allows only inside the declaring class.
	/// </summary>
	public void newEntered(ColliderGameBase obj, Trigger where){
		if(Entered!=null){
			Entered(obj,where);
		}
	}
	
	public void newExited(ColliderGameBase obj, Trigger where){
		if(Exited!=null){
			Exited(obj,where);
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Drops entries whose key compares equal to null, as a destroyed Unity object does;
		// removals are collected first because a dictionary cannot change while it is enumerated.
		List<ColliderGameBase> toRemove=new List<ColliderGameBase>();
		foreach(KeyValuePair<ColliderGameBase,Collider> g in tracedObj){
			if(g.Key!=null){
				continue;
			}
			toRemove.Add(g.Key);
		}
		foreach(ColliderGameBase g in toRemove){
			tracedObj.Remove(g);
		}
	}	
}
