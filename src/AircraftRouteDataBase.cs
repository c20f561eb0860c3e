/*
 * Holds the route state shared by the aircraft steering components: the bounds graph, the live
 * FindRoute, the node the aircraft is in, and the index of the edge being flown. Start wires these
 * up, and followRoute turns the route into one steering call on the AirCraftRoute.
 * updateRouteIndexes advances the index, and the static helpers test line of sight and skip path
 * points already in view.
 */
using System;

using UnityEngine;


public class AircraftRouteDataBase : MonoBehaviour
{
	public ObjGameBase gBase;

	// to get the speed vector and stuff
	public AirCraftRoute aircraft;
	
	
	public BoundsGraph boundsGraph;
	
	[HideInInspector]
	public BoundsNode currentNode;
	
	// current path to follow
	
	public BoundsGraph.FindRoute routeToDestActual;
	
	
	
	[HideInInspector]
	public Transform ctransform;
	
	
	// index of the index node the ship is in, at this point we are navigating for the edge that 
	// lead to the bound's dest
	public int indexInRoutePath=0;
	
	public AircraftRouteDataBase()
	{}
	
	/// <summary>
	/// The graph defaults to BoundsGraph.c and is shared with the AirCraftRoute. routeToDestActual
	/// is replaced by a new empty route here.
	/// </summary>
	public void Start()
	{
		this.ctransform=this.transform;
		
		if(this.aircraft==null)
		{
			this.aircraft=
				(AirCraftRoute)base.gameObject.GetComponent(
				typeof(AirCraftRoute));
			
			
			if(this.aircraft==null)
			{
				Debug.Log("not found aircraft");
			}
			this.aircraft.Start();
		}
		
		
		
		if(this.boundsGraph==null)							
		{
			boundsGraph = BoundsGraph.c;
		}
		this.aircraft.boundsGraph=this.boundsGraph;
		
		
		this.routeToDestActual=new BoundsGraph.FindRoute(boundsGraph);
		
		this.currentNode=this.boundsGraph.findContainingBoundsNode(null,this.ctransform.position);
		
		gBase=this.GetComponentInChildren<ObjGameBase>();
	}
	
	public bool followRoute()
	{
		return followRoute(routeToDestActual,this.indexInRoutePath);
	}
	/// <summary>
	/// Past the path end, the aircraft flies straight to e. Otherwise it gathers the current edge,
	/// up to three following edges and the previous one, with their points, and missing later
	/// points repeat the last one available. For example, with 5 elements at index 3, edge2 is
	/// path[4] and pd2 = pd3 = pd4 = pathPoints[4]; at index 4 all three are e.
	/// </summary>
	public bool followRoute(BoundsGraph.FindRoute h_routeToDestActual,int h_indexInRoutePath)
	{
		bool found=false;
		
		if(h_indexInRoutePath>=h_routeToDestActual.nPathElements)
		{
			found=this.aircraft.routeToTargetSimple(h_routeToDestActual.e,currentNode);
			return found;
		}
		
		
		BoundsEdge edge,edge2,edge3,edge4,edge0;
		edge0=edge4=edge3=edge2=edge=null;
					
		Vector3 pd=h_routeToDestActual.pathPoints[h_indexInRoutePath];
		Vector3 last=h_routeToDestActual.e;		
				
		Vector3 pd2,pd3,pd4;
		pd4=pd3=pd2=last;
		
		edge=h_routeToDestActual.path[h_indexInRoutePath];
		
		if(h_indexInRoutePath<h_routeToDestActual.nPathElements-1)
		{
			edge2=h_routeToDestActual.path[h_indexInRoutePath+1];
			
			Vector3 x=h_routeToDestActual.pathPoints[h_indexInRoutePath+1];
			pd2=x;
			pd3=x;
			pd4=x;
		}
		
		
		if(h_indexInRoutePath<h_routeToDestActual.nPathElements-2)
		{
			edge3=h_routeToDestActual.path[h_indexInRoutePath+2];
			pd4=pd3=h_routeToDestActual.pathPoints[h_indexInRoutePath+2];
		}
		else {
			
		}
		if(h_indexInRoutePath<h_routeToDestActual.nPathElements-3)
		{
			edge4=h_routeToDestActual.path[h_indexInRoutePath+3];
			pd4=h_routeToDestActual.pathPoints[h_indexInRoutePath+3];
		}
		else {
			
		}
		
		if(h_indexInRoutePath>0)
		{
			edge0=h_routeToDestActual.path[h_indexInRoutePath-1];
		}
		
		
		if(this.aircraft.toDebugBounds)
		{
			
			this.aircraft.toDebugBounds=true;
		}
					
		if(edge==null || h_routeToDestActual.nPathElements==0 )
						{
							
							found=this.aircraft.routeToTargetSimple(h_routeToDestActual.e,currentNode);
							
						}
						else 
						{
							
							// Outside the current edge's start bounds, the aircraft heads straight
							// for the edge's point. Inside, Update_v1 steers with the look-ahead.
							if(!edge.start.b.Contains(this.ctransform.position))
							{
							
								found=this.aircraft.routeToTargetSimple(pd,currentNode);
							}
							else {
								found=this.aircraft.Update_v1(edge,edge2,edge3,edge4,edge0,pd,pd2,pd3,pd4);
							
							}	
						}
		
		return found;
	}
	
		
	/// <summary>
	/// Returns how many steps the index moved in this call.
	/// </summary>
	public int updateRouteIndexes()
	{
		this.currentNode = this.boundsGraph.findContainingBoundsNodeSafe(
			this.currentNode,this.ctransform.position);
		
		if(this.currentNode==null)
		{
			Debug.LogError("currentNode = null "+this.ctransform.position);
		}
		
		
		int inc = this.routeToDestActual.findIncrementInRoute(
			this.indexInRoutePath,this.ctransform.position);
		
		this.indexInRoutePath+=inc;
		
		return inc;
	}
	
	// Update is called once per frame
	public void Update () {

	
		// An index of -1 pauses following. Steering uses the index left by the previous frame, and
		// the index is advanced afterwards.
		if(BaseController.c.status!=GameStatusEnum.gamePlaying)
			return;
		
		if(this.indexInRoutePath==-1)
			return ;
		
		
		followRoute();
		updateRouteIndexes();
		
	}
	
	
	
	
	// if start obj can see end obj
	public static bool linearVisbility(Vector3 strat,Vector3 dest, ObjGameBase startObj, ObjGameBase endObj)
	{
		// Uses the bullet layer mask; true when no collider blocks the segment.
		Collider blocker = VisibilityHelp.isVisibile(
			strat,dest, 
				startObj,
				endObj,
				0,ObjGameBase.BulletVisbilityLayerMask,false
				);
		
		return blocker==null;
	}
	
	// cuts path edges if they fall near or beside or behind 
	public static int removeEdgesFromRouteToTarget(
		int indexInRoutePath,
		BoundsGraph.FindRoute routeToDestActual,
		ObjGameBase startObj,
		ObjGameBase endObj)
	{
		// Tries the point 3 ahead, then 2, then 1, and returns the step count of the first one in
		// sight. At the last element it checks the target itself. For example, index 2 of 6 checks
		// pathPoints[5] first. The index is a value parameter, so callers must add the returned
		// count themselves.
		Vector3 from = startObj.ctransform.position;
		int i=indexInRoutePath;
		
		int n=routeToDestActual.nPathElements;
		
		if(i<n)
		{
			
			bool lovis;
			if(i+3<n)
			{
			Vector3 to = routeToDestActual.pathPoints[indexInRoutePath+3];
			
			lovis = 
				AircraftRouteDataBase.linearVisbility(from,to,startObj,endObj);
			
			if(lovis)
			{
				print("s3");
				indexInRoutePath+=3;
				return 3;
				
			}
			}
			if(i+2<n)
			{
			Vector3 to = routeToDestActual.pathPoints[indexInRoutePath+2];
			
			lovis = 
				AircraftRouteDataBase.linearVisbility(from,to,startObj,endObj);
			
			if(lovis)
			{
				print("s2");
				indexInRoutePath+=2;
				return 2;
				
			}
			}
			if(i+1<n)
			{
			Vector3 to = routeToDestActual.pathPoints[indexInRoutePath+1];
			
			lovis = 
				AircraftRouteDataBase.linearVisbility(from,to,startObj,endObj);
			
			if(lovis)
			{
				print("s1");
				indexInRoutePath+=1;
				return 1;
				
			}
			}
			if(i+1==n)
			{
				Vector3 to=endObj.ctransform.position;
				lovis = 
				AircraftRouteDataBase.linearVisbility(from,to,startObj,endObj);
			
			if(lovis)
			{
				print("s0");
				indexInRoutePath+=1;
				return 1;
				
			}
				
			}
		}
		
		return 0;
	}
}
