/*
 * Plans and flies a per-frame turning route for an aircraft through a graph of axis-aligned bounds
 * nodes joined by edge-overlap bounds. Update keeps the containing node current. Update_v1 and
 * routeToTargetSimple build RouteTurnData curves toward waypoints, sample points along them, and
 * test those samples against node and edge bounds. Each test writes into the shared
 * curveContactInfo buffer and its counter n_curveContactInfo, so a test's results must be read
 * before the next test resets or appends to them. From those contacts and the route flags, a speed
 * step of -1, 0 or 1 is chosen and passed, with a move direction, to aircraftController.doMove.
 */
using System;
using UnityEngine;

public class AirCraftRoute:MonoBehaviour
{
	/// <summary>
	/// Slack for the route checks. It is added to rt0's circle radius for the safer sampling pass,
	/// and half of it (1.5) is the tolerance used when asking whether a crossing point still lies
	/// on an edge bounds.
	/// </summary>
	private const float tolleranceLocal = 3;
	/// <summary>
	/// Lower bound on the speed fed to route building; below this actual speed the craft is always
	/// told to accelerate.
	/// </summary>
	private const float minSpeed = 2;
	
	
	public bool toDebug;
	public bool toDebugRoute;
	public bool toDebugBounds;
	public bool toPrintRouteData;
	/// <summary>
	/// Supplies angSpeed, cartAcceleration and doMove; if unassigned, Start looks it up on the same
	/// GameObject.
	/// </summary>
	public AirCraftController2 aircraftController;
	/// <summary>
	/// Falls back to BoundsGraph.c in Start; while it is null, Update does nothing.
	/// </summary>
	public BoundsGraph boundsGraph;
	
	[HideInInspector]
	public Vector3 dest;
	[HideInInspector]
	public BoundsNode destNode;
	/// <summary>
	/// Refreshed every Update by searching the graph from its previous value, so it follows the
	/// craft node by node.
	/// </summary>
	[HideInInspector]
	public BoundsNode currentNode;
	
	/// <summary>
	/// Cached in Start; every position, forward and rotation access goes through it.
	/// </summary>
	public Transform ctransform;

    /// <summary>
    /// Number of valid entries at the front of curveContactInfo. It is zeroed by
    /// checkIfPointsInsideNodes and by routeToTargetSimple, and each recorded contact increments
    /// it; entries past it are stale.
    /// </summary>
    private int n_curveContactInfo;

    /// <summary>
    /// Last three pre-curve points. The new point is averaged with them, giving a four-point moving
    /// average that damps frame-to-frame jitter; when oldPrePointDefined is false, all three are
    /// reseeded from the next point.
    /// </summary>
    private Vector3 oldPrePoint;
    private Vector3 oldPrePoint2;
    private Vector3 oldPrePoint3;
    private bool oldPrePointDefined;
    
	public bool toDrawRoute = true;

    /// <summary>
    /// Fixed 10-slot contact buffer shared by every bounds test; calculateRequiredSpaceForTurn
    /// later fills in requiredSpaceForTurn for the recorded slots.
    /// </summary>
    private CurveContactInfo[] curveContactInfo = new CurveContactInfo[10];

    /// <summary>
    /// Sample buffers whose lengths set how many points are taken along rt0 (20), rt1 (15) and rt2
    /// (10). cp0Safer samples rt0 with 1.1 as the third argument instead of the 0.6 used for cp0.
    /// </summary>
    private Vector3[] cp0 = new Vector3[20];
    private Vector3[] cp1 = new Vector3[15];
    private Vector3[] cp2 = new Vector3[10];
    private Vector3[] cp0Safer = new Vector3[20];
    
    /// <summary>
    /// Scratch point buffers handed to returnLastPointInsideBound; controlPoints serves the main
    /// routes and controlPointsPrePoint serves rtPre.
    /// </summary>
    private Vector3[] controlPoints = new Vector3[20];
    private Vector3[] controlPointsPrePoint = new Vector3[10];

    /// <summary>
    /// Stored route objects that Update_v1's locals rt0, rt1 and rt2 start from;
    /// routeToTargetSimple works on rt0_orig directly.
    /// </summary>
    private RouteTurnData rt0_orig = new RouteTurnData();
    private RouteTurnData rt1_orig = new RouteTurnData();
    private RouteTurnData rt2_orig = new RouteTurnData();

    /// <summary>
    /// Filled by calculateRouteForSpeedInc with the variants of rt0 and rt1 at increased speed;
    /// they are adopted only if they are quicker and record no bounds contact.
    /// </summary>
    private RouteTurnData rt0Inc = new RouteTurnData();
    private RouteTurnData rt1Inc = new RouteTurnData();

    /// <summary>
    /// Route used to find the pre-curve point; its exitPoint and finalDir steer where rt0 is sent
    /// first.
    /// </summary>
    private RouteTurnData rtPre = new RouteTurnData();


    /// <summary>
    /// Multiplies oldSpeed for the first, flag-only rt0 route toward d0 in the pre-curve branch.
    /// </summary>
    public float noPrePointCoeff = 1.1f;
    /// <summary>
    /// Multiplies oldSpeed when rtPre computes the pre-curve point.
    /// </summary>
    public float prePointSpeedCoeff = 1.0f;

    /// <summary>
    /// Slerp weight between the current velocity and the d0-to-d1 direction; 0.5 aims halfway
    /// between them.
    /// </summary>
    public float prePointEndTurnCoeff = 0.5f;

    /// <summary>
    /// Scale factors on required turning space: 1 for the sampled contact checks, 2 for rt1's
    /// too-short radius check, 3 for rt2's.
    /// </summary>
    public float reqSpaceCoeff1 = 1;
    public float reqSpaceCoeff2 = 1;
    public float reqSpaceCoeff3 = 1;
    public float reqSpaceCoeff4 = 1;


	/// <summary>
	/// Caches the transform and resolves missing references; it must run before Update_v1 or
	/// routeToTargetSimple, which use ctransform and aircraftController.
	/// </summary>
	public void Start()
	{
		ctransform = transform;
		
		if (aircraftController == null)
			aircraftController = (AirCraftController2)gameObject.GetComponent(typeof(AirCraftController2));
		
		if (boundsGraph == null)
			boundsGraph = BoundsGraph.c;
	}
	
	/// <summary>
	/// One place where a sampled curve leaves the allowed bounds. pointOutsideIdx is the first
	/// sample outside, distance is that index times the sample spacing, requiredRadius is the
	/// distance from the turn centre to the crossed face along that face's axis, and outPoint is
	/// the crossing.
	/// </summary>
	public struct CurveContactInfo
	{
		public int pointOutsideIdx;
		public float distance;
		public float requiredRadius;
		public Vector3 outPoint;
		public float requiredSpaceForTurn;
	}
	
	
	/// <summary>
	/// Finds the first sample inside b, then the first later sample outside it. It returns -1 when
	/// no sample is inside, and 1 when the curve stays inside from entry to the last sample.
	/// Otherwise it records a contact at the crossing (if the radius is under 1000) and still
	/// returns -1, so callers tell the cases apart by n_curveContactInfo. Example: samples 0
	/// outside, 1 to 4 inside, 5 outside gives i = 5 and distance = 5 * spacing.
	/// </summary>
	public int checkIfPointsInsideSingleNode
	(Bounds b, Vector3[] routePoints, Vector3 center, float radius, float distanceBetweenPoint)
	{
		int i=0;
		int c = routePoints.Length;
		for(i=0;i<c;i++)
		{
			if (b.Contains(routePoints[i]))
				break;
		}
		
		if (i>=c)
		{
			return -1;
		}
		
		// Starts after the first inside sample, so a curve that dips in and out records only its
		// first exit.
		for(i++;i<c;i++)
		{
			if (!b.Contains(routePoints[i]))
				break;
		}
		
		if (i >= c)
			return 1;
		
		// Sentinel above the 1000 cut-off: when no crossing is found,
		// calculateIntersectionAndRadius leaves it unchanged and no contact is recorded.
		float requiredRadius = 100000;
		Vector3 intPoint = Vector3.zero;
		
		calculateIntersectionAndRadius(ref intPoint, ref requiredRadius,
			routePoints[i-1], routePoints[i], b, center, false);
		
		
		if (requiredRadius < 1000)
		{
			float distance = i*distanceBetweenPoint;
			
			curveContactInfo[n_curveContactInfo].outPoint = intPoint;
			curveContactInfo[n_curveContactInfo].pointOutsideIdx = i;
			curveContactInfo[n_curveContactInfo].distance = distance;
			curveContactInfo[n_curveContactInfo].requiredRadius = requiredRadius;
			
			n_curveContactInfo++;
		}
		
		return -1;
	}
	
	
    		//calculates radius required for turn to the exit
	public static bool calculateIntersectionAndRadius
	(ref Vector3 intPoint, ref float requiredRadius, 
		Vector3 cp0, Vector3 cp1, Bounds nextNode0,
		Vector3 center, bool toDebugLocal)
	{
		

		// Casts a ray along the segment from whichever endpoint lies outside the bounds toward the
		// other endpoint. A Unity Ray normalizes its direction, so hitDistance is in world units
		// and can be compared with the segment length. The face hit gives an axis and a
		// coordinate, and the required radius is the distance from the turn centre to that face on
		// that axis. On false, intPoint and requiredRadius are left as the caller set them.
		Ray ray;
		Vector3 localDir;
		if (!nextNode0.Contains(cp0))
		{
			localDir = cp1-cp0;
			ray = new Ray(cp0, localDir);
		}
		else
		{
			localDir = cp0-cp1;
			ray = new Ray(cp1, localDir);
		}
		
		float dataMagn = localDir.magnitude;
		
		float hitDistance;
		bool result = nextNode0.IntersectRay(ray, out hitDistance);
		// Accepts only hits lying on the segment itself; a hit behind the origin or past the far
		// endpoint fails.
		if (hitDistance < 0 || hitDistance > dataMagn)//not so much in this direction!!
		{
			return false;
		}
		
		// An infinite distance is treated as a miss.
		if (float.IsInfinity(hitDistance))
			result = false;
			
		if (!result)
		{
			if (toDebugLocal)
			{
				print(cp0+" "+cp1);
				BoundUtils.printMM(nextNode0);
				Utils.drawCross(cp0, 1, Color.green);
				Utils.drawCross(cp1, 1, Color.green);
			}
			return false;
		}
		
		intPoint = ray.GetPoint(hitDistance);
		
		float coordValue;
		int coordIdx;
		BoundUtils.getBoundCoordinatesForPoint(out coordValue, out coordIdx, nextNode0, intPoint);

		// Example: centre x = 10 and the crossed face at x = 25 give requiredRadius = 15.
		requiredRadius = Mathf.Abs(center[coordIdx] - coordValue);
		return true;
	}
	
	/// <summary>
	/// For each recorded contact, asks route r how much travel a turn of that contact's radius
	/// needs at the given acceleration, then scales it. It only touches the first
	/// n_curveContactInfo slots, so it must run right after the bounds test whose contacts it
	/// sizes.
	/// </summary>
	private void calculateRequiredSpaceForTurn(RouteTurnData r, 
		float cartAcceleration, float reqSpaceCoeff)
	{
        for (int i=0;i<n_curveContactInfo;i++)
        {
            float reqSpace = r.getReuiredSpaceForTurn
            					(curveContactInfo[i].requiredRadius, cartAcceleration)*reqSpaceCoeff;
            curveContactInfo[i].requiredSpaceForTurn = reqSpace;
        }
	}
	
	        //The determined curve needs to be contained in the given bounds.
        //  Calculate the radius that is required for the curve to be contained in the bounds
	private void checkIfPointsInsideNode(Bounds nextNode0, Bounds nextNode1,
		Bounds enterNextNode0, Bounds exitNextNode0, bool enterDataOk, bool exitDataOk,
		 Vector3[] cp, Vector3 center, float circleRadius, float distanceBetweenPoint,
		 bool toDebugLocal)
	{
	
            // Contacts are recorded in two places. The first is where the curve enters nextNode0
            // outside the entry edge enterNextNode0; the second is where it leaves nextNode0
            // outside the exit edge exitNextNode0. In each case the crossing's radius must be
            // under 1000 and the point must be more than 1.5 outside the edge. A curve that never
            // reaches nextNode0 adds nothing.
            float distance, requiredRadius;
            int n = cp.Length;
            Vector3 intPoint = Vector3.zero;

            distance = 0;
            // Sentinels above the 1000 cut-off, so a failed crossing search never yields a
            // contact.
            requiredRadius = 10000;

            int i=0;
            for (i=0;i<n;i++)
            {
                if (nextNode0.Contains(cp[i]))
                    break;
            }
            
            // The curve never reaches this node, so there is nothing to record.
            if (i == n)
            {
            	if (toDebugLocal)
            	{
            		BoundUtils.printMM(nextNode0);
            		print(cp[cp.Length-1]);
            		print(0);
            	}
            	return;
            }
            
			if (i != 0)
			{
				if (toDebugLocal)
					print(1);
			}
			
            
            // i != 0 guarantees a preceding sample for the crossing segment. When the entering
            // sample lies in the entry edge, the curve came in through the proper opening and is
            // fine.
            if (i != 0 && enterDataOk && !enterNextNode0.Contains(cp[i]))
            {
	            float reqRadPrev, reqRadNext;

            	reqRadPrev = reqRadNext = 10000;
                calculateIntersectionAndRadius(ref intPoint, ref reqRadPrev, 
                cp[i-1], cp[i], enterNextNode0, center, false);
                
                // reqRadNext keeps its 10000 here, so the minimum is the entry-edge radius.
                requiredRadius = Mathf.Min(reqRadPrev, reqRadNext);
                
				if (toDebugLocal)
					print(2);
                
                // Half of tolleranceLocal (1.5) lets crossings close to the edge opening pass
                // without a contact.
                if (requiredRadius < 1000 && 
                	!BoundUtils.containsTollerance
                	(enterNextNode0, intPoint, tolleranceLocal*0.5f))
                {
                    distance = i*distanceBetweenPoint;
					
					if (toDebugLocal)
						print(3);
                    
                    curveContactInfo[n_curveContactInfo].outPoint = intPoint;
                    curveContactInfo[n_curveContactInfo].pointOutsideIdx = i;
                    curveContactInfo[n_curveContactInfo].distance = distance;
                    curveContactInfo[n_curveContactInfo].requiredRadius = requiredRadius;
                    
                    n_curveContactInfo++;
                }
            }
            
            //search for the intersection between this node and the following node
            for (;i<n;i++)
            {
                if (!nextNode0.Contains(cp[i]))
                    break;
            }

            // i < n means some sample after entry lies outside the node.
            if (i < n)
            {
				if (toDebugLocal)
					print(4);
				
                // Leaving through the exit edge is the intended path; without exit data, every
                // departure is examined.
                if (!(exitDataOk && exitNextNode0.Contains(cp[i])))
                {
					if (toDebugLocal)
						print(5);
              
	                float reqRadPrev, reqRadNext;
	                reqRadPrev = reqRadNext = 10000;

	                
	                Vector3 intPoint2=Vector3.zero;
	                if (toDebug)
	                {
	                	Utils.drawBound(exitNextNode0, Color.black);
	                }
	                // The crossing with the node's own face gives reqRadPrev and intPoint.
	                calculateIntersectionAndRadius(ref intPoint, ref reqRadPrev,
	                cp[i-1], cp[i], nextNode0, center, false);
	                
	                // The crossing with the exit edge is measured only when exit data is valid;
	                // otherwise reqRadNext stays 10000.
	                if (exitDataOk)
	                {
	                calculateIntersectionAndRadius(ref intPoint2, ref reqRadNext,
	                cp[i-1], cp[i], exitNextNode0, center, false);
	                }
	                
	                // The smaller radius is the tighter constraint.
	                requiredRadius = Mathf.Min(reqRadPrev, reqRadNext);
	                
	                if (requiredRadius < 1000)
	                {
		                bool outsideExitFace = false;
		                
		                // Keeps the crossing point that belongs to the smaller radius. Example:
		                // reqRadPrev 8 and reqRadNext 12 test and record the node-face crossing
		                // intPoint, copied into intPoint2.
		                if (reqRadPrev < reqRadNext)
		                {
		                    if (!BoundUtils.containsTollerance
		                    (exitNextNode0, intPoint, tolleranceLocal*0.5f))
		                    {
		                    	outsideExitFace = true;
		                    	intPoint2 = intPoint;
		                    }
		                }
		                else
		                {
		                	if (!BoundUtils.containsTollerance
		                    (exitNextNode0, intPoint2, tolleranceLocal*0.5f))
		                    {
		                    	outsideExitFace = true;
		                    }
		                }
		                
		                if (outsideExitFace)
		                {
		                distance = i*distanceBetweenPoint;
						
		                curveContactInfo[n_curveContactInfo].outPoint = intPoint2;
		                curveContactInfo[n_curveContactInfo].pointOutsideIdx = i;
		                curveContactInfo[n_curveContactInfo].distance = distance;
		                curveContactInfo[n_curveContactInfo].requiredRadius = requiredRadius;
		                
		                n_curveContactInfo++;
		                }
	                }
                }
            }
	}
	
	/// <summary>
	/// Resets the contact count and tests the same samples against three consecutive nodes. Node 0
	/// has no entry test and exits via e01, node 1 enters via e01 and exits via e12, and node 2
	/// enters via e12 with no exit data. Contacts from all three calls accumulate in order, and
	/// only the middle call passes the caller's debug flag.
	/// </summary>
	private void checkIfPointsInsideNodes(Bounds nextNode0, Bounds nextNode1, Bounds nextNode2,
		Bounds e01, Bounds e12, Vector3[] cp, Vector3 center, float circleRadius,
		float distanceBetweenPoint, bool toDebugLocal)
	{
		n_curveContactInfo = 0;
		Bounds emptyBounds;
		emptyBounds = new Bounds();
		
		checkIfPointsInsideNode(nextNode0, nextNode1, emptyBounds, e01, false, true,
			cp, center, circleRadius, distanceBetweenPoint, false);
		checkIfPointsInsideNode(nextNode1, nextNode2, e01, e12, true, true,
			cp, center, circleRadius, distanceBetweenPoint, toDebugLocal);
		checkIfPointsInsideNode(nextNode2, emptyBounds, e12, emptyBounds, true, false,
			cp, center, circleRadius, distanceBetweenPoint, false);
	}
	
	/// <summary>
	/// Returns the two axes other than main, e.g. main 1 gives 0 and 2; any value outside 0 to 2
	/// gives 0 and 0.
	/// </summary>
	private void getOtherCoordinatesIndex(out int other1, out int other2, int main)
	{
		if (main == 0)
		{
			other1 = 1;
			other2 = 2;
		}
		else if (main == 1)
		{
			other1 = 0;
			other2 = 2;
		}
		else if (main == 2)
		{
			other1 = 0;
			other2 = 1;
		}
		else
		{
			other1 = 0;
			other2 = 0;
		}

	}
	
	//split the two bounds when they share a common edge
	public bool splitBoundIfEdgesWithSameCoord(ref Bounds hnextNodeM_b, ref Bounds hnextNode0_b, 
	ref int toWork, ref float coordValue,
		Bounds wnextNode0_b, Bounds wnextNodeM_eb, Bounds wnextNode0_eb)
	{
		
		// Two edges of wnextNode0_b lying in the same plane mean the node is entered and left
		// through the same face. The node is then split across the axis on which the two edges lie
		// farthest apart, at the midpoint of the gap between them, and hnextNodeM_b gets the half
		// on the M edge's side. If it returns false, no ref argument is written.
		int sharedCoordIdx = BoundUtils.getPlainNormalCoordIndex(wnextNodeM_eb);
		int sharedCoordIdx2 = BoundUtils.getPlainNormalCoordIndex(wnextNode0_eb);
		
		if (sharedCoordIdx != sharedCoordIdx2)
			return false;
		
		int not1,not2;
		
		getOtherCoordinatesIndex(out not1, out not2, sharedCoordIdx);
		
		Vector3 centerDist;
		centerDist = wnextNodeM_eb.center-wnextNode0_eb.center;
		// Different plane positions along the shared normal (more than 0.01 apart) mean the faces
		// are distinct, so no split is needed.
		if (Mathf.Abs(centerDist[sharedCoordIdx]) > 0.01f)
			return false;
		
		if (Mathf.Abs(centerDist[not1]) > Mathf.Abs(centerDist[not2]))
		{
			toWork = not1;
		}
		else
		{
			toWork = not2;
		}
		
		if (wnextNodeM_eb.center[toWork] < wnextNode0_eb.center[toWork])
		{
			// Example: M edge spanning x 0 to 4 and the other edge x 10 to 14 give coordValue (4 +
			// 10) * 0.5 = 7.
			coordValue = (wnextNodeM_eb.max[toWork]+wnextNode0_eb.min[toWork])*0.5f;
			BoundUtils.splitBound(out hnextNodeM_b, out hnextNode0_b, wnextNode0_b, 
			toWork, coordValue);
		}
		else
		{
			coordValue = (wnextNodeM_eb.min[toWork]+wnextNode0_eb.max[toWork])*0.5f;
			
			BoundUtils.splitBound(out hnextNode0_b, out hnextNodeM_b, wnextNode0_b, 
			toWork, coordValue);
		}
		
		return true;
	}
	
    //calculate curve to d1; alternatively calculate curve
    // 	to d0 and continue to d1 with	an additional curve 
    // 	to d1;
    //decide if curve to d2		 is available;
    //	1) droppable; 2)calculate intersections to determine
    // if curvature required too big; 3) no intersection -> 
    // to d2
    //decide speed
    //decide position and forward based on time required to get ready
    // for the following run; result: return true or false
	
	public bool Update_v1(BoundsEdge edge0, BoundsEdge edge1, 
	BoundsEdge edge2, BoundsEdge edge3, BoundsEdge edgeM, 
	Vector3 d0, Vector3 d1, Vector3 d2, Vector3 d3)
	{

		// Ends true unless a contact on rt1's samples needs a radius under 75% of rt1's circle
		// radius.
		bool decideOk = true;
		BoundsNode nextNode0, nextNode1, nextNode2;
        Bounds nextNode0_b, nextNode1_b, nextNode2_b;
        Bounds ennt, exnt, nextExnt;
        
        // The locals start from the stored route objects; the swap and assignments below change
        // what each local holds.
        RouteTurnData rt0 = rt0_orig;
        RouteTurnData rt1 = rt1_orig;
        RouteTurnData rt2 = rt2_orig;
        
        // Clearing the flags first keeps routes that are not rebuilt this frame from passing the
        // RTDMOk tests below.
        rt0.flag = rt1.flag = rt2.flag = RouteTurnDataMessage.RTDNoData;
        
        nextNode0 = edge0.start;
        
        bool toCalcPreCurve = false;
        bool calculateRt2 = false;
        bool calculateRt3 = false;
        bool insideBound = false;
        
        Vector3 a = ctransform.position;
        // The velocity is rebuilt along forward at the current speed, so route building ignores
        // any sideways drift.
        Vector3 vel = rigidbody.velocity;
        float speed = vel.magnitude;
        vel = ctransform.forward*speed;

        // Example: speed 0.5 is raised to minSpeed 2 before it is used for route building.
        float oldSpeed = Mathf.Max(speed, minSpeed);

		bool calculatePreCurve = true;

		bool recalculate = true;
		
		// The test box is 15 units on a side around the craft; overlapping the next exit edge
		// suppresses the pre-curve.
		float radiusToCheckCurve = 15;
		bool intRad = false;
		if (edge1 != null)
		 intRad = BoundUtils.intersect(edge1.intersection, 
		 	new Bounds(ctransform.position, 
		 	new Vector3(radiusToCheckCurve, radiusToCheckCurve, radiusToCheckCurve)));
		if ( intRad || oldSpeed < 0.001f)
		{
			calculatePreCurve = false;
			if (toDebug)
				print("not calculatePre");
		}

		
		
        // With edge2 there are three distinct nodes and rt2 is tried. With only edge1, nodes 1 and
        // 2 are both edge0.start. With edge0 alone, all three edge bounds are edge0.intersection
        // and nodes 1 and 2 are edge0.dest.
        if (edge2 != null)
        {
            toCalcPreCurve = calculateRt2 = true;
            
            nextNode1 = edge1.start;
            nextNode2 = edge2.start;
            
            ennt = edge0.intersection;
            exnt = edge1.intersection;
            nextExnt = edge2.intersection;

            if (edge3 != null)
                calculateRt3 = true;
        }
        else if (edge1 != null)
        {
            toCalcPreCurve = true;
            calculateRt2 = false;

            nextNode2 = nextNode1 = edge0.start;
            ennt = edge0.intersection;
            exnt = edge1.intersection;
            nextExnt = edge1.intersection;
        }
        else
        {
            toCalcPreCurve = false;
            
            nextNode2 = nextNode1 = edge0.dest;
            Bounds n = edge0.intersection;
            nextExnt = n;
            exnt = n;
            ennt = n;
        }
        
        nextNode0_b = nextNode0.b;
        nextNode1_b = nextNode1.b;
        nextNode2_b = nextNode2.b;
        
        
        Bounds hnextNode0_b, hnextNodeM_b, finNextNode0_b;
        hnextNode0_b = new Bounds();
        hnextNodeM_b = new Bounds();
        Bounds prevEdge_b = ennt;
        // If no split happens, the second half of node 1 is simply node 1.
        finNextNode0_b = nextNode1_b;

        int toWork = -1;
        float coordValue=0;
        
        bool toWorkOk=false;

		// First attempt: node 0 entered and left through the same face (edgeM then edge0).
		if (edgeM != null && edge1 != null)
		{
			prevEdge_b = edgeM.intersection;
			
			toWorkOk = splitBoundIfEdgesWithSameCoord(ref hnextNodeM_b, ref hnextNode0_b,
			ref toWork, ref coordValue,
				nextNode0_b, prevEdge_b, ennt);
		}
		
		// The first split applies only if the point three units ahead is not within 2 of the far
		// half. In that case the node list shifts forward: near half, far half, old node 1. The
		// new entry edge is the halves' overlap, shrunk by reduceEdgeBounds with 2, and d0 and d1
		// are projected onto it.
		if (toWorkOk && !BoundUtils.containsTollerance(hnextNode0_b,
			a + ctransform.forward + ctransform.forward + ctransform.forward, 2f))
		{
			nextNode2_b = nextNode1_b;
			nextExnt = exnt;
			nextNode1_b = hnextNode0_b;
			exnt = ennt;
			nextNode0_b = hnextNodeM_b;
			
			ennt = BoundUtils.intersection(hnextNodeM_b, hnextNode0_b);
			ennt = boundsGraph.reduceEdgeBounds(ennt, 2);
			
			d0 = BoundUtils.closestPointOnBound(ennt, d0);
			d1 = BoundUtils.closestPointOnBound(ennt, d1);
			d3 = d2;
			d2 = BoundUtils.closestPointOnBound(nextExnt, d2);
			calculateRt3 = calculateRt2;
		}
		
		// Second attempt, on node 1, only when the first did not split and edge2 exists; otherwise
		// the split flag is cleared.
		if (!toWorkOk && edge2 != null)
		{
			toWorkOk = splitBoundIfEdgesWithSameCoord(ref hnextNode0_b, ref finNextNode0_b, 
			ref toWork, ref coordValue, nextNode1_b, ennt, exnt);
		}
		else
		{
			toWorkOk = false;
		}
		
		
		if (toWorkOk)
		{
			// Node 1 becomes its first half and node 2 its second half. Their overlap becomes the
			// exit edge, and the waypoints move down one place: d3 takes d2 and d2 takes d1.
			nextExnt = exnt;
			d3 = d2;
			calculateRt3 = calculateRt2;
			
			d2 = d1;
			
			nextNode1_b = hnextNode0_b;
			
			exnt = BoundUtils.intersection(hnextNode0_b, finNextNode0_b);
			exnt = boundsGraph.reduceEdgeBounds(exnt, 2);
			
			d1 = BoundUtils.closestPointOnBound(exnt, d1);

			nextNode2_b = finNextNode0_b;
		}
		

		
		// Shrinks the entry edge by 1 and the exit edge by 0.5 before they are used as targets for
		// inside-bound checks.
		float cc = 0.5f;
        Bounds hennt = boundsGraph.reduceEdgeBounds(ennt,  cc+cc);
        Bounds hexnt = boundsGraph.reduceEdgeBounds(exnt, cc);

        if (toDebugBounds)
        {
			Utils.drawBound(nextNode1_b, Color.yellow);
			Utils.drawBound(nextNode2_b, Color.blue);
			Utils.drawBound(nextNode0_b, Color.black);
			Utils.drawBound(hennt, Color.red);
			Utils.drawBound(hexnt, Color.green);
        }

        // Keeps the direction defined when the craft is almost stopped.
        if (vel.magnitude < 0.01f)
            vel = ctransform.forward*0.01f;


        // Starts at accelerate (1); the checks below can lower it to 0 (hold) or -1 (decelerate).
        float speedIncrement = 1;
        float incrementToAdd = 1*aircraftController.cartAcceleration;
        
        Vector3 calculatePreCurvePoint;
        calculatePreCurvePoint = Vector3.zero;
        
        
        // Tries a single curve straight to d2, leaving along d3-d2. The last point of that curve
        // inside node 1 and the exit edge replaces d1, and the route is dropped if it does not
        // stay inside.
        if (calculateRt2)
        {
            rt2.routeToPoint_rotationAtTheStart
            (a, vel,
             d2, 
             d3-d2,//exit, 
                 aircraftController.angSpeed, oldSpeed, calculateRt3);

            rt2.returnLastPointInsideBound(out d1, out insideBound, controlPoints, 
            	nextNode1_b, hexnt, toDebug);
            if (!insideBound)
            {
                rt2.flag = RouteTurnDataMessage.RTDNoData;
            }
        }
        
        if (calculateRt2 && insideBound)
        {
            // The same check against node 0 and the entry edge replaces d0.
            rt2.returnLastPointInsideBound(out d0, out insideBound, controlPoints, nextNode0_b, hennt, false);
    
            Utils.breakOnNaN(d0, "- ");
            if (!insideBound)
            {
                rt2.flag = RouteTurnDataMessage.RTDNoData;
                if (toDebug)
                {
                    print("rt2 to recalculate d0");
                }
            }
        }
        else if (toCalcPreCurve)
        {
            
            rt1.routeToPoint_rotationAtTheStart
            (a, vel,
             d1, 
             d2-d1,//exit, 
                 aircraftController.angSpeed, oldSpeed, calculateRt2);

            // The last point of the direct curve to d1 still inside node 0 and the entry edge
            // replaces d0.
            rt1.returnLastPointInsideBound(out d0, out insideBound, 
            	controlPoints, nextNode0_b, hennt, toDebug);

		
            if (!insideBound)
            {
		// When the curve leaves node 0, a pre-curve point is computed and d0 recomputed from it,
		// but rt1 is still marked as having no data.
		rt1.calculatePreCurvePoint(a, d1, (d2-d1).normalized,
                                               aircraftController.angSpeed,
                                               oldSpeed);
                rt1.returnLastPointInsideBound(out d0, out insideBound, 
            	controlPoints, nextNode0_b, hennt, false);
                rt1.flag = RouteTurnDataMessage.RTDNoData;
                if (toDebug)
                    print("rt1 to recalculate");
            }
            else
            {
                if (toDebug)
                    print("rt1 ok "+d0);
            }
        }

        
        
        // Set when the craft has room to swing wide: its heading is almost parallel to the entry
        // face, or its enlarged collider box is partly outside node 0 and touches neither edge.
        bool availableSpace = false;
        
        // Priority: a clean rt2 goes straight to d2; a clean rt1 goes to d1 and continues to d2;
        // otherwise a pre-curve route is built when there are next edges, else a plain curve to
        // d0.
        if (calculateRt2 && rt2.flag == RouteTurnDataMessage.RTDMOk)
        {
            rt0 = rt2;
            if (toDebug)
            {
                print("direct to d2");
            }
        }
        else if (rt1.flag == RouteTurnDataMessage.RTDMOk)
        {
            if (toDebug)
            {
                print("direct to d1");
            }
            
            RouteTurnData.swap(ref rt0, ref rt1);
            // Going direct makes the pre-point history stale.
            oldPrePointDefined = false;
            
            rt2.flag = RouteTurnDataMessage.RTDNoData;
            
            if (calculateRt2)
            {
                rt0.continueTo(rt1, d2, d2-d1, 
                    aircraftController.angSpeed,
                         oldSpeed, calculateRt2);
                if (toDebug)
                    print("continuing rt1");
            }
        }
        else if (toCalcPreCurve) //calculate pre
        {
            Vector3 prev;
        
            prev = d1-d0;
            
            // Blends the current velocity with the d0-to-d1 direction by prePointEndTurnCoeff.
            prev = Vector3.Slerp(vel, prev, prePointEndTurnCoeff);
           
            prev.Normalize();
            

            Debug.DrawRay(d0, prev*10, Color.red);
            
            int coordChoose;
            
            Vector3 orthogonal = Vector3.zero;
            
            coordChoose = BoundUtils.getPlainNormalCoordIndex(ennt);
            
            // The unit normal of the entry face points toward the craft's side. Example: edge
            // centre x = 50 and craft x = 30 give orthogonal (-1, 0, 0), so -orthogonal points
            // through the edge.
            orthogonal[coordChoose] = 1;
            
            if (a[coordChoose] < ennt.center[coordChoose])
                orthogonal[coordChoose] = -1;
            
            float localDot;
            localDot = Vector3.Dot(prev, orthogonal);
            // |dot| < 0.3 means the heading is within about 17 degrees of lying in the entry
            // plane; it is bent 15% toward the edge's far side.
            if (Mathf.Abs(localDot) < 0.3f)
            {
            	availableSpace = true;
            	
                prev = Vector3.Slerp(prev, -orthogonal, 0.15f);
                Debug.DrawRay(d0, prev*10, Color.black);
            }
            
            // Provisional route to d0, used for its flag (RTDMRadiusTooShort) before the pre-curve
            // point is chosen.
            rt0.routeToPoint_rotationAtTheStart
            (a, vel,
             d0, 
             d1-d0, 
	                 aircraftController.angSpeed,
	                                           oldSpeed*noPrePointCoeff,
	                                           toCalcPreCurve);

            
	              Vector3 tf1;
	              tf1 = d0-a;
            // Within 5 units of d0 a pre-curve point would be too close to use.
            if (tf1.magnitude < 5)
            {
            	calculatePreCurve = false;
            }



                 Bounds fwdVicinity = transform.collider.bounds;
                 fwdVicinity.extents += new Vector3(1, 1, 1);

            // The collider box, enlarged by 1 on every extent, is partly outside node 0. If it
            // also touches neither the entry edge nor the previous edge, the craft has drifted and
            // is forced to take a pre-curve.
            if (!nextNode0_b.Contains(fwdVicinity.min)
                || !nextNode0_b.Contains(fwdVicinity.max))
            {
                if (!BoundUtils.intersect(fwdVicinity, ennt) &&
                    !BoundUtils.intersect(fwdVicinity, prevEdge_b))
                {
                    if (!availableSpace)
                        prev = Vector3.Slerp(prev, -orthogonal, 0.15f);
                    
                    availableSpace = true;
                    calculatePreCurve = true;
                }
                           
            }
            
            // A turn too tight for d0 cancels the pre-curve; with room to swing, the craft also
            // slows.
            if (rt0.flag == RouteTurnDataMessage.RTDMRadiusTooShort)
            {
            	if (availableSpace)
				{
					speedIncrement = -1;
					if (toDebug)
		                print("Decelerating for direction too parallel");
				}
                
                calculatePreCurve = false;
                
                if (toDebug)
                     print("Avoid pre too near");
            }
            
            if (toDebug)
                print("calc pre "+calculatePreCurve);
            
            if (calculatePreCurve)
            {
                if (toDebug)
                {
                    Debug.DrawLine(d0, d0+vel*10, Color.blue);
                    Debug.DrawLine(d0, d1, Color.green);
                }
                
                rtPre.calculatePreCurvePoint(a, d0, prev, 
                 aircraftController.angSpeed, oldSpeed*prePointSpeedCoeff);
                 
                 calculatePreCurvePoint = rtPre.exitPoint;
                
                // A pre point outside node 0 is first pulled back to the last inside point of
                // rtPre. It is then replaced by the closer of two corrected points, one for node 0
                // and one for the entry edge, produced by makePointSafe with the arguments shown.
                if (!nextNode0_b.Contains(calculatePreCurvePoint))
                {
                	bool preInside;
                	rtPre.returnLastPointInsideBound(out calculatePreCurvePoint,
                	 out preInside, controlPointsPrePoint, nextNode0_b, 
                	  nextNode0_b, false);
                	  
                	if (toDebug)
		                print ("not containing");
                              
	                Vector3 intEntryPoint1Prev = BoundUtils.makePointSafe(nextNode0_b,
	                                                                       calculatePreCurvePoint, 0.01f,
	                                                                       1.8f);

	                Vector3 intEntryPoint1Next = BoundUtils.makePointSafe(ennt,
	                                                                       calculatePreCurvePoint, 0.01f,
	                                                                       0f);
	                float distP = (calculatePreCurvePoint - intEntryPoint1Prev).magnitude;
	                float distN = (calculatePreCurvePoint - intEntryPoint1Next).magnitude;
	                if (distN <= distP)
	                {
	                    calculatePreCurvePoint = intEntryPoint1Next;
	                }
	                else
	                {
	                    calculatePreCurvePoint = intEntryPoint1Prev;
	                }
                }

                
                if (oldPrePointDefined)
                {
                    // Four-point moving average of this and the three previous pre points.
                    calculatePreCurvePoint = (calculatePreCurvePoint + oldPrePoint 
                    + oldPrePoint2 + oldPrePoint3)*0.25f;
                }
            }

            Vector3 impreCV = calculatePreCurvePoint-a;
            

            float angleToPre = Vector3.Angle(impreCV, ctransform.forward);


            if (calculatePreCurve && angleToPre < 20)
            {
                recalculate = true;
            }

            if (toDebugRoute)
            {
            	rtPre.draw(Color.white);
                if (!availableSpace)
					Utils.drawCross(calculatePreCurvePoint, 2, Color.white);
				else
					Utils.drawCross(calculatePreCurvePoint, 2, Color.black);
            }
            
            
            // Keeps the original d0 before it is replaced by the pre-curve point.
            Vector3 nnd0 = d0;

            if (calculatePreCurve)
            {
                if (!oldPrePointDefined)
                {
                    // On first use the history is seeded with the new point, so the shift below
                    // leaves all three history points equal.
                    oldPrePoint3 = oldPrePoint2 = oldPrePoint = calculatePreCurvePoint;
                }

                oldPrePoint3 = oldPrePoint2;
                oldPrePoint2 = oldPrePoint; 
                d0 = oldPrePoint = calculatePreCurvePoint;
                oldPrePointDefined = true;
            }

            
            
            rt0.routeToPoint_rotationAtTheStart
            (a, vel,
             d0, 
             d1-d0, 
                 aircraftController.angSpeed, oldSpeed, toCalcPreCurve);

            
            // When rt0 arrives at more than 50 degrees from the reverse of rtPre's final
            // direction, the target is moved halfway back toward the original d0.
            angleToPre = Vector3.Angle(rt0.finalDir, -rtPre.finalDir);
            
            if (calculatePreCurve && angleToPre > 50)
            {
            	if (toDebug)
            		print("angleToPre > 50");
                d0 = (d0+nnd0)*0.5f;
                
                rt0.routeToPoint_rotationAtTheStart
                (a, vel,
                 d0, 
                 d1-d0, 
                     aircraftController.angSpeed,  oldSpeed, toCalcPreCurve);
            }
            
            rt1.flag = RouteTurnDataMessage.RTDNoData;
            // Without room to swing, rt1 continues from the pre point to d1; with room, it heads
            // to the original d0 first.
            if (!availableSpace)
            {
                if (toCalcPreCurve)
                {
                    if (toDebug)
                        print("calculating rt1 1");
                    rt0.continueTo(rt1, d1, d1-d0, 
                        aircraftController.angSpeed,
                             oldSpeed, toCalcPreCurve);
                }
            }
            else
            {
                rt0.continueTo(rt1, nnd0, d1-nnd0, 
                    aircraftController.angSpeed,
                         oldSpeed, toCalcPreCurve);
                if (toDebug)
                    print("calculating rt1 2");
            }
            
            rt2.flag = RouteTurnDataMessage.RTDNoData;
            if (!availableSpace)
            {
                if (calculateRt2)
                {
                    rt1.continueTo(rt2, d2, d2-d1, 
                        aircraftController.angSpeed,
                             oldSpeed, calculateRt2);
                }
            }
            else
            {
                rt1.continueTo(rt1, d1, d2-d1, 
                    aircraftController.angSpeed,
                         oldSpeed, calculateRt2);
            }
            
        }
        else
        {
            // No following edge: a single curve to d0 with no exit direction.
            rt1.flag = rt2.flag = RouteTurnDataMessage.RTDNoData;

            rt0.routeToPoint_rotationAtTheStart
            (a, vel,
             d0, 
             Vector3.zero, 
                 aircraftController.angSpeed, oldSpeed, false);

        }


        //calculate routes for speed change

        rt0.calculateRouteForSpeedInc(rt0Inc, incrementToAdd);
        rt1.calculateRouteForSpeedInc(rt1Inc, incrementToAdd);

        // Dropping the history here makes the next pre-curve start fresh.
        if (!calculatePreCurve)
        {
        		oldPrePointDefined = false;
        }
        
        float timeForSpeedInc;
        
        // Travel time of rt0 plus rt1 at increased speed; it is compared below with the same sum
        // at current speed.
        timeForSpeedInc = 
        rt0Inc.calculateTimeForRouteTurnData();
        timeForSpeedInc += rt1Inc.calculateTimeForRouteTurnData();
        
        float timeToAchieveBoundForTransition;
        timeToAchieveBoundForTransition =
        rt0.calculateTimeForRouteTurnData();
            timeToAchieveBoundForTransition += 
             rt1.calculateTimeForRouteTurnData();

	float distBetweenPointsP0;
	float distBetweenPointsP0Safer;
	float distBetweenPointsP1;
	float distBetweenPointsP2;
	

	// Samples each route for the bounds tests; the spacing between samples comes back in the out
	// argument.
	rt0.returnPointsForCurveTrajectory(out distBetweenPointsP0, cp0.Length,
	                                                 0.6f,
	                                                 cp0, 0);

	rt0.returnPointsForCurveTrajectory(out distBetweenPointsP0Safer, cp0Safer.Length,
	                                                 1.1f,
	                                                 cp0Safer, 0);
	rt1.returnPointsForCurveTrajectory(out distBetweenPointsP1, cp1.Length,
	                                                 0.6f,
	                                                 cp1, 0);
	
	rt2.returnPointsForCurveTrajectory(out distBetweenPointsP2,
	 cp2.Length,
	                                                 0,
	                                                 cp2, 0);


		float distanceToTarget0;
		// distanceToTarget0 is the length of rt0; distanceToTarget1 adds rt1, so it is the
		// distance to the end of rt1.
		distanceToTarget0 = rt0.calculateDistanceForRouteTurnData();
		
		float distanceToTarget1;
		distanceToTarget1 = rt1.calculateDistanceForRouteTurnData()
			+distanceToTarget0;

	// First check uses the safer samples and a radius enlarged by tolleranceLocal.
	checkIfPointsInsideNodes(nextNode0_b, nextNode1_b, 
				nextNode2_b, ennt, exnt,
				cp0Safer, rt0.center, 
				rt0.circleRadius + tolleranceLocal, distBetweenPointsP0Safer, false);
			
		// A too-short rt0 decelerates. A contact on the safer samples holds speed, and a contact
		// that persists on the normal samples decelerates. With no contact, the faster routes are
		// tried when they save time.
		if (rt0.flag == RouteTurnDataMessage.RTDMRadiusTooShort &&
				recalculate)
				{
					speedIncrement = -1;
					if (toDebug)
		                print("rt0.flag == RouteTurnDataMessage.RTDMRadiusTooShort");
				}
		else
        if (n_curveContactInfo != 0)
        {
        	if (toDebug)
            print("cp0Safer pointOutsideIdx "+curveContactInfo[0].pointOutsideIdx+" not accelerating");
            speedIncrement = 0;
			
			checkIfPointsInsideNodes(nextNode0_b, nextNode1_b, 
				nextNode2_b, ennt, exnt,
				cp0, rt0.center, 
				rt0.circleRadius, distBetweenPointsP0, false);
			if (n_curveContactInfo != 0)
			{
				if (toDebug)
				print("cp0 pointOutsideIdx "+curveContactInfo[0].pointOutsideIdx);
				speedIncrement = -1;
			}
        }
        else
        {
        	// A negative difference means the faster routes reach the transition sooner.
        	if ((timeForSpeedInc - timeToAchieveBoundForTransition) < 0
        	&& rt0Inc.flag == RouteTurnDataMessage.RTDMOk)
        	{
		rt0Inc.returnPointsForCurveTrajectory(out distBetweenPointsP0Safer, cp0Safer.Length,
	                                                 1.1f,
	                                                 cp0Safer, 0);
        				
		checkIfPointsInsideNodes(nextNode0_b, nextNode1_b, 
				nextNode2_b, ennt, exnt,
				cp0Safer, rt0Inc.center, 
				rt0Inc.circleRadius + tolleranceLocal, distBetweenPointsP0Safer, false);

			// The faster routes are used only when this check records no contacts.
			if (n_curveContactInfo == 0)
			{
				rt0 = rt0Inc;
				rt1 = rt1Inc;
			}
			if (toDebug)
				print("can accelerate");
        	}
 		}
	
        if (toDebugRoute)
        {
            ScreenInfo3d.showMessage(d0, "d0");
            ScreenInfo3d.showMessage(d1, "d1");
            ScreenInfo3d.showMessage(d2, "d2");
            rt0.draw(Color.magenta);
            rt1.draw(Color.yellow);
            rt2.draw(Color.green);
            Utils.drawCross(d0, 4, Color.green);
            Utils.drawCross(d1, 3, Color.green);
            Utils.drawCross(d2, 2, Color.green);
            Utils.drawCross(d3, 1, Color.green);
            if (toPrintRouteData)
            {
            	rt0.printData();
            	Debug.Log(vel+" "+rigidbody.velocity);
            }
                
            
            if (calculatePreCurve)
	            ScreenInfo3d.showMessage(calculatePreCurvePoint, "pre");
        }

        #region calculate speedIncrement
        
        if (toDebug)
        {
            print("speed = "+oldSpeed+" speedInc = "+speedIncrement);
        }
 

			//get the radius of rt1 curve; if the curve pass a node, speed is kept in zero
            		checkIfPointsInsideNodes(nextNode0_b, nextNode1_b, 
							nextNode2_b, ennt, exnt,
							cp1, rt1.center, 
							rt1.circleRadius,
							distBetweenPointsP1, false);
			
							// Sizes the turning space for each contact on rt1's samples.
							calculateRequiredSpaceForTurn(rt1, 
								aircraftController.cartAcceleration, reqSpaceCoeff1);
			
							float localRequiredRadius, reqSpace;
							int idx;
							// Decelerates at the first contact whose radius is below rt1's and
							// whose required space plus radius reaches back to rt0's length.
							// Example: reqSpace 20, radius 10 and distanceToTarget0 25 give 25 <=
							// 30, so the craft decelerates.
							for (int i=0;i<n_curveContactInfo;i++)
							{
	                    		localRequiredRadius = curveContactInfo[i].requiredRadius;
	                    		reqSpace = curveContactInfo[i].requiredSpaceForTurn;
	                    		
	                    		idx = curveContactInfo[i].pointOutsideIdx;
	                    		
	                    		if (localRequiredRadius < rt1.circleRadius && distanceToTarget0 <= reqSpace+localRequiredRadius)
	                    		{
	                    			speedIncrement = -1;
	                    			if (toDebug)
	                    			{
	                    				Utils.drawCross(cp1[idx], 2, Color.black);
	                    				print ("decelerating pointOutsideIdx == "+idx);
	                    				print ("reqSpace="+reqSpace+
	                    					" distanceFromStartRt1 "+distanceToTarget0
	                    					+" requiredRadius "+localRequiredRadius);
	                    				print("actual radius = "+rt1.circleRadius);
	                    			}
	                    		
	                    			if (localRequiredRadius < rt1.circleRadius*0.75f)
	                    				decideOk = false;
	                    			break;
	                    		}
							}
							if (toDebug)
								print(rt1.flag+" "+speedIncrement);
							// A too-tight rt1 decelerates once the remaining rt0 length is within
							// the space its turn needs; this is skipped when already decelerating.
							if (rt1.flag == RouteTurnDataMessage.RTDMRadiusTooShort && speedIncrement >= 0)
							{
								reqSpace = rt1.getReuiredSpaceForTurn(
								aircraftController.cartAcceleration)*reqSpaceCoeff2;
								if (toDebug)
								{
									print("rt1.requiredRadius ="+rt1.requiredRadius+
										" rt1.circleRadius = "+rt1.circleRadius);
									print ("reqSpace="+reqSpace+
	                    					" distanceFromStartRt1 "+distanceToTarget0);
								}
								if (distanceToTarget0 <= reqSpace)
								{
									speedIncrement = -1;
									if (toDebug)
									{
										print("Decelerating");
									}
								}
							}
							
							// The same test for rt2, measured from the end of rt1.
							if (rt2.flag == RouteTurnDataMessage.RTDMRadiusTooShort && speedIncrement >= 0)
							{
								reqSpace = rt2.getReuiredSpaceForTurn(
								aircraftController.cartAcceleration)*reqSpaceCoeff3;
								if (toDebug)
								{
									print ("reqSpace="+reqSpace+
	                    					" distanceFromStartRt1 "+distanceToTarget1);
	                    			print("rt2.requiredRadius ="+rt2.requiredRadius+
										" rt2.circleRadius = "+rt2.circleRadius);
								}
								if (distanceToTarget1 <= reqSpace)
								{
									speedIncrement = -1;
									if (toDebug)
									{
										print("decelerating rt2.flag == RouteTurnDataMessage.RTDMRadiusTooShort and ");
										print("reqSpace="+reqSpace+" distanceFromStartRt2 "+distanceToTarget1);
									}
								}
							}

            checkIfPointsInsideNodes(nextNode0_b, nextNode1_b, 
				nextNode2_b, ennt, exnt,
				cp2, rt2.center, 
				rt2.circleRadius,
				distBetweenPointsP2, toDebug);
									// The required space for rt2's contacts is computed from rt1's
									// data and reqSpaceCoeff1.
									calculateRequiredSpaceForTurn(rt1, 
								aircraftController.cartAcceleration, reqSpaceCoeff1);
			
			            if (toDebug)
            				print (n_curveContactInfo);
							for (int i=0;i<n_curveContactInfo;i++)
							{
	                    		localRequiredRadius = curveContactInfo[i].requiredRadius;
	                    		reqSpace = curveContactInfo[i].requiredSpaceForTurn;
	                    		
	                    		idx = curveContactInfo[i].pointOutsideIdx;

	                    		if (toDebug)
	                    		{
	                    		print ("pointOutsideIdx == "+idx);

	                    			print ("reqSpace="+reqSpace+
	                    					" distanceFromStartRt2 "+distanceToTarget1
	                    					+" requiredRadius "+localRequiredRadius);
	                    			print("actual radius = "+rt1.circleRadius);
	                    		}
	                    		// The distance to a contact is rt0 plus rt1 plus the sample index
	                    		// times rt2's spacing.
	                    		if (distanceToTarget1 + idx* distBetweenPointsP2
	                    			<= reqSpace+localRequiredRadius)
	                    		{
	                    			speedIncrement = -1;
	                    			if (toDebug)
	                    			{
	                    				print ("decelerating pointOutsideIdx == "+idx
	                    				+ " n_curveContactInfo "+n_curveContactInfo);
	                    				print ("reqSpace="+reqSpace+
	                    					" distanceFromStartRt1 "+distanceToTarget1
	                    					+" requiredRadius "+localRequiredRadius);
	                    				print("actual radius2 = "+rt1.circleRadius);
	                    			}
	                    		}
            }

        // Below minSpeed, acceleration overrides every deceleration decision above.
        if (speed < minSpeed)
	        speedIncrement = 1;
        	

        if (toDebug)
        {
            if (speedIncrement > 0)
                print("Accelerating");
            else if (speedIncrement == 0)
                print("Speed ok");
        }
        #endregion
        
        Vector3 nextPosition;
        // The move direction points to where rt0 puts the craft after this frame's deltaTime.
        rt0.getNextPosition(out nextPosition, Time.deltaTime);
        Vector3 moveDir = nextPosition - ctransform.position;

        aircraftController.doMove(moveDir, speedIncrement);
            
            // Above speed 10, the craft rolls 5% per call toward an orientation whose up vector
            // leans toward d1, with forward unchanged.
            if (oldSpeed > 10)
            {
            	Quaternion qq;
            	qq = Quaternion.LookRotation(ctransform.forward, d1-ctransform.position);
            
            ctransform.rotation = Quaternion.Slerp(ctransform.rotation, qq,
                                                     0.05f);
            }
			return decideOk;
	}

	/// <summary>
	/// Single-curve route to dest inside one node. Samples taken with coefficient 1.1 that leave
	/// the node hold speed; samples retaken with coefficient 1 then decide deceleration. It ends
	/// false if a contact needs a radius under 85% of the circle radius. Unlike Update_v1, it uses
	/// the raw velocity and speed.
	/// </summary>
	public bool routeToTargetSimple(Vector3 dest, BoundsNode cNode)
	{
		bool decideOk = true;
		
		// A null node is logged, skips the bounds checks, and ends with speed held at 0.
		if (cNode == null)
		{
			Debug.LogError("cNode = null "+transform.name);
		}

		Vector3 a = ctransform.position;
		Vector3 vel = rigidbody.velocity;
		float speed = vel.magnitude;

		rt0_orig.routeToPoint_rotationAtTheStart
		(a, vel,
		 dest, 
		 dest-a, 
			 aircraftController.angSpeed, speed, false);

		float speedIncrement = 1;

		float distBetweenPointsP0;
		// A new 10-point buffer is allocated on every call.
		Vector3[] cpPointsTmp = new Vector3[10];
		n_curveContactInfo =0;
		if (cNode != null)
		{
		rt0_orig.returnPointsForCurveTrajectory(out distBetweenPointsP0, cpPointsTmp.Length,
	                                                 1.1f,
	                                                 cpPointsTmp, 0);
	                                                 
		
		checkIfPointsInsideSingleNode
			(cNode.b, cpPointsTmp, rt0_orig.center, 
				rt0_orig.circleRadius, distBetweenPointsP0);
		
		
			calculateRequiredSpaceForTurn(rt0_orig, 
				aircraftController.cartAcceleration, reqSpaceCoeff1);
		}
		// Any contact on the 1.1-coefficient samples holds speed and triggers the closer check
		// below.
		if (n_curveContactInfo > 0)
		{
			speedIncrement = 0;
		}
		rt0_orig.draw(Color.yellow);
		if (speedIncrement == 0)
		{
			n_curveContactInfo =0;
		rt0_orig.returnPointsForCurveTrajectory(out distBetweenPointsP0, cpPointsTmp.Length,
	                                                 1,
	                                                 cpPointsTmp, 0);
		
		checkIfPointsInsideSingleNode
			(cNode.b, cpPointsTmp, rt0_orig.center, 
				rt0_orig.circleRadius, distBetweenPointsP0);
		
		
			calculateRequiredSpaceForTurn(rt0_orig, 
				aircraftController.cartAcceleration, reqSpaceCoeff1);
			float distanceToTarget0;
			distanceToTarget0 = rt0_orig.calculateDistanceForRouteTurnData();
			
			for (int i=0;i<n_curveContactInfo;i++)
			{
				float localRequiredRadius, reqSpace;
	    		localRequiredRadius = curveContactInfo[i].requiredRadius;
	    		reqSpace = curveContactInfo[i].requiredSpaceForTurn;
	    		
	    		// Decelerates once the curve length is within the contact's required space plus
	    		// radius.
	    		if (localRequiredRadius < rt0_orig.circleRadius && distanceToTarget0 <= reqSpace+localRequiredRadius)
	    		{
	    			speedIncrement = -1;	    			
	    			if (localRequiredRadius < rt0_orig.circleRadius*0.85f)
	    				decideOk = false;
	    			break;
	    		}
	    	}
		}
		
		if (cNode == null)
			speedIncrement = 0;
		
        
        Vector3 nextPosition;
        rt0_orig.getNextPosition(out nextPosition, Time.deltaTime);
        Vector3 moveDir = nextPosition - ctransform.position;
		aircraftController.doMove(moveDir, speedIncrement);
		// Always rolls 5% per call toward an up vector leaning at dest.
		Quaternion qq = Quaternion.LookRotation(ctransform.forward, dest-ctransform.position);
		ctransform.rotation = Quaternion.Slerp(ctransform.rotation, qq,
                                                     0.05f);

		return decideOk;
	}



	public void Update()
	{
		if(boundsGraph == null)
			return;
		// Searching from the last known node keeps the lookup local; a null result means no node
		// contains the craft, and it is logged.
		currentNode = boundsGraph.findContainingBoundsNode(
			currentNode, ctransform.position, 0);
		if (currentNode == null)
			print("currentNode = null "+ctransform.position);
	}

}
