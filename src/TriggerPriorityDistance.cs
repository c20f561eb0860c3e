/*
 * A priority trigger scored by plain distance, so lower values are better and the nearest object
 * sorts first.
 */
using UnityEngine;

public class TriggerPriorityDistance : TriggerPriority {
	
	// Use this for initialization
	void Start () {
		setMainTransform();
		sortedTargets.sortFunction=calculateTargetValueDistance;
		StartCoroutine_Auto(updateTargetPriority());
	}
	
	public static float calculateTargetValueDistance(ColliderGameBase g,Transform t){
		float dist=Vector3.Distance(g.ctransform.position,t.position);
		return dist;
	}
}
