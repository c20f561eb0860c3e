/*
 * A list of objects paired with scores, sortable in ascending score order and rescored by a
 * pluggable function.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TargetList : List<KeyValuePair<ColliderGameBase,float>> {
	public delegate float delegate_calculateTargetValue(ColliderGameBase g,Transform t);
	public delegate_calculateTargetValue sortFunction;
	
	public void sortTargets(){
		// Sorts ascending by Value; equal scores compare as 0, and List.Sort is unstable, so their
		// order may change.
		Comparison<KeyValuePair<ColliderGameBase, float>> cf= delegate(KeyValuePair<ColliderGameBase, float> t1, KeyValuePair<ColliderGameBase, float> t2) {
			if(t1.Value<t2.Value){
				return -1;
			}
			if(t1.Value>t2.Value){
				return 1;
			}
			return 0;
		};
		Sort(cf);
	}
	
	public void calculateAndSort(Transform t){
		// Entries with a null key keep their old score but are still sorted; sortFunction must be
		// set before calling.
		for(int i=0;i<Count;i++){
			ColliderGameBase cgb=this[i].Key;
			if(cgb!=null){
				KeyValuePair<ColliderGameBase,float> newVal = new KeyValuePair<ColliderGameBase, float>(cgb,sortFunction(cgb,t));
				this[i]=newVal;
			}
		}
		Comparison<KeyValuePair<ColliderGameBase, float>> cf= delegate(KeyValuePair<ColliderGameBase, float> t1, KeyValuePair<ColliderGameBase, float> t2) {
			if(t1.Value<t2.Value){
				return -1;
			}
			if(t1.Value>t2.Value){
				return 1;
			}
			return 0;
		};
		Sort(cf);
	}
}
