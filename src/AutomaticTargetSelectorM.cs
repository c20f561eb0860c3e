/*
 * Shares one trigger's objects among several guided machines, keeping a scored list per machine.
 * Enter and exit events add and remove entries in every list, and the Start coroutine rescores one
 * entry per frame. Every timeToWait seconds Update clears all assignments. A machine lacking a
 * live target then takes the highest-scored object no other machine holds, or the best one if all
 * are held.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AutomaticTargetSelectorM : MonoBehaviour {

	public Trigger trigger;
	public TargetMachine[] guidedMachines;
	public TargetList[] tl;
	public ColliderGameBase[] currentTargets;
	public float nextSelectionTime;
	public float timeToWait=30;
	
	void Awake () {
		
	}
	// Use this for initialization
	IEnumerator Start () {
		// Lists and currentTargets are indexed in step with guidedMachines.
		tl=new TargetList[guidedMachines.Length];
		for(int i=0;i<tl.Length;i++){
			tl[i]=new TargetList();
		}
		currentTargets=new ColliderGameBase[guidedMachines.Length];
		if (trigger==null) {
			trigger = GetComponentInChildren<Trigger>();
		}
		trigger.Entered+=objectEntered;
		trigger.Exited+=objectExited;
		
		// Refreshes one entry per frame, spreading the cost over many frames; with no machines
		// there is nothing to refresh.
		if(tl.Length==0){
			yield break;
		}
		while (true) {
			// Each pass walks every list, so a list of n entries takes about n+1 frames to
			// refresh.
			for(int i=0;i<tl.Length;i++){
				TargetList targets= tl[i];
				Transform guidedMachineTransform = guidedMachines[i].transform;
				for(int j=0;j<targets.Count;j++){
					if(guidedMachineTransform==null){
						break;
					}
					ColliderGameBase col=targets[j].Key;
					if(col!=null){
						KeyValuePair<ColliderGameBase,float> newVal=new KeyValuePair<ColliderGameBase, float>(col,TriggerPriority.calculateTargetValue(col,guidedMachineTransform));
						targets[j]=newVal;
					}
					yield return 0;
				}
				yield return 0;
			}
		}
	}
	
	public void objectEntered(ColliderGameBase o,Trigger tr){
		for(int i=0;i<tl.Length;i++){
			if(guidedMachines[i].transform==null){
				continue;
			}
			TargetList targets= tl[i];
			KeyValuePair<ColliderGameBase,float> newVal;
			float val = TriggerPriority.calculateTargetValue(o, guidedMachines[i].transform);
			newVal = new KeyValuePair<ColliderGameBase,float>(o,val);
			targets.Add(newVal);
		}
	}
	
	/// <summary>
	/// Removes only the first matching entry from each list.
	/// </summary>
	public void objectExited(ColliderGameBase o,Trigger tr){
		for(int i=0;i<tl.Length;i++){
			TargetList targets= tl[i];
			for(int j=0;j<targets.Count;j++){
				if(targets[j].Key!=o){
					continue;
				}
				targets.RemoveAt(j);
				break;
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(trigger.tracedObj.Count==0){
			return;
		}
		// Released machines are all reselected in the loop below.
		if(Time.time>=nextSelectionTime){
			for(int i=0;i<tl.Length;i++){
				guidedMachines[i].target=null;
				currentTargets[i]=null;
			}
			nextSelectionTime=Time.time+timeToWait;
		}
		for(int i=0;i<tl.Length;i++){
			TargetMachine m=guidedMachines[i];
			if(m==null){
				continue;
			}
			if(m.transform==null){
				continue;
			}
			TargetList targets=tl[i];
			ColliderGameBase cgb=currentTargets[i];
			// A machine whose target was cleared elsewhere is reselected even if currentTargets
			// still holds an entry.
			if(m.target==null){
				cgb=null;
			}
			if(cgb!=null){
				if(!trigger.tracedObj.ContainsKey(cgb)){
					m.target=null;
					cgb=null;
					currentTargets[i]=null;
				}
				else{
					continue;
				}
			}
			// sortTargets puts the lowest value first; the best target (the highest) comes first here.
			targets.sortTargets();
			targets.Reverse();
			int j;
			// Looks for the highest-scored object not held by any machine; k reaching the end
			// means no machine holds it.
			for(j=0;j<targets.Count;j++){
				cgb=targets[j].Key;
				int k;
				for(k=0;k<currentTargets.Length;k++){
					if(currentTargets[k]==cgb){
						break;
					}
				}
				if(k==currentTargets.Length){
					break;
				}
			}
			// Every candidate is taken, so the machine shares the best one.
			if(j==targets.Count){
				cgb=targets[0].Key;
			}
			print("assign " + cgb.transform.name+" to "+m.transform.name);
			m.target=cgb.gBase;
			currentTargets[i]=cgb;
		}
	}	
}
