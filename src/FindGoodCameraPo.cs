using UnityEngine;

public class FindGoodCameraPo : MonoBehaviour {
	public Transform target;
	public Vector3[] relativePositions;
	public Vector3 minDist;
	
	private Transform ctransform;

	// Use this for initialization
	void Start () {
		ctransform=transform;
	}
	
	// Update is called once per frame
	void Update () {
		// Each relative position is tried in order and the first with a clear line from the camera
		// wins; when none is clear, the camera stays put.
		int i=0;//if zero also near object
		Vector3 cameraPosition=ctransform.position;
		
		RaycastHit whatIHit=new RaycastHit();
		Ray r=new Ray();
		r.origin=cameraPosition;
		
		//local because do not modify the real position


		Vector3 preferred=cameraPosition;

		for (i=0; i<relativePositions.Length; i++) {

			Vector3 camInWorld=target.TransformPoint(relativePositions[i]);
			r.direction=camInWorld -cameraPosition;
			float al = r.direction.magnitude;
			
			bool hit=LineUtils.findMinLinearContactGlobalGlobalExcept(ref whatIHit, r, al, 8);
			if (!hit) {
				preferred=camInWorld;
				break;
			}
		}

		ctransform.position=preferred;
		// Looks 15 units ahead of the target, keeping the target's own up so the view rolls with
		// it.
		ctransform.LookAt(target.position+ target.forward * 15.0f, target.up);
		
		
	
	}
}
