/*
 * Extends the trigger with a score list that holds one entry per traced object, scored from
 * mainTransform. Enter and exit keep the list in step with tracedObj, and a coroutine rescores one
 * entry every three frames, optionally sorting after each full pass. Scores favour objects that
 * are close and straight ahead, and higher is better.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class TriggerPriority : Trigger {
	
	public Transform mainTransform;
	public bool automaticSort=false;
	
	public TargetList sortedTargets=new TargetList();
	
	/// <summary>
	/// Falls back to the parent, then to this transform, only when none was assigned.
	/// </summary>
	public void setMainTransform(){
		if (mainTransform == null) {
			if (transform.parent != null){
				mainTransform = transform.parent;
			}
			else{
				mainTransform = transform;
			}
		}
	}
	
	public void Start(){
		sortedTargets.sortFunction=calculateTargetValue;
		StartCoroutine_Auto(updateTargetPriority());
		setMainTransform();
	}
	
	public IEnumerator updateTargetPriority(){
		int lastIdx=0;
		while(true){
			if(sortedTargets.Count>0){
				// After the last entry, wraps to the start and, with automaticSort, sorts and
				// pauses three frames.
				if(lastIdx>=sortedTargets.Count){
					lastIdx=0;
					if(automaticSort){
						sort();
						yield return 0;
						yield return 0;
						yield return 0;
					}
				}
				if(lastIdx<sortedTargets.Count){
					ColliderGameBase col=sortedTargets[lastIdx].Key;
					if(col!=null){
						KeyValuePair<ColliderGameBase,float> newVal=new KeyValuePair<ColliderGameBase, float>(col,sortedTargets.sortFunction(col,mainTransform));//calculate priority
						sortedTargets[lastIdx]=newVal;
					}
					lastIdx++;
				}

			}
			yield return 0;
			yield return 0;
			yield return 0;
		}
	}
	
	public static float calculateTargetValue(ColliderGameBase g,Transform t){
		Vector3 diff =(g.ctransform.position - t.position);
		float dist = diff.magnitude;
		diff=diff.normalized;
		float dot = Vector3.Dot(t.forward,diff);// if so, object is in front
		// Objects behind or beside the forward direction score -1.
		if(dot<0.001f){
			return -1;//object is not in front of us
		}
		// Clamping at 1 keeps very near objects from inflating the score.
		if(dist<1.0f){
			dist=1.0f;
		}
		// Score is cos(angle)*1000/distance; e.g. straight ahead at 10 units gives 100, and at 60
		// degrees and 10 units it gives 50.
		dot=dot*1000.0f/dist;
		return dot;
	}
	
    public new void OnTriggerEnter(Collider other) {	
		ColliderGameBase cgb = checkToTrace(other);
		if(!cgb){
			return;
		}
		if(tracedObj.ContainsKey(cgb)){
			return;
		}
        tracedObj[cgb] = other;
		// A subclass whose Start sets no sort function (AutomaticTargetSelector) keeps the facing value.
		KeyValuePair<ColliderGameBase,float> newVal=new KeyValuePair<ColliderGameBase, float>(cgb,sortedTargets.sortFunction!=null ? sortedTargets.sortFunction(cgb,mainTransform) : calculateTargetValue(cgb,mainTransform));
		
		// Entered listeners run before the entry is added to sortedTargets, so they do not see it
		// there yet.
		newEntered(cgb,this);
		
		sortedTargets.Add(newVal);
	}
    public new void OnTriggerExit(Collider other) {	
		ColliderGameBase cgb = checkToTrace(other);
		if(!cgb){
			return;
		}
		if(!tracedObj.ContainsKey(cgb)){
			return;
		}
		tracedObj.Remove(cgb);
		// Only the first matching entry is removed.
		for(int i=0;i<sortedTargets.Count;i++){
			if(sortedTargets[i].Key!=cgb){
				continue;
			}
			sortedTargets.RemoveAt(i);
			break;
		}
		
		newExited(cgb,this);
	}
	
	public void sort(){
		sortedTargets.sortTargets();
	}
	
	/// <summary>
	/// Without automaticSort, sorts on demand. Ascending, so the best target, the highest value, is
	/// the last; for TriggerPriorityDistance, whose values are distances, it is the first.
	/// </summary>
	public ColliderGameBase getFirstTarget(){
		if(!automaticSort){
			sort();
		}
		if(sortedTargets.Count>0){
			return sortedTargets[this is TriggerPriorityDistance ? 0 : sortedTargets.Count-1].Key;
		}
		return null;
	}
}
