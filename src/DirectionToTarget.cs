/*
 * Shows a child arrow at a camera-space offset pointing toward the target, and hides it while
 * there is no target.
 */
using UnityEngine;

public class DirectionToTarget : TargetMachine {
	
	[HideInInspector]
	private Transform ctransform;
	[HideInInspector]
	private Transform cameraTransform;
	
	public Vector3 relativePos;
	
	[HideInInspector]
	private Renderer crenderer;

	// Use this for initialization
	public override void Start () {
		base.Start();
		ctransform=transform;
		cameraTransform=Camera.mainCamera.transform;
		// Requires a child named arrow.
		crenderer=transform.FindChild("arrow").renderer;
	}
	
	// Update is called once per frame
	void Update () {
		if(_targetController._target==null){
			if(crenderer.enabled){
				crenderer.enabled=false;
			}
			return;
		}
		if(!crenderer.enabled){
			crenderer.enabled=true;
		}
		ctransform.position=cameraTransform.TransformPoint(relativePos);
		Quaternion xr=Quaternion.FromToRotation(ctransform.forward,_targetController._target.ctransform.position-ctransform.position);
		// Turns the arrow a tenth of the remaining angle each frame, so it eases toward the target
		// instead of snapping.
		xr*=ctransform.rotation;
		ctransform.rotation=Quaternion.Slerp(ctransform.rotation,xr,0.1f);
		
	}
}
