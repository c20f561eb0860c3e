using UnityEngine;

public class AutomaticTargetSelector : TriggerPriority {

	public float nextSelectionTime;
	public TargetMachine target;
	ColliderGameBase currentTarget=null;
	public float timeToWait=30;
	
	// Use this for initialization
	void Start () {
		setMainTransform();
	}
	
	// Update is called once per frame
	void Update () {
		
		// An empty trigger drops the current target.
		if(tracedObj.Count==0){
			if(currentTarget!=null){
				target.target=null;
				currentTarget=null;
			}
			return;
		}
		
		if(target==null){
			return;
		}
		
		// The current target is kept until it leaves the trigger or timeToWait runs out.
		if(currentTarget!=null){
			if(!tracedObj.ContainsKey(currentTarget)){
				target.target=null;
				currentTarget=null;
			}
			else if(Time.time<nextSelectionTime){
				return;
			}
		}
		sort();
		// Takes the last entry after an ascending sort, which is the best value.
		currentTarget=sortedTargets[sortedTargets.Count-1].Key;
		target.target=currentTarget.gBase;
		nextSelectionTime=Time.time+timeToWait;
	}	
}
