/*
 * Each frame after boundsGraph is set, it finds the bounds nodes containing c1 and c2 and takes
 * the edge linking them. It marks in red where the c1-to-c2 line meets that edge's intersection
 * bounds, and draws the line itself in blue.
 */
using UnityEngine;
using System.Collections;

public class TestIntersect : MonoBehaviour {
	public Transform c1;
	public Transform c2;
	public BoundsGraph boundsGraph;

	/// <summary>
	/// Waits at most one frame for Controller.c; Update does nothing until boundsGraph is set.
	/// </summary>
	IEnumerator Start () {
		if (Controller.c == null) {
			yield return 0;
		}
		if (boundsGraph == null) {
			boundsGraph = Controller.c.bg;
		}
	}

	void Update () {
		if (boundsGraph == null)
			return;
		Vector3 point;
		BoundsNode n1 = boundsGraph.findContainingBoundsNode(null, c1.position);
		BoundsNode n2 = boundsGraph.findContainingBoundsNode(null, c2.position);
		int idx = n1.getIndexEdge(n2);
		BoundsEdge edge = n1.e[idx];
		bool crossPointInsideBound;
		BoundUtils.nearestPointOn2DBound(out point, out crossPointInsideBound, c1.position, c2.position - c1.position, edge.intersection);
		Utils.drawCross(point, 2f, Color.red);
		Debug.DrawLine(c1.position, c2.position, Color.blue);
	}
}
