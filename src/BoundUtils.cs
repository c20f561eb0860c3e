using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

#if UNITY_EDITOR
using UnityEditor;
#endif


public partial class BoundUtils  {

    public const float tollerance = 0.01f ;
	public static Vector3[] expandDirections = {new Vector3(1, 0, 0), 
        new Vector3(-1, 0, 0),new Vector3(0, 0, 1),new Vector3(0, 0, -1),
        new Vector3(0, 1, 0),new Vector3(0, -1,0)
	};

	public static Vector3 constMaxSize = new Vector3(10000000000,10000000000,10000000000);
	public static Bounds constMaxEnv = MM(-constMaxSize , constMaxSize);  
	public static Bounds unitaryBound = new Bounds(Vector3.zero,  Vector3.one);
	public static Bounds MM (Vector3 a, Vector3 b) {
		Vector3 size = b - a;
		if (size.x < 0)
			size.x = -size.x;
		if (size.y < 0)
			size.y = -size.y;
		if (size.z < 0)
			size.z = -size.z;
		Bounds res = new Bounds ((a + b) * 0.5f, size);
		 
		return res;
	}      
	public static Bounds PE (Vector3 a, Vector3 e) {
		return MM (a, a + e);
	}

    public static int returnNumberOfDimesion (Bounds b) {
		int num = 0;
		Vector3 d = b.extents;
		if (d.x >0) {
			num++;
		}
		if (d.y > 0) {
			num++;
		}
		if (d.z > 0) {
			num++;
		}
		return num;
	}
	
		
	public static Bounds boundFromVectors (System.Collections.Generic.IEnumerable<Vector3> vs) {
        System.Collections.Generic.IEnumerator<Vector3> vsEnum = vs.GetEnumerator ();
        vsEnum.MoveNext();
        Bounds b = new Bounds (vsEnum.Current,Vector3.zero);
        while (vsEnum.MoveNext ()) {
            b.Encapsulate(vsEnum.Current);
        }
		return b;
	}

	public static Bounds boundFromBounds (System.Collections.Generic.IEnumerable<Bounds> bs) {
		 System.Collections.Generic.IEnumerator<Bounds> bsEnum = bs.GetEnumerator (); 
		bsEnum.MoveNext();
		Bounds b = bsEnum.Current;
		while (bsEnum.MoveNext ()) {
			b.Encapsulate(bsEnum.Current);       
		}
		bsEnum.Dispose ();
		return b;
	}
		 
	public static void  minMaxFromnVectors (out Vector3 minp,out Vector3 maxp, Vector3[] v) {
		Bounds b = boundFromVectors (v);
		minp = b.min;
		maxp = b.max;
	}

	 
		  
	public static Bounds expandAlongVector (Bounds b, Vector3 d) {
		Bounds n = b;
        Vector3 op1 = Vector3.zero;
        Vector3 op2 = Vector3.zero;

        if (d.x > 0)
			op1.x = d.x;
		else
			op2.x = d.x;
		if (d.y > 0)
			op1.y = d.y;
		else
			op2.y = d.y;
		if (d.z > 0)
			op1.z = d.z;
		else
			op2.z = d.z;
		n.SetMinMax (n.min + op2, n.max + op1);
		return n;
	 
	}
	public static bool intersectWithTollerance (Bounds a, Bounds b, float tollerance) {
		Vector3 center1 = a.center;
		Vector3 center2 = b.center;
		Vector3 diff = (center1 - center2);
		Vector3 extS  = a.extents + b.extents + new Vector3 (tollerance,tollerance,tollerance);
		diff.x = Mathf.Abs (diff.x);
		diff.y = Mathf.Abs (diff.y);
		diff.z = Mathf.Abs (diff.z);
		if (diff.x > extS.x || diff.y > extS.y || diff.z > extS.z)
			return false;
		return true;
	}
	public static bool isOnBoundTollerance (Bounds main, Bounds toCheck, out int indexCoord, out int direction) {
        //used to find if other is attached to main
        float tollerance  = BoundUtils.tollerance;
		Vector3 cExt = main.extents + toCheck.extents;
		Vector3 cIntExt = main.extents - toCheck.extents;
		Vector3 c1 =  main.center - toCheck.center;
		Vector3 c = Utils.Abs (c1);
		indexCoord = 0;
		direction = 0;
		if (!intersectWithTollerance (main, toCheck, tollerance))
			return false;
		for (int i = 0;i < 3; i++) {
			if (Mathf.Abs (c [i] - cExt [i]) < tollerance ) {
				indexCoord = i;
				if (c1 [i] < 0)
					direction = 1;
				else
					direction = -1;
				return true;
			} else if ( Mathf.Abs (c[i] - cIntExt[i]) < tollerance) {     
				indexCoord = i;
				if (c1 [i] < 0)
					direction = 1;
				else
					direction = -1;
				return true;	
			}
		}
		return false;
	}

	
	public static bool intersect (Bounds a, Bounds b) {
		if (a.max.x < b.min.x || b.max.x < a.min.x 
			|| a.max.y < b.min.y || b.max.y < a.min.y 
				|| a.max.z < b.min.z || b.max.z < a.min.z)
			return false;
		return true;
	}
	
	public static bool containsTollerance(Bounds a, Vector3 b) {
		return containsTollerance(a, b, BoundUtils.tollerance);
	}
	
	public static bool containsTollerance(Bounds a, Vector3 b, float toll) {
		if (-toll  + a.min.x <= b.x & b.x <= a.max.x + toll 
			& -toll  + a.min.y <= b.y & b.y <= a.max.y + toll 
				& -toll  + a.min.z <= b.z & b.z <= a.max.z + toll){
			return true;
		}
		return false;
	}
		
	public static bool intersectStrict (Bounds a, Bounds b) {
		if (a.max.x <= b.min.x || b.max.x <= a.min.x 
			|| a.max.y <= b.min.y || b.max.y <= a.min.y 
				|| a.max.z <= b.min.z || b.max.z <= a.min.z)
			return false;
		return true;
	}
	
	public static bool intersect (Bounds b, IEnumerable<Bounds> busyBounds ) {
		foreach (var ubounds in busyBounds) {
			if (!intersect( b, ubounds))
				continue;
			return true;
		}
		
		return false;
	}
	
	public static bool intersectStrict (Bounds b, IEnumerable<Bounds> busyBounds ) {
		foreach (var ubounds in busyBounds) {
			if (!intersectStrict( b, ubounds))
				continue;
			return true;
		}
		
		return false;
	}
	
	public static Bounds intersection (Bounds a, Bounds b) {
		Vector3 min, max;
		max.x = Mathf.Min (a.max.x,	b.max.x);
		min.x = Mathf.Max (a.min.x,	b.min.x);
		max.y = Mathf.Min (a.max.y,	b.max.y);
		min.y = Mathf.Max (a.min.y,	b.min.y);
		max.z = Mathf.Min (a.max.z,	b.max.z);
		min.z = Mathf.Max (a.min.z,	b.min.z);
		Bounds c = new Bounds ();
		c.SetMinMax(min,max);
		return c;
	}
			
	public static void freeRandomPositionInsideBound (out Vector3 p, out bool found, Bounds b, float emptyRadius, int layerMask) {
		p = Vector3.zero;		
		int i = 0;
		 
        for (i = 0; i < 10; i++) {
			p = randomVectorInsideBound(b);
			if (layerMask < 0)
				layerMask = ~(1 << 2);
			if (!Physics.CheckSphere(p, emptyRadius, layerMask)) {
				break;
			}
			Debug.Log ("occupied");
		}
		if (i == 10)
			found = false;
		else
			found = true;
	}
		
	public static Vector3 randomVectorInsideBound (Bounds b) {
		Vector3 vrand = new Vector3 (UnityEngine.Random.value * b.size.x - b.extents.x , UnityEngine.Random.value * b.size.y - b.extents.y, UnityEngine.Random.value * b.size.z - b.extents.z);
        vrand += b.center;
		return vrand;
	}
	
    public static void setDimensionFollowingBounds (Bounds nb, Transform t, Renderer rend) {
		Bounds renderBd = rend.bounds;
		Vector3 scale = t.localScale;
		Vector3 bObjSize = renderBd.size;
		Vector3 bNewSize = nb.size;
		Vector3 finalScale;
		finalScale = new Vector3();
		if (Mathf.Abs(bObjSize.x) < BoundUtils.tollerance)
			bObjSize.x = 1;
		if (Mathf.Abs(bObjSize.y) < BoundUtils.tollerance)
			bObjSize.y = 1;
		if (Mathf.Abs(bObjSize.z) < BoundUtils.tollerance)
			bObjSize.z = 1;
		if (Mathf.Abs(scale.x) < BoundUtils.tollerance)
			scale.x = 1;
		if (Mathf.Abs(scale.y) < BoundUtils.tollerance)
			scale.y = 1;
		if (Mathf.Abs(scale.z) < BoundUtils.tollerance)
			scale.z = 1;
		if (Mathf.Abs(t.eulerAngles.y) < 0.1f || Mathf.Abs(t.eulerAngles.y - 180) < 0.1f)
			finalScale = new Vector3(scale.x * bNewSize.x / bObjSize.x ,
		                         scale.y * bNewSize.y / bObjSize.y ,
		                         scale.z * bNewSize.z / bObjSize.z);
		else
			finalScale = new Vector3(scale.x * bNewSize.z / bObjSize.z ,
			                                 scale.y * bNewSize.y / bObjSize.y ,
			                                 scale.z * bNewSize.x / bObjSize.x);
		if (finalScale.x > tollerance & finalScale.y > tollerance & finalScale.z > tollerance) {
			t.localScale = finalScale;		
			renderBd = rend.bounds;
			t.position += (nb.min - renderBd.min);
		}
    }
    
 
 
    public static Bounds[] getBoundsForExpantionFaces(Bounds b) {
		Vector3[] bsides = BoundUtils.getBoundFaceVertex (b);
		Bounds[] bse = new Bounds[6];
		bse [0] = new Bounds (bsides [0], Vector3.zero);
		bse [1] = new Bounds (bsides [1], Vector3.zero);
		bse [2] = new Bounds (bsides [2], Vector3.zero);
		bse [3] = new Bounds (bsides [3], Vector3.zero);
		bse [4] = new Bounds (bsides [4], Vector3.zero);
		bse [5] = new Bounds (bsides [5], Vector3.zero);
		return bse;
	}

    public static void addBoundsAroundVertex (Vector3 v, Vector3 x,Vector3 y,Vector3 z, 
        Bounds[] l, ref int p) {
		l[p++] = BoundUtils.PE(v, 2 * x);
        l[p++] = BoundUtils.PE(v, 2 * y);
        l[p++] = BoundUtils.PE(v, 2 * z);
    }

    public static Bounds[] getBoundsForExpantionVertices(Bounds b) {
		Vector3[] bsV = BoundUtils.getBoundVertices (b);
		Bounds[] bsRes = new Bounds[24];
        Vector3 vx = Vector3.right;
        Vector3 vy = Vector3.up;
        Vector3 vz = new Vector3(0, 0 ,1);
        int pos = 0;
        addBoundsAroundVertex(bsV[0], -vx ,-vy ,-vz, bsRes, ref pos);
        addBoundsAroundVertex(bsV[1], vx ,-vy ,-vz, bsRes, ref pos);
        addBoundsAroundVertex(bsV[2], vx ,-vy ,vz, bsRes, ref pos);
        addBoundsAroundVertex(bsV[3], -vx ,-vy ,vz, bsRes, ref pos);
        addBoundsAroundVertex(bsV[4], -vx ,vy,-vz, bsRes, ref pos);
        addBoundsAroundVertex(bsV[5], vx ,vy ,-vz, bsRes, ref pos);
        addBoundsAroundVertex(bsV[6], vx ,vy ,vz, bsRes, ref pos);
        addBoundsAroundVertex(bsV[7], -vx ,vy ,vz, bsRes, ref pos);
        return bsRes;
	}
	
	 
	public static Vector3[] getBoundVertices (Bounds b) {
		Vector3 min = b.min;
		Vector3 max = b.max;
		Vector3[] res = new Vector3[8];
		res[0] = new Vector3(min.x,min.y,min.z);
		res[1] = new Vector3(max.x,min.y,min.z);
		res[2] = new Vector3(max.x,min.y,max.z);
		res[3] = new Vector3(min.x,min.y,max.z);
		res[4] = new Vector3(min.x,max.y,min.z);
		res[5] = new Vector3(max.x,max.y,min.z);
		res[6] = new Vector3(max.x,max.y,max.z);
		res[7] = new Vector3(min.x,max.y,max.z);
		return res;
	}
	
	public static Vector3[] getBoundFaceVertex (Bounds b) {
		Vector3 min = b.min;
		Vector3 max = b.max;
        Vector3 cen = b.center;
        Vector3[] res = new Vector3[6];

        res[0] = new Vector3(min.x, cen.y, cen.z);
        res[1] = new Vector3(max.x, cen.y, cen.z);
        res[2] = new Vector3(cen.x, min.y, cen.z);
        res[3] = new Vector3(cen.x, max.y, cen.z);
        res[4] = new Vector3(cen.x, cen.y, min.z);
        res[5] = new Vector3(cen.x, cen.y, max.z);
        return res;
	}
	
	
	public static Bounds boundsFromTransformSpaceToTransformSpace (Bounds b, Transform fromT, Transform toT) {
		Vector3[] vb = BoundUtils.getBoundVertices(b);
		for(int i = 0; i < 8; i++) {
			vb[i] = fromT.TransformPoint(vb[i]);
			vb[i] = toT.InverseTransformPoint(vb[i]);
		}
		Bounds bounds = BoundUtils.boundFromVectors(vb);
		return bounds;
	}

    
    public static Bounds getLocalBoundFromCollider(Collider c) {
        
        Bounds res;
        res = new Bounds();
        if (c is BoxCollider) { 
            BoxCollider bc = (BoxCollider) c;
            res = new Bounds(bc.center, bc.size);
        } else {
            Debug.Log("Not yet implemented");
            UnityEngine.Debug.Break();
        }    
        return res;
    }

    public static bool getLocalBoundFromCollider(Transform t, out Bounds result) {
        Component[] cs = t.GetComponents(typeof(Collider));
        result = new Bounds();
        Bounds newBound;
        
        bool structUninit = true;
        
        for(int j = 0; j < cs.Length; j++) {
            Collider c = (Collider) cs[j]; 
            if (c.isTrigger) continue;
            newBound = getLocalBoundFromCollider(c);
            if (structUninit) {
                structUninit = false;
                result = newBound;
            } else {
                result.Encapsulate(newBound);
 
            }
        }
        return !structUninit;
    }

    public static bool getBoundsInLocalSpace(Transform t, out Bounds result) { 
        bool structUninit = true;
        result = new Bounds();
        Bounds newBound;
        foreach (Transform child in t) {
            bool boundSet = getBoundsInLocalSpace(child, out newBound);
            if (!boundSet) continue;
            newBound = BoundUtils.boundsFromTransformSpaceToTransformSpace(newBound, child, t);
            if (structUninit) {
                structUninit = false;
                result = newBound;
            } else {
                result.Encapsulate(newBound);
 
            }
        }

        if (t.collider != null && !t.collider.isTrigger) {
            getLocalBoundFromCollider(t, out newBound);
            if (structUninit) {
                structUninit = false;
                result = newBound;
            } else {
                result.Encapsulate(newBound);
 
            }
        }
        return !structUninit;
    }


	public static Vector3 closestPointOnBound (Bounds b, Vector3 v) {
		Vector3 ret = v;
        if (v.x <= b.min.x)
            ret.x = b.min.x; 
        else if (v.x >= b.max.x)
			ret.x = b.max.x;
		if (v.y < b.min.y)  
			ret.y = b.min.y; 
		else if (v.y > b.max.y)
			ret.y = b.max.y;
		if (v.z < b.min.z)
			ret.z = b.min.z; 
		else if (v.z > b.max.z)
			ret.z = b.max.z;
		return ret;
	}

    public static BoundsList getColliderBoundsFromChildren(Transform o) {
        BoundsList bs = new BoundsList();
        foreach (Transform child in o) {
            Bounds b;
            getBoundsInLocalSpace(child, out b);
            bs.Add(b);
        }
        return bs;
        
    }
    
    public static bool nearestPointOnBound (out Vector3 point, out bool pointOnLine, Vector3 p,Vector3 d, Bounds b, Bounds crossingBound) {
		bool found = nearestPointOnBound (out point, out pointOnLine, p, d, b);
		point = closestPointOnBound (crossingBound, point);
		if (!BoundUtils.containsTollerance (crossingBound, point)) {
			Debug.Log ("Bound does not contains point");
			BoundUtils.printMM(crossingBound);
			Debug.Log(point);
			Vector3 t = point - crossingBound.min;
			Debug.Log(t.x);
			Debug.Log(t.y);
			Debug.Log(t.z);
			t = crossingBound.max - point;
			Debug.Log("--------------");
			Debug.Log(t.x);
			Debug.Log(t.y);
			Debug.Log(t.z);
			UnityEngine.Debug.Break();
		}
		return found;
	}
		
	public static bool nearestPointOnBound (out Vector3 point, out bool pointOnLine, Vector3 p,Vector3 d, Bounds b) {
		Vector3 e = p + d;
		Vector3 side;

		if (b.Contains(p)) {
			if (b.Contains (e)) {
				point = p;
				pointOnLine = true;
				return true;
			} else {
				side = e;
				d = -d;
			}
		} else {
			side = p;
		}
		Ray r = new Ray(side, d * 5);
		if (Utils.toDebug)
			Utils.drawBound(b, Color.green);
		float dist;
		if (b.IntersectRay(r, out dist)) {
			point = r.GetPoint(dist);
			pointOnLine = true;
			if (Utils.toDebug) {
				Debug.Log("intersect");
				Debug.DrawLine(side, side + d, Color.white);
				Utils.drawCross(side,1, Color.red);
				Utils.drawCross(point,2, Color.white);
			}
		} else {
			if (Utils.toDebug)
				Debug.Log("no intersect");
			point = closestPointOnBound(b,p);
			pointOnLine = false;
		} 
		return true; 

	}
    
    public static int getPlainNormalCoordIndex(Bounds b2d) {
        int coordIndexIfNormal;
 
        if (b2d.extents.x < BoundUtils.tollerance) {
            coordIndexIfNormal = 0;
        } else if (b2d.extents.y < BoundUtils.tollerance) {
            coordIndexIfNormal = 1;
        } else if (b2d.extents.z < BoundUtils.tollerance) {
            coordIndexIfNormal = 2;
        } else {
            coordIndexIfNormal = -1;
        }
        
        return coordIndexIfNormal;
    }
    
    public static Vector3 getPlainNormal(Bounds b2d) {
        int coordIndexIfNormal = getPlainNormalCoordIndex(b2d);
        Vector3 normal = Vector3.zero;
        normal[coordIndexIfNormal] = 1;
        return normal;
    }
    
    public static Vector3 getPlainNormalOutside(Bounds b2d, Vector3 center) {
        int coordIndexIfNormal = getPlainNormalCoordIndex(b2d);
        Vector3 normal = Vector3.zero;
        normal[coordIndexIfNormal] = 1;
        if (b2d.center[coordIndexIfNormal] < center[coordIndexIfNormal]) {
            normal[coordIndexIfNormal] = -1; 
        }
        return normal; 
    }

    public static bool nearestPointOn2DBound(out Vector3 point, out bool pointOnLine, Vector3 p,Vector3 d, Bounds b2d) {
            bool atLeastOne;
            int coordIndexIfNormal = BoundUtils.getPlainNormalCoordIndex(b2d);
            point = Vector3.zero;
            if (coordIndexIfNormal == -1) {
                // special case when 3d bound. Ignore 2d
                return BoundUtils.nearestPointOnBound(out point, out pointOnLine, p, d, b2d);
            }
            float pa;
            Vector3 nearestPointOnPlain;
            atLeastOne = LineUtils.simplePlaneIntersection(out nearestPointOnPlain, out pa, p, d, b2d.center, coordIndexIfNormal);
            if (d.sqrMagnitude < 0.0005f) {
                pointOnLine = true;
                return false;
            }
		if (!atLeastOne) {
			if (b2d.Contains (p) && b2d.Contains (p + d)) {
				point = p + d;
				pointOnLine = true;
				return false;
			} 
			point = closestPointOnBound (b2d, p + d);
			Vector3 pDiff = point - nearestPointOnPlain;
			if (-0.1f < pDiff.x & pDiff.x < 0.1f
				&  -0.1f < pDiff.y & pDiff.y < 0.1f
				&  -0.1f < pDiff.z & pDiff.z < 0.1f) {
				pointOnLine = true;
			} else {
				pointOnLine = false;
			}
			return true;
		} else {
            pointOnLine =  b2d.Contains(nearestPointOnPlain);
            if (!pointOnLine) {
                // we send point closest to the selected, but same as it.
                point = closestPointOnBound(b2d, nearestPointOnPlain);
                Vector3 pDiff = point - nearestPointOnPlain;
                if (-0.1f < pDiff.x & pDiff.x < 0.1f
                    & -0.1f < pDiff.y & pDiff.y < 0.1f
                    & -0.1f < pDiff.z & pDiff.z < 0.1f) {
 
                    pointOnLine = true;
                }
            } else {   
                point = nearestPointOnPlain;
            }
            return true;
        } 
    }

	public static Bounds[] returnBoundsRepresentingExternalLimit (Bounds env, float boundDimension) {
		Bounds[] bounds = new Bounds[6];
		Vector3 e = env.extents;
		float bDHalf = boundDimension / 2;
		bounds [0] = new Bounds (env.center + e.y * Vector3.up + Vector3.up * bDHalf, 
			new Vector3(env.size.x, boundDimension, env.size.z));
		bounds [1] = new Bounds (env.center - e.y * Vector3.up - Vector3.up * bDHalf,
			new Vector3(env.size.x, boundDimension, env.size.z));
		bounds [2] = new Bounds (env.center + e.x * Vector3.right + Vector3.right * bDHalf,
			new Vector3(boundDimension, env.size.y, env.size.z));
		bounds [3] = new Bounds (env.center - e.x * Vector3.right  - Vector3.right * bDHalf, 
			new Vector3(boundDimension, env.size.y, env.size.z));
		bounds [4] = new Bounds (env.center + e.z * Vector3.forward + Vector3.forward * bDHalf,
			new Vector3(env.size.x, env.size.y, boundDimension));
		bounds [5] = new Bounds (env.center - e.z * Vector3.forward  - Vector3.forward * bDHalf, 
			new Vector3(env.size.x, env.size.y, boundDimension));
		return bounds;
	}
	
	public static BoundsList createRandomBounds (Bounds env, Vector3 minSize, Vector3 maxSize,
	                                             float busySpecePercToReach, int bigElementsToAdd, int stepPosition,
	                                             int stepSize, int maxIsleElements) {
		Vector3 size = env.size;
		float volume = size.x * size.y * size.z;
		float maxFreeSpace = (((float) 100 - busySpecePercToReach) * volume) / 100;
		float currentFreeSpace = volume;
		int tot = 0;
		BoundsList bs = new BoundsList();
		Vector3 currentSize;
		Bounds currentBound;
		bs.addBoundsRepresentingExternalLimits (env, 2);
		int stepBound = 0;
		currentSize = maxSize * 0.5f;
		int bigTries = 0;
		while (stepBound < bigElementsToAdd && bigTries < 10000) {
			bigTries++;
			bool found = createSingleRandomBounds (out currentBound, bs, env, 
			                                    currentSize, maxSize, stepPosition, stepSize);
			if (! found)
				break;
			
			BoundsList around = bs.findNearBounds (currentBound, 1);
			if (around.Count > maxIsleElements)
				continue;
			bs.Add (currentBound);
			stepBound++;
			size = currentBound.size;
			currentFreeSpace -= size.x * size.y * size.z;
		}
		
		currentSize = minSize;
		while (maxFreeSpace < currentFreeSpace && tot < 10000 ) {
			tot++;
			bool found = createSingleRandomBounds (out currentBound, bs, env, 
			                                    currentSize, maxSize, stepPosition, stepSize);
			if (! found)
				break;
			BoundsList around = bs.findNearBounds (currentBound, 1);
			if (around.Count > maxIsleElements)
				continue;
			bs.Add (currentBound);
			stepBound++;
			size = currentBound.size;
			currentFreeSpace -= size.x * size.y * size.z;
		}

        // remove the 6 items used for boundary's
        bs.RemoveAt(0);
        bs.RemoveAt(0);
        bs.RemoveAt(0);
        bs.RemoveAt(0);
        bs.RemoveAt(0);
        bs.RemoveAt(0);
        return  bs; 
	}
	 
	public static Bounds checkExpansionAgainstSizeAndEnv (Bounds r, bool[] coordToExpand, Vector3 maxSize, Bounds env) {
		Vector3 min = r.min;
		Vector3 max = r.max;
		
		Vector3 envMin = env.min;
		Vector3 envMax = env.max;
		
		if (min.x <= envMin.x) {
			coordToExpand [0] = false;
			min.x = envMin.x;
		}
		if (envMax.x <= max.x) {
			coordToExpand [1] = false;
			max.x = envMax.x;   
		}    
		if (min.y <= envMin.y) {
			coordToExpand [2] = false;
			min.y = envMin.y;
		}
		if (envMax.y <= max.y) {
			coordToExpand [3] = false;
			max.y = envMax.y;
		}	
		if (min.z <= envMin.z) {
			coordToExpand [4] = false;
			min.z = envMin.z;
		} if (envMax.z <= max.z) {
			coordToExpand [5] = false;
			max.z = envMax.z;    
		} 
		
		r = MM (min, max);
		return r;
	}

    public static Bounds expandBoundCoordinate (Bounds r, bool[] coordToExpand, float value, Vector3 maxSize, Bounds env) {

        
		Vector3 size = r.size;
		Vector3 min = r.min;
		Vector3 max = r.max;
		
		Vector3 envMin = env.min;
		Vector3 envMax = env.max;
		
		bool removing = false;
		if (value > 0)
			removing = true;
			            
		if (coordToExpand[0]) {
			if (removing && maxSize.x < size.x) {
				coordToExpand[0] = false;
			} else if (removing && min.x <= envMin.x) {
				coordToExpand[0] = false;
            } else {
				min.x -= value;
				size.x += value;
			}
		}
		if (coordToExpand[1]) {
			if (removing && maxSize.x < size.x) {
				coordToExpand[1] = false;
			} else if (removing && envMax.x <= max.x) {
				coordToExpand [1] = false;
			} else {
				max.x += value;
				size.x += value;
			}
		}    
		if (coordToExpand[2]) {
			if (removing && maxSize.y < size.y) {
				coordToExpand[2] = false;
			} else if (removing && min.y <= envMin.y) {
				coordToExpand [2] = false;
			} else {
				min.y -= value;
				size.y += value;
			}
		}
		if (coordToExpand[3]) {
			if (removing && maxSize.y < size.y) {
				coordToExpand[3] = false;
			} else if (removing  && envMax.y <= max.y) {
				coordToExpand [3] = false;
			} else {
				max.y += value;
				size.y += value;
			}
		}	
		if (coordToExpand[4]) {
			if (removing && maxSize.z < size.z) {
				coordToExpand[4] = false;
			} else if (removing && min.z <= envMin.z) {
				coordToExpand [4] = false;
			} else {
				min.z -= value;
				size.z += value;
			}
		}
		if (coordToExpand[5]) {
			if (removing && maxSize.z < size.z) {
				coordToExpand[5] = false;
			} else if  (removing && envMax.z <= max.z) {
				coordToExpand[5] = false;
			} else {
				max.z += value;
				size.z += value;
			}
		}    
 
		r = MM (min, max);
		return r;
	}
		
	public static Bounds expandBoundCoordinate (Bounds r, int coordToExpand, float value, Vector3 maxSize, Bounds env) {
		bool[] cte = { false, false, false, false, false, false };
		cte [coordToExpand] = true;
		return expandBoundCoordinate (r, cte, value, maxSize, env);
	}

	public static void printMM (Bounds b) {
		Debug.Log(b.min + " " + b.max);		
	}
	
	public static void splitBound (out Bounds a, out Bounds b, Bounds toSplit, int coordToSplit, float coordValue) {
		a = toSplit;
		Vector3 max = a.max;
		max[coordToSplit] = coordValue;
		a.max = max;
		b = toSplit;
		Vector3 min = b.min;
		min[coordToSplit] = coordValue; 
		b.min = min;		
	}
	
	public static Vector3 makePointSafe (Bounds b, Vector3 p, float tollerance, float toReduce) {
		b.size -= new Vector3 (toReduce, toReduce, toReduce);
		return closestPointOnBound (b, p);
	}
	
	public static void getBoundCoordinatesForPoint (out float value, out int coordIdx, Bounds b, Vector3 p) {
		Vector3 max = b.max;
		Vector3 min = b.min;
		Vector3 diffA = max - p;
		Vector3 diffB = min - p;
		Vector3 diffAbs = Utils.Abs (diffA);
		Vector3 diffBbs = Utils.Abs (diffB);
		value = 1000;
		coordIdx = 0;
		if (diffAbs.x < BoundUtils.tollerance) {
			value = max.x;
			coordIdx = 0;
		} else if (diffBbs.x < BoundUtils.tollerance) {	
			value = min.x;
			coordIdx = 0;
		} else if (diffAbs.y < BoundUtils.tollerance) {
			value = max.y;
			coordIdx = 1;
		} else if (diffBbs.y < BoundUtils.tollerance) {	
			value = min.y;
			coordIdx = 1;
		} else if (diffAbs.z < BoundUtils.tollerance) {	
			value = max.z;
			coordIdx = 2;
		} else if (diffBbs.z < BoundUtils.tollerance) {
			value = min.z;
			coordIdx = 2;
		}
		
	}
	public static Vector3 closestPointOnBound (Bounds a, Bounds b) {
		Vector3 ret = Vector3.zero;
		for (int i = 0; i < 3;i++) {
			if (a.max[i] < b.min[i]) { 
				ret[i] = b.min[i]; 
			} else if (b.max[i] < a.min[i]) {
				ret[i] = b.max[i];  
			} else {
				ret[i] = b.min[i];
            }
		}
		return ret;
	}
}
