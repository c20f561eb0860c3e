/*
 * Steers an AI aircraft toward a target across the shared bounds graph. It either flies straight
 * at the target while it is in sight, follows a planned path of bounds edges, or hands control to
 * a sibling AircraftRandomRoute to wander for a timed spell. calculateRoute plans into a spare
 * FindRoute and makes it live only once following it succeeds. A speed step at the end of Update
 * keeps a chase distance.
 */
using UnityEngine;


public class AirCraftRouteToDest : AircraftRouteDataBase 
	,TargetMachineI
{
	public TargetController targetController;
	
	public float noise=0.11f;
	public int seed=5;
	
	public ObjGameBase _target;

	[HideInInspector]
	public Vector3 dest;
	
	[HideInInspector]
	public BoundsNode destNode;
	[HideInInspector]
	private AircraftRandomRoute randomRoute;
	
	
	[HideInInspector]
	public BoundsGraph.FindRoute routeToDestActual_temp;
	
	RouteTurnData hDist=new RouteTurnData();
	
	public bool wasDirect=false;
	public bool toDebug;
	
	/// <summary>
	/// True while a target was assigned through the setter. It lets Update notice _target turning
	/// null without the setter, so wandering can be restarted.
	/// </summary>
	bool wasTarget=false;
	
	public float tm;
	
	
	#region TargetMachine
	public ObjGameBase target
	{
		get
		{
			return this._target;
		}
		// A null value restarts wandering from randomRoute's own seed, and a non-null one stops it
		// so this component steers. randomRoute must already be set by Awake.
		set
		{
			if(value==null)
			{
				randomRoute.enabled=true;
				randomRoute.calculateRandomRoute(randomRoute.seed);
			}
			else
				randomRoute.enabled=false;
			
			
			this.targetController.target=value;
			this._target=value;
			if(this._target!=null)
				wasTarget=true;
			else 
				wasTarget=false;
		}
	}
	/// <summary>
	/// Time.time until which wandering continues, and 0 means no timer. The starting -1 keeps the
	/// too-slow check in Update from firing until something sets it to 0.
	/// </summary>
	public float increaseDistance=-1;
	public bool can_increaseDistance=true;
	
	
	
	#endregion

	public void Awake()
	{
		randomRoute=GetComponentInChildren<AircraftRandomRoute>();
		
		this.ctransform=this.transform;


	}
	public void Start()
	{
		base.Start();
		
		this.randomRoute.Start();
		routeToDestActual_temp=new BoundsGraph.FindRoute(this.boundsGraph);
		// Both branches run the setter so randomRoute.enabled and targetController match the
		// initial target. With a target, routeToDestActual is also replaced by a fresh empty
		// route.
		if(this._target!=null)
		{
			this.target=this._target;
			
			
			this.routeToDestActual=new BoundsGraph.FindRoute(this.boundsGraph);
		}
		else {
			this.target=this._target;
		}
	}
	
	bool wasAvoiding=false;
	
	int increaseDistanceCount;
	public void Update () {
		
		
		tm=Time.time;
		
		
		Vector3 vel = this.ctransform.rigidbody.velocity;
		float vellength=vel.magnitude;	
		
		
		
		
		// Nearly stopped with no timer: wander for 5 seconds. The now non-zero timer keeps this
		// branch from firing again.
		if(vellength<3 && this.increaseDistance==0)
		{
			this.randomRoute.enabled=true;
			
			this.randomRoute.calculateRandomRoute(this.randomRoute.seed);
			this.increaseDistance=Time.time+5;
			if(this.toDebug)
			{
				print("too slow");
			}
			return;
		}
		
		
		
		
		if(this.aircraft==null)
			return;		
		
		
		
		// no target: while not wandering, an AI plane flies the route it was handed (the race's course)
		if(this._target==null)
		{
			// A set wasTarget means _target went null without the setter, so calling the setter
			// with null starts wandering and clears the flag.
			if(wasTarget)
				this.target=null;
			else if(!randomRoute.enabled && aircraft.aircraftController.input==null)
				base.Update();
			return;
		}
		
		
		
		
		// While the wander timer runs, return and leave steering to randomRoute. Once it expires,
		// a target more than 15 units away gets a new plan with an 80-degree limit, and a closer
		// one extends the timer by 5 seconds.
		if(this.can_increaseDistance)
		{
			if(this.increaseDistance>0)
			{
				if(this.increaseDistance<tm)
				{
					
					
					float ds=Vector3.Distance(this.ctransform.position,
						_target.ctransform.position);
					if(ds>15)
					{
						if(this.toDebug)
							print("no more random");
						bool wasOk=this.calculateRoute(this.routeToDestActual,80,true);
						
						if(!wasOk)
						{
							return ;
						}
					}
					else {
						this.increaseDistance=tm+5;
						return;
					}
				}
				else {
					return;
				}
			}
		}
		else {
			this.increaseDistance=0;
		}
		
		dest = this._target.ctransform.position;
		
		// Replans with a 110-degree limit only when the target has entered a different bounds
		// node. A null lookup keeps the old route.
		BoundsNode db=this.boundsGraph.findContainingBoundsNode(destNode,dest);
		if(db==null)
		{
			if(this.toDebug)
			{
				print("null dest node");
			}
		}
		else 
			if(this.destNode!=db)
		{
			this.destNode=db;
			bool wasOk=this.calculateRoute(this.routeToDestActual,110,false);
			
			if(!wasOk)
			{
				return ;
			}
		}
		
		this.aircraft.dest = this.dest;
		
		this.routeToDestActual.s = this.ctransform.position; this.routeToDestActual.e = dest;
		
		// check for visibility
		Collider blocker = VisibilityHelp.isVisibile(this.ctransform.position,dest,gBase,_target,0,ObjGameBase.BulletVisbilityLayerMask,false);
		
		bool toMoveThroughLineOfSight=false;
		
		if(blocker==null)
		{
			float angle=Vector3.Angle(ctransform.forward,dest-this.ctransform.position);
			
			
			// if ahead or slow
			if(Mathf.Abs(angle)<90 || vellength<10)
			{
				toMoveThroughLineOfSight=true;
				wasDirect=true;
				
				this.routeToDestActual.nPathElements=-1;
				
				
			
				
				base.Update();
			}
			else {
				// if too near to the goal, compute an artificial nav route
				if(this.indexInRoutePath>=this.routeToDestActual.nPathElements)
				{
					// Target visible but behind while moving fast: once the path is used up, plan
					// again with a looser 140-degree limit.
					bool wasOk=this.calculateRoute(this.routeToDestActual,140,false);
					if(toDebug)
					{
						print("too near for direct "+wasOk);
					}
					
					if(!wasOk)
					{
						return ;
					}
				}
			}
			
		}
		else {
			if(wasDirect)
			{
				wasDirect=false;
				this.calculateRoute(this.routeToDestActual,140,false);
				
			}
		}
		
		
		if(!toMoveThroughLineOfSight)
		{
			
			if(toDebug)
				this.routeToDestActual.drawRoute(Color.magenta,this.ctransform.position,indexInRoutePath);
			
			
			// check only one edge
			
			if(this.indexInRoutePath<this.routeToDestActual.nPathElements)
			{
				BoundsEdge be=this.routeToDestActual.path[this.indexInRoutePath];
				// After the aircraft has left the current edge's start node, that edge's point is
				// tested for line of sight. If it is blocked, the path is dropped and replanned at
				// 110 degrees.
				if(be.start!=this.currentNode)
				{
					Vector3 nn=routeToDestActual.pathPoints[this.indexInRoutePath];
					
					
					Collider cp;
						cp=VisibilityHelp.isVisibile(ctransform.position,nn,
							this.gBase,this._target);
						
						if(cp!=null)
						{
							this.routeToDestActual.nPathElements=-1;
							this.calculateRoute(this.routeToDestActual,110,false);
						}
				}
			}
			else {
				if(this.toDebug)
				{
					Debug.LogError("No data in path");
				}
			}
			
			
			base.Update();
		}
		
		// speed related to distance
		this.hDist.routeToPoint_rotationAtTheStart(
			this.ctransform.position,vel,
				this._target.ctransform.position,
				this._target.ctransform.rigidbody.velocity,
				this.aircraft.aircraftController.angSpeed,
				this.ctransform.rigidbody.velocity.magnitude);
		
		
		float fdistance = hDist.calculateDistanceForRouteTurnData();
		float distance = fdistance;
		
		Vector3 relvel=this.ctransform.rigidbody.velocity-
			this._target.ctransform.rigidbody.velocity;
		
		float speedTarget = this._target.ctransform.rigidbody.velocity.magnitude;
		
		float actualSpeed = relvel.magnitude;
		
		
		actualSpeed = Mathf.Clamp(actualSpeed,
			0,aircraft.aircraftController.maxCartSpeed);
		
		
		float border = 8,farBorder=40;
		// The turn distance is clamped to 8..40 and mapped to coeff 0..1. For example, 24 gives
		// (24-8)/32 = 0.5.
		distance = Mathf.Clamp(distance,border,farBorder);
		float coeff = (distance-border)/(farBorder-border);
		
		
		
		float angleDiff=Vector3.Angle(hDist.finalDir,this._target.ctransform.rigidbody.velocity);
		
		
		// A slow target (<10) gets 10 up to 75% of top speed. A target whose velocity is far from
		// finalDir gets top speed, and an aligned one gets its speed+10 up to top speed. For
		// example, target 20, top 60, coeff 0.5 gives Lerp(30,60,0.5) = 45.
		float speedMe=0;
		float maxAvoidDistance=0;
		// try to stay near the target
		if(speedTarget<10)
		{
			farBorder=40;
			
			speedMe = Mathf.Lerp(10,aircraft.aircraftController.maxCartSpeed*0.75f,coeff);
			maxAvoidDistance=12;
			
		}
		else if(angleDiff>90)
		{
			speedMe = (aircraft.aircraftController.maxCartSpeed);
			maxAvoidDistance=16;
		}
		else if(angleDiff>30)
		{
			speedMe = (aircraft.aircraftController.maxCartSpeed);
			maxAvoidDistance=8;
		}
			
		else {
			
			maxAvoidDistance=6;
			
			speedMe = Mathf.Lerp(speedTarget+10,aircraft.aircraftController.maxCartSpeed,coeff);
			
		}
		
		
		
		
		
		if(fdistance<maxAvoidDistance || fdistance<5)
		{
			// Too close: aim 3 units off the target along the aircraft's up, built from its
			// forward and world up, instead of at the target.
			Quaternion mef=Quaternion.LookRotation(this.ctransform.forward,Vector3.up);
			
			Vector3 fleeOffeset=mef*new Vector3(0,3,0);
			
			this.aircraft.routeToTargetSimple(routeToDestActual.e+fleeOffeset,this.currentNode);
			wasAvoiding=true;
			increaseDistanceCount=0;
		}
		else {
			
			
			// On leaving avoidance, a target slower than 13 triggers 6 seconds of wandering. The
			// new random route is followed at once and regenerated if following fails.
			if(wasAvoiding)
			{
				if(speedTarget<13)
				{
					if(this.toDebug)
					{
						print("random because too near");
					}
					this.increaseDistance=tm+6;
					this.randomRoute.enabled=true;
					
	
					this.randomRoute.calculateRandomRoute(this.randomRoute.seed);
					if(!followRoute())
					{
						if(toDebug)
						print("NO!!!");
						this.randomRoute.calculateRandomRoute(this.randomRoute.seed);
					}
					
					increaseDistanceCount=0;
				}
				
				wasAvoiding=false;
			}
			else if(hDist.requiredRadius>hDist.circleRadius*1.5f)
			{
				// The needed turn radius exceeds 1.5 times the achievable one. After more than 30
				// such frames the aircraft wanders for 4 seconds, and each frame with a feasible
				// turn removes 2, floored at 0.
				increaseDistanceCount++;
				
				if(toDebug)
				{
					print("increasing "+increaseDistanceCount);
				}
				if(increaseDistanceCount>30)
				{
					if(toDebug)
					{
						print("too increases");
					}
					this.increaseDistance=tm+4;
					this.randomRoute.enabled=true;
					
	
					this.randomRoute.calculateRandomRoute(this.randomRoute.seed);
					increaseDistanceCount=0;
				}
			}	
			else 
			{
				this.increaseDistanceCount-=2;
			}
		}
		
		
		if(increaseDistanceCount<0)
			increaseDistanceCount=0;
		
		
		// Brakes only when speedInc is not negative and the wanted speed is below the relative
		// speed, not the absolute one.
		if(aircraft.aircraftController.speedInc>=0)
			if(speedMe<actualSpeed)
		{
			aircraft.aircraftController.handleSpeedInc(this.ctransform.rigidbody.velocity.magnitude,
				-1);
			if(this.toDebug)
			{
				print("Slowing "+actualSpeed+" "+speedMe);
			}
		}
	}
	
	
	
	
	/// <summary>
	/// A null current node fails with no side effects. Other failures set a 5-second timer, and all
	/// but the wasRandom one also start wandering. True means the route was found and its first
	/// steering step succeeded.
	/// </summary>
	private bool calculateRoute(BoundsGraph.FindRoute f,float maxDegree,bool wasRandom)
	{
		
		this.aircraft.currentNode=this.boundsGraph.findContainingBoundsNode(this.aircraft.currentNode,
			ctransform.position);
		
		if(this.aircraft.currentNode==null)
		{
			return false;
		}
		
		
		// consider we are already near 
		if(this.aircraft.currentNode==destNode)
		{
			if(Mathf.Abs(Vector3.Angle(ctransform.forward,this._target.ctransform.position-ctransform.position))>90)
			{
				this.randomRoute.enabled=true;
			
				this.randomRoute.calculateRandomRoute(this.randomRoute.seed);
				this.increaseDistance=Time.time+5;
				return false;
			}
		}
		
		bool found=BoundsGraph.c.routeToDestPathArc(
			this.routeToDestActual_temp,
			ctransform.position,ctransform.forward,
			this.aircraft.currentNode,
			this._target.ctransform.position,destNode,
			maxDegree);
		
		// The buffers are swapped so the new route becomes live and the old object becomes the
		// next scratch buffer. The index then resets and wandering stops.
		if(found && followRoute(routeToDestActual_temp,0))
		{
			
			BoundsGraph.FindRoute frouteToDestActual
				=this.routeToDestActual_temp;
					
			this.routeToDestActual_temp=this.routeToDestActual;
					
			this.routeToDestActual=frouteToDestActual;
			
			this.indexInRoutePath=0;
			
			
			this.randomRoute.enabled=false;
			this.increaseDistance=0;
		
			return true;
		}
		else {
			if(wasRandom)
			{
				if(this.toDebug)
				{
					print("continue with old routej");
				}
				
				this.increaseDistance=Time.time+5;
				return false;
				
			}
			
			
			
			if(this.toDebug)
			{
				print("No route to obj");
			}
			
			this.randomRoute.enabled=true;
			
			this.randomRoute.calculateRandomRoute(this.randomRoute.seed);
			this.increaseDistance=Time.time+5;
			return false;
		}
	}
}
