/*
 * Pins this object at an offset in camera space and eases its forward toward targetPosition each
 * frame.
 */
using UnityEngine;

public class ArrowIndicator : MonoBehaviour {
	
	private Transform ctransform;
	private Transform cameraTransform;
	
	public Vector3 relativePos;
	
	public Vector3 targetPosition;

	// Use this for initialization
	void Start () {
		ctransform=transform;
		cameraTransform=Camera.mainCamera.transform;
	}
	
	// Update is called once per frame
	void Update () {
		ctransform.position=cameraTransform.TransformPoint(relativePos);
		Quaternion targetRotation=Quaternion.FromToRotation(ctransform.forward,targetPosition-ctransform.position);
		// Applies the delta turn to the current rotation, giving an absolute rotation to Slerp
		// toward.
		targetRotation*=ctransform.rotation;
		ctransform.rotation=Quaternion.Slerp(ctransform.rotation,targetRotation,0.1f);
		
	}
}
