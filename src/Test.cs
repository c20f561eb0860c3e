/*
 * Each frame hands a fresh RouteTurnData, this object's pose, dest's position, 0.1 and 5 to
 * RouteUtils and draws the result in red.
 */
using UnityEngine;

public class Test : MonoBehaviour {
	public float circleRadius;
	public Transform start;
	public Transform dest;
	public Transform dest2;

	void Start () {
	}

	void Update () {
		RouteTurnData rtd = new RouteTurnData();
		RouteUtils.routeToPoint_rotationAtTheStart(rtd, transform.position, transform.forward, dest.position, 0.1f, 5f);
		rtd.draw(Color.red);
	}

	void Update1 () {
	}
}
