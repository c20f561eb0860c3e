/*
 * Wraps the CustomLineRenderer on the same object; init is guarded so callers can run it before
 * Start, and setVertices shows an inclusive slice of a point array.
 */
using UnityEngine;

public class RouteRenderer : MonoBehaviour {
	[HideInInspector] public CustomLineRenderer lr;

	[HideInInspector] public bool initComplete;

	public void init () {
		if (initComplete) {
			return;
		}
		lr = (CustomLineRenderer)gameObject.GetComponent(typeof(CustomLineRenderer));
		lr.SetVertexCount(0);
		initComplete = true;
	}
	
	void Start () {
		init();
	}

	public void setVertices(Vector3[] v, int start, int stop) {
		int nVertices = stop - start + 1;
		lr.SetVertexCount(nVertices);
		for (int i = start ; i <= stop ; i++) {
			lr.SetPosition(i-start,v[i]);
		}
	}
}
