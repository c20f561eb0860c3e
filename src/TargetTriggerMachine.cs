/*
 * Sets the target from a trigger's events: each entering object becomes the target unless
 * doIfTargetEmpty is set and a target is already held, and with doIfObjOut any exit clears it.
 */
using UnityEngine;

public class TargetTriggerMachine : TargetMachine {
	
	public Trigger source;
	public bool doIfTargetEmpty;
	public bool doIfObjOut;

	public override void Start(){
		base.Start();
		if(source==null){
			source = GetComponentInChildren<Trigger>();
		}
		source.Entered+=delegate(ColliderGameBase obj, Trigger where) {
			if(doIfTargetEmpty && target!=null){
				return;
			}
			target=obj.gBase;
		};
		source.Exited+=delegate(ColliderGameBase obj, Trigger where) {
			if(!doIfObjOut){
				return;
			}
			target=null;
		};
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
