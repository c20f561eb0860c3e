/*
 * Geometry and physics-query helpers: segment intersection and point-in-polygon tests on the XZ
 * plane, chained nearest-hit raycasts, and a ray test against a large flat box. The raycast
 * helpers build on one another down to the overload taking a start point and direction vector,
 * which calls Physics.RaycastAll; every nearest-hit search first sets the ref hit's distance to
 * -10, so a miss leaves that marker for the caller.
 */
using UnityEngine;

public class LineUtils{
	
	/// <summary>
	/// Works on X and Z only, solving for k2, the fraction along segment 2 where it meets the line
	/// through segment 1, then checks that point against segment 1's X and Z range; the result
	/// takes its Y from segment 2, and onBorder marks only k2 of exactly 0 or 1, an endpoint of
	/// segment 2.
	/// </summary>
	public static bool pointsIntersectXZ(Vector3 s1Start, Vector3 s1End, Vector3 s2Start, Vector3 s2End, out Vector3 intersection, out bool onBorder, bool toDebug){
		onBorder = false;
		intersection = Vector3.zero;
		
		Vector3 v1 = s1End-s1Start;
		Vector3 v2 = s2End-s2Start;
		float k2;
		
		if(v1.z != 0f){
			float a = v1.x/v1.z;
			float denom = v2.z*a - v2.x;
			if(denom == 0) return false;
			k2 = (s2Start.x- s1Start.x - (s2Start.z - s1Start.z)*a)/denom;
		}
		else{
			// Segment 1 has constant z here, so k2 is where segment 2 reaches that z; if neither
			// segment has Z extent, no intersection is reported.
			if(v2.z != 0f){
				k2 = (s1Start.z-s2Start.z)/v2.z;
			}
			else{
				return false;
			}
		}
		
		if(k2 < 0 ||  k2 > 1) return false;
		
		intersection = s2Start + v2 * k2;
		
		
		// This inclusive range check stands in for bounding the parameter along segment 1; the
		// branches handle either endpoint order.
		if(s1Start.x < s1End.x){
			if(intersection.x < s1Start.x || s1End.x < intersection.x){
				if(toDebug)Debug.Log(1);
				return false;
			}
		}else{
			if(intersection.x < s1End.x|| s1Start.x < intersection.x){
				if(toDebug)Debug.Log(2);
				return false;
			}
		}
		
		if(s1Start.z < s1End.z){
			if(intersection.z < s1Start.z || s1End.z < intersection.z){
				if(toDebug)Debug.Log(3);
				return false;
			}
		}else{
			if(intersection.z < s1End.z|| s1Start.z < intersection.z){
				if(toDebug)Debug.Log(s1Start.z +" "+ s1End.z);
				return false;
			}
		}
		
		if(toDebug){
			Debug.DrawLine(s1Start, s1Start+v1, Color.blue);
			Debug.DrawLine(s2Start, s2Start+v2, Color.blue);
			
			Debug.Log(intersection);
			Debug.Log(k2);
			Debug.Log("a1 = newVector3"+s1Start+", a2 = newVector3"+s1End+", b1 = newVector3"+s2Start+",b2 = newVector3 "+s2End+",");
			
		}
		
		if(k2 == 0 || k2 == 1f){
			onBorder = true;
		}
		
		return true;
	}
	
	// проверяет, находится ли точка el внутри объекта с вершинами vertices
	public static bool isPointInsideVerticesXZ(Vector3 el, Vector3[] vertices, bool toDebug){
		// Counts crossings of a 100-unit probe from el toward +X with each edge
		// vertices[i]→vertices[i+1]; an odd count means inside. Edges do not wrap, so the outline
		// closes only if the last vertex repeats the first, and with fewer than two vertices the
		// count is 0.
		int length = vertices.Length-1;
		
		Vector3 el2 = el + new Vector3(100, 0, 0);
		
		if(toDebug)Debug.DrawLine(el, el2, Color.red);
		
		int cnt = 0;
		for(int i = 0 ; i < length ; i++){
			Vector3 intersection;
			bool onBorder;
			
			
			// onBorder is ignored, so a probe through a shared vertex is counted once for each
			// edge meeting there.
			bool isIntersection = pointsIntersectXZ(el, el2, vertices[i], vertices[i+1], out intersection, out onBorder, false);
			
			if(!isIntersection){
				continue;
			}
			cnt++;
		}
		
		if(toDebug){
			Debug.Log(cnt);
		}
		
		if(cnt%2 == 0){
			return false;
		}else{
			if(toDebug)Debug.Log("Intersect");
			return true;
		}
	}
	
	// находит минимальное столкновение луча и объектов с заданным маской
	public static bool findMinLinearContactGlobalGlobalExcept(ref RaycastHit hit, Ray ray, float maxDistance, int layerMask, Transform except1 = null, Transform except2 = null){
		hit.distance = -10;
		
		// The cast length is fixed at 1000; maxDistance only filters the hits afterwards.
		RaycastHit[] hits =  Physics.RaycastAll(ray, 1000f, layerMask);
		
		
		int i;
		
		int minI = -1;
		float d = maxDistance;
		
		for(i = 0 ; i < hits.Length ; i++){
			if(hits[i].transform == except1) continue;
			if(hits[i].transform == except2) continue;
			// Only strictly farther hits are skipped, so among equal distances the later array
			// entry wins.
			if(hits[i].distance > d) continue;
			d = hits[i].distance;
			minI = i;
		}
		
		if(minI != -1){
			hit = hits[minI];
			
			return true;
		}
		
		return false;
	}
	
	public static bool findMinLinearContactGlobalGlobal(ref RaycastHit hit, Ray ray, int layerMask){
		hit.distance = -10;
		
		RaycastHit[] hits =  Physics.RaycastAll(ray, 1000f, layerMask);
		
		
		int i;
		
		int minI = -1;
		// 10000 exceeds the 1000-unit cast, so every hit is a candidate and the nearest is kept.
		float d = 10000;
		
		for(i = 0 ; i < hits.Length ; i++){
			if(hits[i].distance > d){
				continue;
			}
			d = hits[i].distance;
			minI = i;
		}
		
		if(minI != -1){
			hit = hits[minI];
			
			return true;
		}
		
		return false;
	}
	
	public static bool findMinLinearContactGlobalGlobal (ref RaycastHit hit, Vector3 p1, Vector3 dir, int layerMask){
		hit.distance = -10;
		
		// dir sets both direction and cast length: dir = (0,0,5) searches 5 units forward.
		RaycastHit[] hits =  Physics.RaycastAll(p1, dir, dir.magnitude, layerMask);
		
		int i;
		int minI = -1;
		
		float d = 10000;
		for(i = 0 ; i < hits.Length ; i++){
			if(hits[i].distance > d){
				continue;
			}
			d = hits[i].distance;
			minI = i;
		}
		
		if(minI != -1){
			hit = hits[minI];
			return true;
		}
		
		return false;
	}
	
	
	// то же но преобразованы координаты из глобальной в локальную как transform t
	public static bool findMinLinearContactGlobalLocal(ref RaycastHit hit, Transform t, Vector3 p1, Vector3 dir, int layerMask){
		if(findMinLinearContactGlobalGlobal(ref hit, p1, dir, layerMask)){
			// Only point and normal move into t's local space; the other hit fields stay in world
			// terms.
			hit.point = t.InverseTransformPoint(hit.point);
			hit.normal = t.InverseTransformDirection(hit.normal);
			return true;
		}
		
		return false;
	}
	
	// локальные координаты уже 
	public static bool findMinLinearContactLocalLocal(ref RaycastHit hit, Transform t, Vector3 p1, Vector3 dir, int layerMask){
		// TransformDirection rotates without scaling, so the cast length equals the local dir's
		// length.
		p1 = t.TransformPoint(p1);
		dir = t.TransformDirection(dir);
		
		return findMinLinearContactGlobalLocal(ref hit, t, p1, dir, layerMask);
	}
	
	// sideCollisionMin - относительное смещение линии, которая проверяется на контакт с окружающим
	public static void findSideContacts(Transform ctransform, Vector3 sideCollisionMin, Vector3 sideCollisionMax, ref RaycastHit minHit, ref RaycastHit maxHit, int layer){
		Vector3 ownerP = ctransform.position;
		// Offsets are rotated into world space and cast from the transform's position; results
		// come back local, and misses leave distance at -10.
		Vector3 p1 = ctransform.TransformDirection(sideCollisionMin);
		Vector3 p2 = ctransform.TransformDirection(sideCollisionMax);
		
		Debug.DrawLine(ownerP, ownerP+p1, Color.red);
		Debug.DrawLine(ownerP, ownerP+p2);
		
		findMinLinearContactGlobalLocal(ref minHit, ctransform, ownerP, p1, layer);
		findMinLinearContactGlobalLocal(ref maxHit, ctransform, ownerP, p2, layer);
	}
	
	/// <summary>
	/// Tests the segment rayStart→rayStart+rayDir against a 1000×1000 zero-thickness square
	/// centered at center, facing X for 0, Y for 1, Z otherwise.
	/// </summary>
	public static bool simplePlaneIntersection(out Vector3 intersection, out float distance, Vector3 rayStart, Vector3 rayDir, Vector3 center, int mainDirection) {
		
		intersection = new Vector3(0, 0, 0);
		Ray ray = new Ray(rayStart, rayDir);
		
		
		Bounds bounds;
		
		if(mainDirection == 0) {
			bounds = new Bounds(center, new Vector3(0f, 1000, 1000));
		}else if(mainDirection == 1){
			bounds = new Bounds(center, new Vector3(1000, 0, 1000));
		}else{
			bounds = new Bounds(center, new Vector3(1000, 1000, 0));
		}
		
		if(Utils.toDebug){
			Utils.drawBound(bounds, Color.white);
			Debug.DrawRay(ray.origin, ray.direction, Color.red);
		}
		
		// Ray normalizes its direction, so distance is in world units and is compared with
		// rayDir.magnitude to stay within the segment. Example: center (0,5,0), mainDirection 1,
		// start (0,10,0), dir (0,-8,0): distance 5 ≤ 8 gives (0,5,0); dir (0,-3,0) gives 5 > 3,
		// false.
		bool match = bounds.IntersectRay(ray, out distance);
		
		if(!match){
			return false;
		}
		
		if(distance < 0){
			return false;
		}
		
		float f = rayDir.magnitude;
		
		if(distance > f){
			return false;
		}
		
		intersection = ray.GetPoint(distance);
		
		if(Utils.toDebug){
			BoundUtils.printMM(bounds);
			
			Debug.Log(intersection);
			Debug.Log(distance);
			
			Utils.drawCross(intersection, 4, Color.black);
		}
		
		
		
		return true;
		
	}
}
