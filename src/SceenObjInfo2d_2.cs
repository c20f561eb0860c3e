/*
 * Shows the watched object's energy for five seconds after each bullet or missile hit, and empty
 * text otherwise.
 */
using UnityEngine;

public class SceenObjInfo2d_2 : ObjBoundSceenInfo2d {
	
	public ObjGameBaseFeedback obj;
	public float timeToHide;
	public bool forceToHide = true;

	// Use this for initialization
	void Start () {
		obj.bulletCollision+=delegate(CollisionTiny cInfo, ColliderGameBase myCollider, ColliderGameBase bulletCollider) {
			// Each hit moves the hide time to five seconds from now, so repeated hits keep the
			// text shown.
			timeToHide=Time.time+5;
			forceToHide=false;
		};	
		obj.missileCollision+=delegate(CollisionTiny cInfo, ColliderGameBase myCollider, ColliderGameBase bulletCollider) {
			timeToHide=Time.time+5;
			forceToHide=false;
		};
	}
	
	public override void Update(){
		if(Time.time>timeToHide){
			forceToHide=true;
		}
	}
	
	void OnGUI () {
		if(forceToHide){
			gui.text = string.Empty;;
		}
		else{
			gui.text = "Energy: " +obj.energy;
		}
		base.OnGUI();
	}
}
