/*
 * Measures the children under the object named Obstacles. Each child goes on the obstacles layer.
 * A child with a collider but no ObstacleContourDirections gets one, whose eight flags come from
 * downward raycasts around it. A child that already has the component gets its local bounds
 * refreshed and drawn. Both kinds are then cached through FillDictionaryWithComponents.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObstaclesContour {
	public const int ObstaclesLayer = 8;
	static public Dictionary<Collider,ObstacleContourDirections> directions = new Dictionary<Collider, ObstacleContourDirections>();
	static void calculateDictioinsForBoxCollider(Collider b, out ObstacleContourDirections od) {
		Transform t = b.transform;
		od = (ObstacleContourDirections)t.gameObject.AddComponent(typeof(ObstacleContourDirections));
		directions[b] = od;

		// Each check pairs a halved local point with a right/forward offset; a ray from 100 units
		// above that spot that hits nothing on the obstacles layer sets flag i to 1, and a hit
		// sets 0.
		for (int i = 0 ; i < 8 ; i++) {
			Vector3 ct = ObstacleContourDirections.positionsForChecks[i*2] * 0.5f;
			Vector3 dt = ObstacleContourDirections.positionsForChecks[i*2+1];

			Vector3 uv = t.TransformPoint(ct) - t.TransformDirection(ct)*0.5f;
			uv += t.right * dt.x + t.forward * dt.z;

			RaycastHit hit = new RaycastHit();
			bool r = LineUtils.findMinLinearContactGlobalGlobal(ref hit, new Ray{origin = uv + Vector3.up*100, direction = -Vector3.up}, 1 << ObstaclesContour.ObstaclesLayer);
			if (!r) {
				od.directions[i] = 1;
			} else {
				od.directions[i] = 0;
			}
		}
	}
	public static void calculateContour(Transform o) {
		foreach (Transform tr in o) {
			// Each child goes on the obstacles layer before its own downward checks.
			tr.gameObject.layer = ObstaclesLayer;

			ObstacleContourDirections od = (ObstacleContourDirections)tr.gameObject.GetComponent(typeof(ObstacleContourDirections));
			if (od == null) {
				if (tr.collider != null) {
					calculateDictioinsForBoxCollider(tr.collider, out od);
					FillDictionaryWithComponents<Collider, ObstacleContourDirections>.doOp(ObstacleContourDirections.cacheColliderObsContDir, tr, od);
				}
				// Recursion only goes below children that lacked the component.
				calculateContour(tr);
			} else {
				BoundUtils.getBoundsInLocalSpace(tr, out od.b);
				Utils.drawLocalBound(tr, od.b, Color.red);
				FillDictionaryWithComponents<Collider, ObstacleContourDirections>.doOp(ObstacleContourDirections.cacheColliderObsContDir, tr, od);
			}
		}
	}
	public static void FindObstacleContours () {
		Transform t = GameObject.Find("Obstacles").transform;
		calculateContour(t);
	}
}
