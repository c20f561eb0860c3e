using UnityEngine;

public class SmootheFollow2 : MonoBehaviour {
    public float heightDistance;
    public float minRadiusDistance;
    public float maxRadiusDistance;
    public float heightDamping; //How much the camera moves up and down to point at the target
    public float radiusDamping;
    
    public Transform target;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void LateUpdate () {
		Vector3 headpos= target.position;
		headpos.y += heightDistance;
		Vector3 actualpos= transform.position;
		
		

		
		// heightDamping*deltaTime acts as the blend factor; a higher value keeps y nearer the
		// camera's current height, so it moves more slowly.
		float h = Mathf.Lerp(headpos.y, transform.position.y, heightDamping*Time.deltaTime);
		
		
		float d=(headpos-actualpos).magnitude;
		
		// Keeps the camera within a band between the two radii around the head point; a camera
		// sitting exactly on it has no direction and stays there.
		if (d< this.minRadiusDistance) {
			Vector3 dir=actualpos-headpos;
			dir=dir.normalized * this.minRadiusDistance;
			
			actualpos=headpos+dir;
			
		} else 
		if (d> this.maxRadiusDistance) {
			Vector3 dir=actualpos-headpos;
			dir=dir.normalized * this.maxRadiusDistance;
			
			actualpos=headpos+dir;	
		}
		
		
		actualpos = Vector3.Lerp(this.transform.position , actualpos, this.radiusDamping*Time.deltaTime);
		// Height is set separately from the radial move, so vertical and horizontal damping stay
		// independent.
		actualpos.y=h;
		transform.position=actualpos;
		
		this.transform.LookAt(target);
		
	}
}
