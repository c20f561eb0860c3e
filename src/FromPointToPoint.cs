/*
 * Moves a rigidbody around a closed loop of waypoints using a ConfigurableJoint velocity drive.
 * Start sets up the joint with rotation and y locked and x and z driven in world space, then
 * starts ObjMovement. Each frame, ObjMovement points the target velocity at the next waypoint.
 */
using UnityEngine;
using System.Collections;

public class FromPointToPoint : MonoBehaviour  {
	ConfigurableJoint cg;
	
	public Vector3[] ps;
	
	public float speed;
	
	[HideInInspector]
	public int currentIdx;

	// Use this for initialization
	void Start () {
		this.cg=(ConfigurableJoint)this.gameObject.GetComponent(typeof(ConfigurableJoint));
		if (this.cg==null) {
			this.cg=(ConfigurableJoint)this.gameObject.AddComponent(typeof(ConfigurableJoint));
			
		}



			cg.angularZMotion=ConfigurableJointMotion.Locked;
			cg.angularYMotion=ConfigurableJointMotion.Locked;
			cg.angularXMotion=ConfigurableJointMotion.Locked;
			cg.yMotion=ConfigurableJointMotion.Locked;
			//connected to earth with a rubber..
			cg.xDrive=ConfJoint.jointDriveConf(JointDriveMode.Velocity,1000, 10.0f, 100);
			cg.zDrive=ConfJoint.jointDriveConf(JointDriveMode.Velocity,1000,10.0f, 100);
			
			cg.configuredInWorldSpace=true;
			rigidbody.mass=20;
			currentIdx=0;
			StartCoroutine(ObjMovement());
	}
	
	
	IEnumerator ObjMovement() {
		yield return 0;
		Transform t=transform;
			// With no waypoints there is nowhere to go, and nothing in the loop would yield.
			while(ps.Length > 0) {
				for (int i=0; i< ps.Length; i++) {
					
					Vector3 goTo;
					// The last waypoint heads back to ps[0], which closes the loop. The first
					// target is ps[1], not ps[0].
					if (i==ps.Length-1) {
						goTo=ps[0];
					} else {
						goTo=ps[i+1];
					}
					while (true) {
						yield return 0;
						Vector3 relative=(goTo)-t.position;
						// y is ignored, so only horizontal distance decides arrival. Within 1.2
						// units, the next waypoint is taken.
						relative.y=0;
						this.cg.targetVelocity=relative.normalized*this.speed;
						float diff=relative.magnitude;
						
						if (diff < 1.2f) {
							break;
						}
					}
					
					yield return 0;
					
				}
			}
	}
}
