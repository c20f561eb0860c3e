/*
 * Routes movement around registered obstacle boxes. Each obstacle carries a local bound b, and a
 * static dictionary maps its collider to this component. calculateDirectionAroundBox raycasts from
 * a position toward a target. When the first hit is a registered obstacle nearer than the target,
 * it replaces the target with a waypoint just outside one corner of the box and returns true.
 */
using UnityEngine;

using System.Collections.Generic;

public class ObstacleContourDirections : MonoBehaviour {

	public int[] directions=new int[8];
	//matches the Dir as index in rotation
	public Vector3[] exits;
	
	//for collision detection 
	public static Dictionary<Collider, ObstacleContourDirections> cacheColliderObsContDir=new Dictionary<Collider, ObstacleContourDirections>();
	
	public Bounds b=BoundUtils.unitaryBound;
	
	public Vector3 min;
	public Vector3 max;
	
	 public static Vector3[] positionsForChecks = new Vector3[] {
		new Vector3(     -1,   0,    1	),
		new Vector3(	  0,   0,	1	),
		new Vector3(	  1,   0,	1	),
		
		new Vector3(	  0,   0,	1	),
		new Vector3(	  1,   0,	1	),			
		new Vector3(	  1,   0,	0	),
		
		new Vector3(	  1,   0,   -1	),
		new Vector3(	  1,   0,	0	),
		
		new Vector3(	  1,   0,   -1	),
		new Vector3(	  0,   0,   -1	),
		new Vector3(	 -1,   0,   -1	),
		new Vector3(	  0,   0,   -1	),
		new Vector3(	 -1,   0,   -1	),
		new Vector3(      -1,   0,    0	),
		new Vector3(      -1,   0,    1	),
		new Vector3(	 -1,   0,	0	)
	};
	
	// Update is called once per frame
	void Update () {
		
		// Copies b's corners into min and max every frame.
		this.min=this.b.min;
		this.max=this.b.max;
	}
	//it picks the contact point of the obstacle were the target position lies
	//elaborates a direction around that and returns that in targetPosition
	public static bool calculateDirectionAroundBox(Vector3 position, ref Vector3 targetPosition, out Transform hitTransform, out Rigidbody  hitRigidBody, Bounds bound, int obstaclesLayer) {
		
		// The out values stay null whenever false is returned.
		hitTransform=null;
		hitRigidBody=null;
		
		
		//cast a line from position towards the target
		RaycastHit r;
		r=new RaycastHit();
		

		Vector3 dir=targetPosition- position;
				
		Ray  ray=new Ray(position, dir);
		
		// obstaclesLayer is a layer number, shifted into a mask here.
		bool isHit=LineUtils.findMinLinearContactGlobalGlobal(ref r, ray, 1 << (obstaclesLayer));
	
		
		if (!isHit) return false;
		
		
		float magn=r.distance;
		
		// An obstacle beyond the target is not in the way.
		if (magn > dir.magnitude)  return false;
		
		
		ObstacleContourDirections g;
		if (!ObstacleContourDirections.cacheColliderObsContDir.TryGetValue(r.collider, out g)) return false; //not an obstacle
		
		float bx=g.b.size.x;
		float bz=g.b.size.z;
		Vector3 o=g.b.center;
		
		Transform h=r.collider.transform;
		
		hitTransform=h;
		hitRigidBody=r.rigidbody;
		
		
		
		
		//passing to local calculation
		Vector3 hitInLocal=h.InverseTransformPoint(r.point) -o;
		Vector3 targetInLocal=h.InverseTransformPoint(targetPosition) -o;

				//cast a line towards target
		Ray newray=new Ray(targetInLocal, hitInLocal-targetInLocal);
		// Casting from the target back through the hit point finds where the target's line meets
		// the box. That point decides which end of the hit face to go round.
		g.b.IntersectRay(newray, out magn);
		Vector3 hitTarget=newray.GetPoint(magn);
		
		// These factors apply to b's full size: 0.6 puts the waypoint 0.1 of a size beyond the
		// face, and 0.8 puts it 0.3 beyond the corner. With bx 4 and bz 2, a left-face waypoint is
		// (-2.4, 0, ±1.6).
		float alongFace=0.8f;
		float outFromFace=0.6f;
		
		// The signs of x and z, and which has the larger magnitude, select the face that was hit.
		// For example, hit (-2, 0, -0.5) has x < z, so it is the -x face, and hitTarget.z > 0.5
		// sends the waypoint to the +z end. Local y is 0, so the waypoint is at the box centre's
		// height.
		if (hitInLocal.z <= 0) {
			if (hitInLocal.x <= 0) {
				if (hitInLocal.x < hitInLocal.z) {
					if (hitTarget.z > -hitInLocal.z) {
						targetPosition=h.TransformPoint(new Vector3(-outFromFace*bx , 0, alongFace * bz)+o);
					} else {
						targetPosition=h.TransformPoint(new Vector3(-outFromFace*bx , 0, -alongFace*bz)+o);
					}
				} else {
					if (hitTarget.x < -hitInLocal.x) {
						targetPosition=h.TransformPoint(new Vector3(-alongFace*bx , 0, -outFromFace*bz)+o);
					} else {
						targetPosition=h.TransformPoint(new Vector3(alongFace*bx , 0, -outFromFace*bz)+o);
					}
				}
			} else {
				if (hitInLocal.x > -hitInLocal.z) {
					if (hitTarget.z < -hitInLocal.z) {
						targetPosition=h.TransformPoint(new Vector3(outFromFace*bx , 0, -alongFace*bz)+o);
					} else {
						targetPosition=h.TransformPoint(new Vector3(outFromFace*bx , 0, alongFace*bz)+o);
					}
				} else {
					if (hitTarget.x < -hitInLocal.x) {
						targetPosition=h.TransformPoint(new Vector3(-alongFace*bx , 0, -outFromFace*bz)+o);
					} else {
						targetPosition=h.TransformPoint(new Vector3(alongFace*bx , 0, -outFromFace*bz)+o);
					}
				}
			}
		} else {
			if (hitInLocal.x <= 0) {
				if (-hitInLocal.x > hitInLocal.z) {
					if (hitTarget.z > -hitInLocal.z) {
						targetPosition=h.TransformPoint(new Vector3(-outFromFace*bx , 0, alongFace*bz)+o);
					} else {
						targetPosition=h.TransformPoint(new Vector3(-outFromFace*bx , 0, -alongFace*bz)+o);
					}
				} else {
					if (-hitTarget.x > hitInLocal.x) {
						targetPosition=h.TransformPoint(new Vector3(-alongFace*bx , 0, outFromFace*bz)+o);
						
					} else {
						targetPosition=h.TransformPoint(new Vector3(alongFace*bx , 0, outFromFace*bz)+o);
					}
				}
			} else {
				if (hitInLocal.x > hitInLocal.z) {
					if (-hitTarget.z > hitInLocal.z) {
						targetPosition=h.TransformPoint(new Vector3(outFromFace*bx , 0, -alongFace*bz)+o);
					} else {
						targetPosition=h.TransformPoint(new Vector3(outFromFace*bx , 0, alongFace*bz)+o);
					}
				} else {
					if (-hitTarget.x > hitInLocal.x) {
						targetPosition=h.TransformPoint(new Vector3(-alongFace*bx , 0, outFromFace*bz)+o);
					} else {
						targetPosition=h.TransformPoint(new Vector3(alongFace*bx , 0, outFromFace*bz)+o);
					}
				}
			}
		}
		
		
		return true;
		
		
		
	}
	
		

}
