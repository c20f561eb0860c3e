/*
 * Plans a route that turns on a circle and then runs straight. routeToPoint_rotationAtTheStart
 * takes a start and heading, a destination, a rotation speed and a linear speed, and stores the
 * circle's center, radius, orientation q, swept angle, exit point and straight leg. The other
 * methods read those fields back to draw or sample the arc, estimate length and time, find where
 * the path leaves a bounds box and size a speed change. continueTo and calculateRouteForSpeedInc
 * write a chained or redone plan into another instance.
 */
using UnityEngine;

public class RouteTurnData {
	public RouteTurnDataMessage flag;
	public RouteTurnDataMessage flag2;

	public Vector3 startPoint;
	public Vector3 startDir;
	public Vector3 startDest;
	public Vector3 startDestDir;
	public bool careDestDir;
	public float initialRotationSpeedPerSec;
	public Quaternion q;
	public Vector3 center;
	public Vector3 exitPoint;
	public Vector3 finalDest;
	public Vector3 finalDir;
	public float totalRotationAngleApprox;
	public float rotationSpeedPerSec;
	public float circleRadius;
	public float exitPointFinalDesDistance;
	public float speed;
	public float requiredRadius;


	public RouteTurnData () {
		flag = RouteTurnDataMessage.RTDNoData;
	}
	public void drawRotationCircle (Color c) {
		Circles.drawCenterAndRadiusZY (q, center, circleRadius, c);
	}
	
	public void draw (Color c) {
		draw(c,c);
	}
	public void draw (Color c1, Color c2) {
		if (flag == RouteTurnDataMessage.RTDNoData) {
			return;
		}
		if (flag != RouteTurnDataMessage.RTDMNoNeedToTurn) {
			Vector3[] p3 = new Vector3[20];
			float distanceBetweenPoints;
			returnPointsForCurveTrajectory(out distanceBetweenPoints, 20, 0, p3, 0);
			Utils.drawConnectedPoints(p3, c1);
		}
		Debug.DrawLine (exitPoint,finalDest,c2);
	}

	public int continueTo (RouteTurnData rt, Vector3 dest, Vector3 destDir, float rotationSpeedPerSec, float speed, bool careDestDir) {
		// Without data it logs and pauses the editor, but still chains from finalDest and
		// finalDir, so the next turn starts where this one ends.
		if (flag == RouteTurnDataMessage.RTDNoData) {
			Debug.Log(flag.ToString());
			Debug.Break();
		}
		return rt.routeToPoint_rotationAtTheStart (finalDest, finalDir, dest, destDir, rotationSpeedPerSec, speed, careDestDir);
	}
	
	public void printSpeedData() {
		if (flag == RouteTurnDataMessage.RTDNoData) {
			Debug.Log("No data ");
			return;
		}
		Debug.Log(exitPointFinalDesDistance + " " + speed + " "
		+ totalRotationAngleApprox + " " + rotationSpeedPerSec);
	}

	public int routeToPoint_rotationAtTheStart(
		Vector3 start, Vector3 dir,
		Vector3 dest, Vector3 destDir,
		float rotationSpeedPerSec,
		float speed,
		bool careDestDir = false
	) {
		startPoint = start;
		startDir = dir;
		startDestDir = destDir;
		// rotationSpeedPerSec may be clamped or zeroed below, so the requested value is kept in
		// initialRotationSpeedPerSec for recomputation.
		initialRotationSpeedPerSec = this.rotationSpeedPerSec = rotationSpeedPerSec;
		this.careDestDir = careDestDir;
		exitPointFinalDesDistance = 0;
		finalDest = startDest = dest;
		Vector3 v		= dest - start;
		float d 		= v.magnitude;
		Vector3 nv 		= v.normalized;					// normalized version of vector v
		// A zero speed becomes 0.001 because speed divides dir and sets the radius.
		if (speed == 0) {
			speed = 0.001f;
		}
		this.speed 		= speed;
		Vector3 speedV 	= dir / speed;
		float theta 	= Vector3.Angle(nv,speedV);
		// Goes straight when the heading is within 1.2 degrees of the destination, or when the
		// destination is nearer than two frames of travel (speed 5 at deltaTime 0.02 gives 0.2
		// units).
		if (
			-1.2f < theta && theta < 1.2f
			|| d < speed*2*Time.deltaTime
		) {
			flag = RouteTurnDataMessage.RTDMNoNeedToTurn;
			center = start;
			exitPoint = start;
			finalDir = dest - start;
			this.q = Quaternion.identity;
			this.rotationSpeedPerSec = totalRotationAngleApprox = 0;
			circleRadius = 0;
			exitPointFinalDesDistance = (dest - start).magnitude;
			return 0;
		}

		// we should turn
		float r 		= speed / rotationSpeedPerSec;		// radius
		Quaternion q 	= Quaternion.identity; 				// internal q
		Vector3 z		= Vector3.Cross(speedV,nv); 		// to find if we should turn clockwise or clockwise
		// q looks along the heading with its up axis toward the destination side; when heading and
		// destination are nearly opposite the cross product vanishes and q stays identity.
		if (z.magnitude > 0.001f) {
			// if we need to turn
			q = Quaternion.LookRotation(speedV,nv);
		}

		// The center lies r = speed / rotationSpeedPerSec along q's up axis from start; speed 5
		// with 0.1 rad/s gives r = 50, so start sits at local (0,-r,0) from the center.
		Vector3 c		= q * new Vector3(0,r,0);			// center
		Vector3 rc 		= start + c;						// center real
		this.q			= q;
		this.center		= rc;
		this.rotationSpeedPerSec = rotationSpeedPerSec;
		requiredRadius = 0;
		circleRadius		= r;
		totalRotationAngleApprox        = theta;
		Vector3 rcDest 	= dest - rc;
		// check if vector destDir is in turning circle, now it is easy
		float rd 		= rcDest.magnitude;
		// A destination closer to the center than r can't be reached along a tangent, so the route
		// ends on the circle after sweeping theta, and -1 reports it.
		if (rd < r) {
			if (this.careDestDir) {
				theta = totalRotationAngleApprox = Vector3.Angle(speedV,destDir);
			}
			requiredRadius = rd;

			flag = RouteTurnDataMessage.RTDMRadiusTooShort;
			exitPointFinalDesDistance = 0;

			float cs 		= Mathf.Cos(theta*Mathf.Deg2Rad);
			float sn 		= Mathf.Sin(theta*Mathf.Deg2Rad);

			// e is the point theta degrees along the circle from start in q's frame: theta 0 gives
			// (0,-r,0), start itself, and theta 90 gives (0,0,r), a quarter turn ahead.
			Vector3 e 		= new Vector3(0,-r*cs,r*sn);
			finalDest = exitPoint = rc + q * e;
			finalDir = Vector3.Cross (exitPoint - rc, q * Vector3.right);
			this.rotationSpeedPerSec 	= rotationSpeedPerSec;
			// theta is in degrees and rotationSpeedPerSec in radians, so the clamp converts to
			// degrees per frame and the assigned value back to radians per second.
			if (theta < rotationSpeedPerSec * Mathf.Rad2Deg * Time.deltaTime) {
				this.rotationSpeedPerSec = theta / Time.deltaTime * Mathf.Deg2Rad;
			}
			if (this.careDestDir) {
				// requiredRadius becomes d·√(2(1−cos θ)), the chord spanning θ on a circle of
				// radius d; θ = 90 gives about 1.414·d and θ = 60 gives d.
				requiredRadius = d * 1.4142135f * Mathf.Sqrt(1 - cs);
			}
			return -1;
		}
		flag			= RouteTurnDataMessage.RTDMOk;
		// s is the tangent length from dest to the circle; rd = 130 and r = 50 give 120.
		float s 		= Mathf.Sqrt(rd * rd - r * r); // secant
		// f is the exit point's distance from the center-to-dest line, s·r/rd, about 46.15 in that
		// example.
		float f 		= s * r / rd;					// out point is between dest and din point
		exitPointFinalDesDistance = s;

		// q2 looks from the center toward dest with its up axis toward v, so (0,f,-ql) is measured
		// back from dest along that line and sideways across it.
		Quaternion q2 	= Quaternion.LookRotation(rcDest,v);
		// the distance between dest and center is r + ql
		float ql 		= rd - Mathf.Sqrt(r * r - f * f);		// distance between center of the circle and the exit point
		float c_e_sc	= Vector3.Dot(speedV, nv);
		// ql works out to s²/rd, the tangent's projection on that line (110.77 for the example);
		// when the heading is within 90 degrees of dest, f is negated to take the other tangent
		// point.
		if (c_e_sc > 0) {
			f = -f;
		}
		Vector3 p4		= dest + q2 * new Vector3(0,f,-ql);		// exit point
		exitPoint = p4;
		finalDir = dest - p4;
		Vector3 a4 		= p4 - center;
		theta 			= Vector3.Angle(-c,a4);			// finally calculate an angle
		// Angle stops at 180, so an exit radius pointing against the starting heading means the
		// sweep is 360 minus it; 120 becomes 240.
		if (Vector3.Dot (a4,dir) < 0) {
			theta = 360 - theta;
		}

		totalRotationAngleApprox = theta;
		if (theta < rotationSpeedPerSec * Mathf.Rad2Deg * Time.deltaTime) {
			// This clamp converts back to radians per second, as the one on the too-short branch
			// does.
			this.rotationSpeedPerSec 			= theta/Time.deltaTime * Mathf.Deg2Rad;
		}
		return 1;
	}

	/// <summary>
	/// Recomputes the same request into r with the speed changed, which changes the radius and exit
	/// point; with no data here, r is marked as having none too.
	/// </summary>
	public int calculateRouteForSpeedInc(RouteTurnData r, float speedInc) {
		if (flag == RouteTurnDataMessage.RTDNoData) {
			r.flag = RouteTurnDataMessage.RTDNoData;
			return 0;
		}
		return r.routeToPoint_rotationAtTheStart (startPoint, startDir, startDest, startDestDir, initialRotationSpeedPerSec, speed + speedInc, careDestDir);
	}

	public float calculateDistanceForRouteTurnData() {
		// assume that we have a succesful turn date
		if (flag == RouteTurnDataMessage.RTDNoData) {
			return 0;
		}
		// Arc length is the angle in radians times the radius, plus the straight leg; 90 degrees
		// at r = 50 with s = 120 gives about 78.5 + 120 = 198.5.
		float dist = totalRotationAngleApprox*Mathf.Deg2Rad*circleRadius + exitPointFinalDesDistance;
		return dist;
	}
	public float calculateTimeForRouteTurnData() {
		// assume that we have a succesful turn date
		if (flag == RouteTurnDataMessage.RTDNoData) {
			return 0;
		}

		// Degrees over degrees per second gives the turn time, plus leg over speed; 90 degrees at
		// 0.1 rad/s (about 5.73°/s) takes about 15.7 s.
		float time = totalRotationAngleApprox / (rotationSpeedPerSec * Mathf.Rad2Deg) + exitPointFinalDesDistance/speed;
		return time;
	}

	public void calculatePreCurvePoint (Vector3 startPoint, 
	Vector3 destPoint, Vector3 destDir, float speedRotation, float speed) {
		// Plans backward from destPoint against destDir toward startPoint, so the stored circle is
		// the one that approaches the destination in reverse.
		routeToPoint_rotationAtTheStart(destPoint, -destDir, startPoint, Vector3.zero, speedRotation, speed, false);
	}

	public Vector3[] returnPointsForCurveTrajectory(out float distanceBetweenPoints, int nControlPoints, float increasRadius, Vector3[] controlPoints, int start) {
		// The sweep is split into nControlPoints equal steps; Circles.cs and sn are indexed by the
		// truncated angle in degrees, with the radius widened by increasRadius around the same
		// center.
		float theta = totalRotationAngleApprox / nControlPoints;
		Vector3 p;
		float r = circleRadius + increasRadius;

		if (!Circles.initComp) {
			Circles.init();		
		}

		float angl 	= 0;
		distanceBetweenPoints = theta * r * Mathf.Deg2Rad;
		// Points start at angle 0 and stop one step short of the full sweep: 90 degrees with 20
		// points steps 4.5 and reads indices 0, 4, 9, 13, up to 85.
		for (int i = 0 ; i < nControlPoints ; i++) {
			p = center + q * new Vector3(0,-r*Circles.cs[(int)angl],r*Circles.sn[(int)angl]);
			controlPoints[start+i] = p;
			angl += theta;
		}
		return controlPoints;
	}

	public void getNextPosition(out Vector3 newPosition, float deltaTime) {
		float r = circleRadius;
		
		// Reads fixed table entry 26 on the current circle.
		Vector3 p = q * new Vector3(0,-r*Circles.cs[26],r*Circles.sn[26]);
		newPosition = center + p;
	}


	public void getNextPositionMinRadius(out Vector3 newPosition, float deltaTime, float minRadius) {
		float r = Mathf.Max(circleRadius,minRadius);
		
		Vector3 p = q * new Vector3(0,-r*Circles.cs[26],r*Circles.sn[26]);
		newPosition = center + p;
	}

	public Vector3[] returnPointsForCurveTrajectoryReverse(int nControlPoints, float increasRadius, Vector3[] controlPoints, int start) {
		float theta = totalRotationAngleApprox / nControlPoints;
		Vector3 p;

		float r = circleRadius + increasRadius;
		
		if (!Circles.initComp) {
			Circles.init();		
		}
		
		// Starts one step in and fills from the end, so slot start holds the full-sweep point and
		// the last slot holds the first step.
		float angl 	= theta;
		for (int i = 0 ; i < nControlPoints ; i++) {
			p = center + q * new Vector3(0,-r*Circles.cs[(int)angl],r*Circles.sn[(int)angl]);
			controlPoints[start+nControlPoints-1-i] = p;
			angl += theta;
		}
		return controlPoints;
	}

	public bool returnLastPointInsideBound(out Vector3 point, Vector3[] controlPoints, Bounds b, bool toDebug) {
		int i = 0;
		
		i = 1;
		bool pointOutside;
		for ( ; i < controlPoints.Length ; i++) {
			bool contains = b.Contains(controlPoints[i]);
			if (contains) {
				continue;
			}
			
			// an outside point
			Vector3 dir = controlPoints[i] - controlPoints[i-1];
			// The first arc point after point 0 that lies outside b is intersected with b along
			// the segment from its predecessor.
			BoundUtils.nearestPointOnBound(out point, out pointOutside, controlPoints[i-1], dir, b);
			return true;
		}
		// If no arc point leaves b, the straight leg crosses b exactly when one of its ends is
		// inside.
		if (b.Contains(exitPoint) ^ b.Contains (finalDest)) {
			BoundUtils.nearestPointOnBound(out point, out pointOutside, exitPoint, finalDir, b);
			return true;
		}
		point = Vector3.zero;
		return false;
	}

	public void returnLastPointInsideBound(out Vector3 outPoint, out bool crossPointInsideBound, Vector3[] controlPoints, Bounds b, Bounds exitBound, bool toDebug) {
		if (toDebug) {
			Utils.drawBound (b, Color.green);
		}

		// A straight leg crossing b is resolved against exitBound first, without sampling the arc.
		bool pointInsidePerim = b.Contains (exitPoint) ^ b.Contains (finalDest);
		if (pointInsidePerim) {
			BoundUtils.nearestPointOn2DBound(out outPoint, out crossPointInsideBound, exitPoint, finalDir, exitBound);
			if (toDebug) {
				Debug.Log (crossPointInsideBound + " " + exitPoint + " " + finalDir + " " + exitBound);
			}
			return;
		}

		float distanceBetweenPoints; 
		// The caller's array is overwritten with arc points, its length setting how many are
		// sampled.
		returnPointsForCurveTrajectory (out distanceBetweenPoints, controlPoints.Length, 0, controlPoints, 0);
		
		int idx = 0;
		int n = controlPoints.Length;
		Vector3 point;
		
		bool rb = b.Contains (controlPoints [0]); 

		if (!rb) {
			for (; idx < n; idx++) {
				if (b.Contains (controlPoints [idx])) {
					break;		// found first contains
				}
			}
		}
		
		if (idx == n) {
			// always outside
			if (toDebug) {
				Debug.Log("always out");
			}
			// With no arc point inside b, the answer falls back to exitBound's closest point to
			// the midpoint of start and finalDest.
			outPoint = BoundUtils.closestPointOnBound(exitBound, (finalDest + startPoint) *0.5f);
			crossPointInsideBound = false;
			return;
		}
		
		// find the first
		for (; idx < n ; idx++) {
			if (!b.Contains (controlPoints [idx])) {
				break;
			}
		}
		if (idx == n) {
			// find a crossing inside
			point = controlPoints [n-1];
			BoundUtils.nearestPointOn2DBound (out outPoint, out crossPointInsideBound, point, exitPoint - point, exitBound);
			if (toDebug) {
				Debug.Log (crossPointInsideBound);
			}
			
		} else if (idx == 0) {
			point = controlPoints [idx];
			outPoint = BoundUtils.closestPointOnBound(exitBound, point);
			Vector3 dd = point - outPoint;
			if (-0.1f < dd.x && dd.x < 0.1f && -0.1f < dd.y && dd.y < 0.1f && -0.1f < dd.z && dd.z < 0.1f) {
				crossPointInsideBound = true;
			} else {
				crossPointInsideBound = false;
			}
			crossPointInsideBound = true;

			if (toDebug) {
				Debug.Log(crossPointInsideBound);
			}
		} else {
			// Intersect from the first point leaving b back toward the last inside one.
			point = controlPoints [idx];
			BoundUtils.nearestPointOn2DBound (out outPoint, out crossPointInsideBound, point, controlPoints [idx - 1] - point, exitBound);
			if (toDebug) {
				Debug.Log ("idx point outside " + idx + " " + crossPointInsideBound);
				Debug.Log (point + " " + controlPoints[idx-1]);
				Debug.Log (outPoint);
				Utils.drawCross(point, 2f, Color.black);
				Utils.drawCross(controlPoints[idx-1], 2f, Color.white);
				Utils.drawCross(outPoint, 2f, Color.blue);
				Debug.Log(exitBound.min + " " + exitBound.max);
			}
		}
		
		if (!BoundUtils.containsTollerance (b, outPoint)) {
		}
	}

	public void printCreationData() {
		Debug.Log ("startPoint " + startPoint + " startDir " + startDir);
		Debug.Log ("finalDest " + finalDest + " destDir " + startDestDir);
		Debug.Log ("initialRotationSpeedPerSec " + initialRotationSpeedPerSec + " speed " + speed);
		Debug.Log ("careDestDir=" + careDestDir);
	}

	public void printData() {
		printCreationData();
		Debug.Log ("center " + center + " circleRadius " + circleRadius);
		Debug.Log ("exit point " + exitPoint + " finalDir " + finalDir);
	}

	public float calculateRequiredSpaceForVelocityChange(float vInitial, float vFinal, float acceleration) {
		// Both values are times, v/a, so r = ½a(tf² − ti²) = (vf² − vi²)/(2a), taken as absolute;
		// going from 5 to 3 at a = 2 gives 4.
		float velocityInitialActual = vInitial/acceleration,
		velocityNextActual = vFinal/acceleration;
		float r = 0.5f * acceleration * (velocityNextActual * velocityNextActual - velocityInitialActual * velocityInitialActual);
		if (r < 0) {
			r = -r;
		}
		return r;

	}


	public float getReuiredSpaceForTurn(float cartAcceleration) {
		// calculate what is the required space for turn
		float ac = requiredRadius * rotationSpeedPerSec;
		// ac is the linear speed allowed on requiredRadius at the current angular speed;
		// cartAcceleration is divided by Time.deltaTime before it serves as the acceleration.
		float requiredDistanceForVelocity = calculateRequiredSpaceForVelocityChange (speed, ac, cartAcceleration/Time.deltaTime);
		return requiredDistanceForVelocity;
	}

	public float getReuiredSpaceForTurn(float extRequiredRadius, float cartAcceleration) {
		// calculate what is the required space for turn
		float ac = extRequiredRadius * rotationSpeedPerSec;
		float requiredDistanceForVelocity = calculateRequiredSpaceForVelocityChange (speed, ac, cartAcceleration/Time.deltaTime);
		if (Utils.toDebug) {
			Debug.Log (ac + " " + extRequiredRadius + " " + rotationSpeedPerSec);
			Debug.Log (Time.time + " " + Time.deltaTime);
		}

		return requiredDistanceForVelocity;
	}

	public static void swap(ref RouteTurnData a, ref RouteTurnData b) {
		RouteTurnData c = a;
		a = b;
		b = c;
	}

}

public class RouteTurnDataControlPoints {
	public float distanceBetweenPoints;
	public Vector3[] controlPoints = new Vector3[20];
	public RouteTurnDataControlPoints () {}
	public RouteTurnDataControlPoints(int n){
		controlPoints = new Vector3[n];
	}
}
