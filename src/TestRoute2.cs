/*
 * Each frame copies start's and dest's positions and forward directions into one reused
 * Route2PointAndDir with fixed speeds, recalculates it and draws it in red.
 */
using UnityEngine;

public class TestRoute2 : MonoBehaviour {
	public float circleRadius;
	public Transform start;
	public Transform dest;
	public Transform dest2;

	Route2PointAndDir rtd3 = new Route2PointAndDir();

	void Start () {
	}

	void Update () {
		rtd3.startPoint = start.position;
		rtd3.startDir = start.forward;
		rtd3.destPoint = dest.position;
		rtd3.destDir = dest.forward;
		rtd3.linearSpeed = 5f;
		rtd3.rotationSpeed = 0.1f;
		rtd3.calculates();
		rtd3.draw(Color.red);
	}
}
