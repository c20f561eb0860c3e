using UnityEngine;


/// <summary>
/// Guides a missile along a straight region route, extending it as the target changes region.
/// </summary>
public class MissileGuide : AircraftRouteDataBase,TargetMachineI
{
	public ObjGameBase _target;
	
	
	public Vector3 lastOkPOsition;
	
	
	public bool wasVisible=true;
	
	#region TargetMachine
	public ObjGameBase target
	{
		get
		{
			return this._target;
		}
		set
		{
			this._target=value;
		}
	}
	
	#endregion
	
	
	public void Start()
	{
		
		base.Start();
	
		BoundsNode startNode=boundsGraph.findContainingBoundsNode(null,this.transform.position);	
		BoundsNode endNode=boundsGraph.findContainingBoundsNode(null,this._target.ctransform.position);
		
		this.boundsGraph.linearRouteToPoint(this.transform.position,startNode,
			_target.ctransform.position,endNode,routeToDestActual);
		
		this.routeToDestActual.drawRoute(Color.red,null,false);
		
		this.lastOkPOsition=this._target.ctransform.position;
		
		
		
		this.gBase = this.GetComponentInChildren<ObjGameBase>();
	}
	
	
	bool ruouteFree(Vector3 d,ObjGameBase target)
	{
		
		Collider blocker;
		
		blocker=VisibilityHelp.isVisibile(
			this.ctransform.position,target.ctransform.position, 
				gBase,
				target,
				0,ObjGameBase.BulletVisbilityLayerMask,false
				);
			
		
		return blocker==null;
	}
	
	// find a track over the atlas and move towards the target that is represented by 
	// a vector
	void Update () {
	
		// nowhere to go
		if(this.target==null)
		{
			return ;
		}
		
		this.routeToDestActual.drawRoute(Color.white,null,false);
		
		this.updateRouteIndexes();
		
		int n;
		
		BoundsNode atDest=null;
		
		if(this.routeToDestActual.nPathElements!=0)
		{
			atDest = this.routeToDestActual.path[this.routeToDestActual.nPathElements-1].dest;
		}
		else 
		{
			atDest = this.currentNode;
		}
			
		BoundsNode destThere = this.boundsGraph.findContainingBoundsNode(
		atDest,
			this.target.ctransform.position);
		
		// When the target enters a neighbouring region of the route's end, one edge to it is
		// appended. Non-neighbours are not appended.
		if(destThere!=atDest)
		{
			for(n=0;n<atDest.e.Length;n++)
			{
				if(atDest.e[n].dest==destThere)
				{
					break;
				}
			}
			// create a new edge from the last destination
			// to the wanted one
			if(n<atDest.e.Length)
			{
					this.routeToDestActual.path[this.routeToDestActual.nPathElements]=
					atDest.e[n];
					this.routeToDestActual.path[this.routeToDestActual.nPathElements].dest=
					atDest.e[n].dest;
					this.routeToDestActual.pathPoints[this.routeToDestActual.nPathElements]=
					this.target.ctransform.position;
				this.routeToDestActual.nPathElements++;
			}
			else {
				print("Not adding");
			}
		}
		
		
		int pointsSkipped=0;
		
		// remove edges
		if(indexInRoutePath<this.routeToDestActual.nPathElements)
			pointsSkipped=removeEdgesFromRouteToTarget(this.indexInRoutePath,this.routeToDestActual,
				this.gBase,
				this.target);
		else {
			bool vis =linearVisbility(this.ctransform.position,this.target.ctransform.position,
				this.gBase,
				this._target);
			
			// Past the path end with the target hidden, step back one point to return to the
			// route, if it has one.
			if(!vis && this.indexInRoutePath>0)
			{
				this.indexInRoutePath--;
			}
		}
		
		if(pointsSkipped>0)
		{
			print("removing");
		}
		
		indexInRoutePath+=pointsSkipped;
		// recover target
		if(indexInRoutePath<this.routeToDestActual.nPathElements)
		{
			// we are near to the edge goal, find out the next,but the goal node is far then we should
			// always check if it is free
			Vector3 p=this.routeToDestActual.pathPoints[this.indexInRoutePath];
			// A point is passed only once the missile is within 5 units of it and the target is
			// visible.
			if( ( this.ctransform.position-p).magnitude
				<5 
				&& 
				this.ruouteFree(this.ctransform.position, 
				target)
				)
			{
				indexInRoutePath++;
			}
			this.aircraft.routeToTargetSimple(p,this.currentNode);
			
		}
		else {
			this.lastOkPOsition=this.target.ctransform.position;
			this.aircraft.routeToTargetSimple(this.lastOkPOsition,this.currentNode);
		}
	}
}
