/*
 * Wanders an AI aircraft along random routes through the bounds graph. calculateRandomRoute builds
 * a fresh route from the current position and heading, and retries with no heading if that fails.
 * Update extends the route when few edges remain and rebuilds it when the aircraft strays from the
 * current edge's start node. FixedUpdate steers along the route while the game is playing and no
 * player input is set.
 */
using System;

using UnityEngine;


public class AircraftRandomRoute : AircraftRouteDataBase
{
	public float noise=0.11f;
	public int seed=5;
	
	public void Start()
	{
		base.Start();
		this.calculateRandomRoute(this.seed) ;
	}
	public void calculateRandomRoute(int seed)
	{
		Vector3 s=this.ctransform.position;
		
		Vector3 fdir=this.ctransform.forward;
		
		// Reseeds the global UnityEngine.Random state shared by every caller.
		UnityEngine.Random.seed=seed;
		
		this.currentNode=this.boundsGraph.findContainingBoundsNode(this.currentNode,s);
		bool found=this.boundsGraph.randomRoute(s,fdir,currentNode,this.routeToDestActual,
				12,seed);
		
		if(!found)
		{
			this.boundsGraph.randomRoute(s,Vector3.zero,currentNode,this.routeToDestActual,
				12,seed);
		}
	}
	
	public void Update () {
		if(this.aircraft==null)
			return;
		
		if(this.boundsGraph==null)
			return ;
		
		updateRouteIndexes();
		
		
		bool found;
		if(this.indexInRoutePath>=this.routeToDestActual.nPathElements-5)
		{
			// The current edge and the next two are passed along, and the index restarts at 0 on
			// the new route.
			found=this.boundsGraph.randomRoute(this.ctransform.position,this.ctransform.forward,this.currentNode,this.routeToDestActual,
				12,-1,this.routeToDestActual.path[this.indexInRoutePath],
					this.routeToDestActual.path[this.indexInRoutePath+1],
					this.routeToDestActual.path[this.indexInRoutePath+2]);
			if(!found)
			{
				this.boundsGraph.randomRoute(this.ctransform.position,Vector3.zero,this.currentNode,this.routeToDestActual,
				12,-1,this.routeToDestActual.path[this.indexInRoutePath],
					this.routeToDestActual.path[this.indexInRoutePath+1],
					this.routeToDestActual.path[this.indexInRoutePath+2]);
			}
			this.indexInRoutePath=0;
			print(ctransform.name+" recalculating");
		}
		
		this.currentNode = this.boundsGraph.findContainingBoundsNode(this.currentNode,
			this.ctransform.position);
		
		// The aircraft is off the expected node, so the route is rebuilt from scratch without
		// carried edges.
		if(this.currentNode!=this.routeToDestActual.path[this.indexInRoutePath].start)
		{
			found=this.boundsGraph.randomRoute(this.ctransform.position,this.ctransform.forward,this.currentNode,this.routeToDestActual,
				12,-1);
			if(!found)
			{
				this.boundsGraph.randomRoute(this.ctransform.position,Vector3.zero,this.currentNode,this.routeToDestActual,
				12,-1);
			}
			
			this.indexInRoutePath=0;
			
		}
		
			base.Update();
	}
	
	private void FixedUpdate()
	{
		if(BaseController.c.status!=GameStatusEnum.gamePlaying)
			return ;
		
		if(this.aircraft.aircraftController.input!=null)
			return ;
		
		if(this.routeToDestActual==null)
			return;
		
		
		if(this.boundsGraph==null)
			return ;
		
		// A.I only manouvre
		if(this.aircraft.aircraftController.input==null)
		{	
			this.followRoute();
			
		}
		
			
	}
}
