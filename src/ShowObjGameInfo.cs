using UnityEngine;

public class ShowObjGameInfo : MonoBehaviour {
	
	public ObjGameBase obj;
	public TextMesh text;
	public float baseDist;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		text.text = "Energy: "+obj.energy;
		Vector3 cpos = Camera.mainCamera.transform.position;
		Vector3 diff=cpos-transform.position;
		float dist=diff.magnitude;
		transform.LookAt(cpos);

		// Scale grows in step with camera distance, so the text keeps the same size on screen; x
		// is negated because LookAt turns the text to face backwards.
		float size=0.1f/baseDist*dist;
		transform.localScale=new Vector3(-size,size,size);
	}
}
