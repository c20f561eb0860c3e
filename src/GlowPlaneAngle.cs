using UnityEngine;

public class GlowPlaneAngle : MonoBehaviour {
	public Transform cameraTransform;
	public Color glowColor = Color.grey;
	
	private float glow = 0.5f;

	// Use this for initialization
	void Start () {
		if(!cameraTransform)
		{
			cameraTransform = Camera.main.transform;
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Facing straight at the plane gives 1.5*(1-0.25)=1.125; at or below a dot of 0.25 the
		// glow is zero.
		glow = 1.5f * Mathf.Clamp01(Vector3.Dot(cameraTransform.forward, -transform.up)-0.25f);
	}
	
	void OnWillRenderObject()
	{
		renderer.sharedMaterial.SetColor("_TintColor", glowColor * glow);
	}
}
