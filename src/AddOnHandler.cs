/*
 * Reparents each listed element's transform during Awake, then one frame into Start detaches
 * mainObject to the scene root under this object's name and destroys this holder object.
 */
using UnityEngine;
using System.Collections;

public class AddOnHandler : MonoBehaviour {

	public Transform mainObject;
	public AddOnElement[] els;

	void Awake () {
		foreach (AddOnElement e in els) {
			if (e.obj == null) {
				continue;
			}
			e.obj.parent = e.newParent;
		}
	}
	
	// Use this for initialization
	IEnumerator Start () {
		yield return 0;
		if (mainObject != null) {
			mainObject.name = transform.name;
			mainObject.parent = null;
		}
		Destroy(gameObject);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}

[System.Serializable]
public class AddOnElement {
	public Transform obj;
	public Transform newParent;
}
