/*
 * Runs a race of several aircraft through a chain of gates laid along a random route through a
 * BoundsGraph. Start, a coroutine, picks a seeded start node and route, builds a scaled gate for
 * each path element and a polyline for the route line, and places the aircraft. It then wires
 * network input and waits until the game status becomes playing. Each frame Update ranks the
 * aircraft by progress, colours the next two gates, detects gate crossings with short rays from
 * each previous position, applies penalties and catch-up speeds, and redraws the visible part of
 * the route. checkTermination slows aircraft that arrive and, once aircraft 0 stops, shows the
 * result and loads the Intro level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class Controller : MonoBehaviour {
	public bool toDebug= false;
	
	/// <summary>
	/// Static handle to the running controller. Start assigns it only after its early exits, so it
	/// stays null when there are no aircraft.
	/// </summary>
	public static Controller c;
	public BoundsGraph bg;
	
	public AirCraftRouteToDest[] aircrafts;
	public Vector3[] startPositions;
	public bool useKeyboard=true;
	
	
	public const int obstacleLayer=8;
	public const int aircraftLayer=9;
	
	AirCraftRouteToDest aircraftMain;
	public Transform target;
	public Transform cubePrefabr;
	public Transform doorPrefabr;
	
	public Transform doorCrossingEffect;
	
	public Transform[] doors;
	
	public RouteRenderer routeRenderer;
	
	public RouteRenderer routeIndicator;
	
	public CustomLineRenderer routeIndicator2;
	
	public Transform routeIndicator2_background;
	
	public Transform particleSpeed;
	public float particleSpeedDistance;
	
	public Transform screenObj2dInfoPrefabr;
		
	/// <summary>
	/// On-screen labels for the other aircraft. Index 0 is never filled, because the player's own
	/// ship gets no label.
	/// </summary>
	public ObjBoundSceenInfo2d[] screenObjInfo;
	
	
	
	/// <summary>
	/// Route index of the node each aircraft is in, filled by calculatePositions.
	/// </summary>
	int[] nodePositions;
	/// <summary>
	/// The ranking: entry k holds the index of the aircraft in place k, so entry 0 is the leader.
	/// </summary>
	int[] aircraftPositions;
	
	public Material trasparentAircraftMat;
	
	/// <summary>
	/// Progress score per aircraft that the ranking is sorted by; see calculatePositions.
	/// </summary>
	public float[] distinaceFromStart;
	Color greyColor=new Color(0.3f,0.3f,0.3f);
	
	BoundsGraph.FindRoute routeToDestActual;
	
	/// <summary>
	/// Per aircraft and gate, set true by checkPassedDoors when that gate is crossed.
	/// </summary>
	[HideInInspector]
	public bool[,] passedDoors;
	
	
	/// <summary>
	/// Per aircraft, the index of the next gate it must cross; checkPassedDoors advances it by 1, 2
	/// or 3.
	/// </summary>
	[HideInInspector]
	public int[] old_indexInRoutePath;
	
	/// <summary>
	/// Each aircraft's position at the previous check, used as the base of the crossing ray.
	/// </summary>
	[HideInInspector]
	public Vector3[] old_positions;
	
	public TargetIndicator dirIndicator1; 
	public TargetIndicator dirIndicator2;
	
	public Transform endIndicator;
	
	
	
	
	/// <summary>
	/// Set once the end sequence starts, so later checkTermination calls return at once.
	/// </summary>
	bool terminatedGlobal=false;
	public GUIAElement info;
	/// <summary>
	/// Index of the first aircraft to reach endIdx, -1 until then; it decides which result message
	/// is shown.
	/// </summary>
	[HideInInspector]
	public int firstArrivedAircraft=-1;
	
	/// <summary>
	/// Gate index that counts as the finish, four before the last path element; gates from here on
	/// are hidden.
	/// </summary>
	public int endIdx;
	/// <summary>
	/// Next gate for aircraft 0, copied from old_indexInRoutePath[0] on each Update.
	/// </summary>
	[HideInInspector]
	public int incomingDoorIdx;
	
	
	public bool toPrintRoute=true;
	
	public static bool isPractice=false;
	public ArrowIndicator arrowInd;
	
	[HideInInspector]
	public ObjBoundSceenInfo2d distanceIndicator;
	/// <summary>
	/// Maps each path element's start node to its route index, so an aircraft's current node can be
	/// placed along the route.
	/// </summary>
	DictNodePosition dictNodePosition=new DictNodePosition();
	public int seed;
	
	
	/// <summary>
	/// When non-negative it overrides seed in Start, so the same value reproduces the same
	/// start-node choice.
	/// </summary>
	public static int seedExternal=-1;
	/// <summary>
	/// Seconds of penalty left per aircraft; while positive, its top speed is cut by 8.
	/// </summary>
	float[] penaltyTime;
	/// <summary>
	/// Top speed per aircraft after the difficulty cut; penalties and catch-up changes start from
	/// this base each frame.
	/// </summary>
	float[] originalSpeed;
	float[] origAngSpeed;
	
	 
	/// <summary>
	/// Places every aircraft around the start node of path element idxPosition, turned to face the
	/// gate at that index. startPositions[i] is a local offset turned by the same rotation, so the
	/// formation keeps its shape whatever the gate's direction; startPositions needs at least as
	/// many entries as aircrafts. Each aircraft gets its own copy of the route with its own noise
	/// added. In practice mode every aircraft except the first is deactivated.
	/// </summary>
	void setInitialAricrafPositions (int idxPosition)
	{
		BoundsNode point=routeToDestActual.path[idxPosition].start;
			
		Vector3 direction=doors[idxPosition].renderer.bounds.center-point.b.center;
		
		Quaternion rot=Quaternion.FromToRotation (Vector3.forward,direction);
		
		
		
		for (int i=0;i<aircrafts.Length;i++){
			
			aircrafts[i].transform.position=point.b.center+ rot*startPositions[i];
			aircrafts[i].transform.rotation=rot;
			aircrafts[i].routeToDestActual=new BoundsGraph.FindRoute(bg);
			routeToDestActual.copyTo(aircrafts[i].routeToDestActual);
			aircrafts[i].routeToDestActual.addNoise(aircrafts[i].noise);
			// Aircraft with an aircraft component stop their random wandering, are sent to the
			// main route's end and begin at the given gate index.
			if (aircrafts[i].aircraft!=null){
				aircrafts[i].routeToDestActual=aircrafts[i].routeToDestActual;
				aircrafts[i].GetComponentInChildren<AircraftRandomRoute>().enabled=false;
				aircrafts[i].dest=aircraftMain.routeToDestActual.e;
				aircrafts[i].indexInRoutePath=idxPosition;
			}
			if (isPractice && i!=0){
				aircrafts[i].gameObject.SetActiveRecursively(false);
			}
		}
		
	}
	
	
	/// <summary>
	/// Cumulative distance along points from the first point, used as each route vertex's texture
	/// coordinate so the texture spreads by length rather than by vertex.
	/// </summary>
	float[] uvsx;
	/// <summary>
	/// Number of entries in points that the route line uses.
	/// </summary>
	int iPoints=0;
	/// <summary>
	/// The route polyline: the start node's centre, then five points for each gate up to endIdx.
	/// </summary>
	Vector3[] points;
	
	/// <summary>
	/// Shows the part of the route around gate idx: a window of the route line, the gates within
	/// six of idx, and a mini map of the next gates.
	/// </summary>
	void  showRoute (int idx)
	{
		int nEl=6;
		int i=0;
		
		
		
		routeRenderer.init();	
		
		
        
		
		// The line window starts five points per gate, six gates behind idx, and spans twelve
		// gates. Example: idx 10 gives d0 = 1+4*5 = 21 and dE = 81; idx 2 gives -19, which is
		// clamped to 0, and dE = 60.
		int d0=1+((idx-nEl)*5);
		if (d0<0){
			d0=0;
		}
		int dE=d0+ 2*nEl*5;
		
		// Near the end the window is pushed back so that it ends on the last point and still spans
		// as many points as the renderer holds.
		if (dE> iPoints){
			dE= iPoints;
			d0=dE-(routeRenderer.lr.m_Points.Count);
		}
		
		if (dE<0){
			dE=0;
		}
		
		routeRenderer.setVertices(points,d0,dE);
		i=0;
		// Only gates from idx-6 to idx+6 stay active.
		for (i=0;i<doors.Length;i++){
			if (i<idx-nEl){
				
				doors[i].gameObject.active=false;
				continue;
			}
			if (i>idx+nEl){
				
				doors[i].gameObject.active=false;
				continue;
			}
			doors[i].gameObject.active=true;
			
		}
		
		
		routeRenderer.lr.SetWidth(0.8f,0.8f);
		
		
		int vIdx=0;
		// Each line vertex has two UV entries, one per side of the strip, and both get the
		// distance value of their point.
		for (i=d0,vIdx=0;i<dE+1;i++,vIdx++){
			routeRenderer.lr.m_UVs[vIdx*2].x=routeRenderer.lr.m_UVs[vIdx*2+1].x=((uvsx[i]));
		}
		
		
		
		routeRenderer.lr.UpdateMesh(Camera.mainCamera);
		
		// The mini map shows the next five gates relative to the current one, scaled to 5% of
		// world size.
		int nEl2=5;
		if (idx+5>=doors.Length){
			// Near the end the mini map shows only the gates that are left.
			nEl2=doors.Length-idx;
			routeIndicator2.SetVertexCount(nEl2);
		}
		
		
		routeIndicator2.SetWidth(0.5f,0.3f);
		if (idx>0){
			
			for (i=0;i<nEl2;i++){
				routeIndicator2.SetPosition(i,(doors[i+idx].position-doors[0+idx].position)*0.05f);		
			}

		} else {
			// At the start the first vertex is the origin, and the following vertices are gates
			// measured from the route's first point.
			routeIndicator2.SetPosition(0,(points[0]-points[0]));
			for (i=0;i<nEl2;i++){
				routeIndicator2.SetPosition(i+1,((doors[i+idx].position-points[0])*.05f));	
			}
		}
		if (nEl2==4){
			
			routeIndicator2.SetPosition(i,(doors[i+idx-1].position-doors[0+idx].position)*0.05f);	
		}
		// The first four vertices fade from bright to dark green, all at alpha 0.5.
		routeIndicator2.SetColor(0,new Color(0,1f,0,0.5f));
		routeIndicator2.SetColor(1,new Color(0,0.8f,0,0.5f));
		routeIndicator2.SetColor(2,new Color(0,0.5f,0,0.5f));
		routeIndicator2.SetColor(3,new Color(0,0.2f,0,0.5f));
		
	}
	
    int currentPlayerIndex=-1;
	GameObject RouteIndicator2_toEnable;
	GameObject RouteIndicator2_background_toEnable;
	/// <summary>
	/// Builds the race before the first frame of play and then waits on the game status. Update
	/// stays idle until currentPlayerIndex is set near the end of this coroutine.
	/// </summary>
	IEnumerator Start () {
		RouteIndicator2_toEnable =GameObject.Find("RouteIndicator2");
		RouteIndicator2_background_toEnable=GameObject.Find("RouteIndicator2_background");
		useKeyboard=false;
		
		// Without aircraft nothing is set up, and Update stays idle.
		if (aircrafts==null){
			yield break;
		}
		if (aircrafts.Length==0){
			yield break;
		}
		
		GameObject go=GameObject.Find("/Controller/gameInfo/info");
		if (go!=null){
			info=go.GetComponent(typeof(GUIAElement))as GUIAElement;			
		}
		// In practice mode the countdown is marked finished at once, and the camera audio is
		// unmuted if sound is on. Otherwise the countdown effect runs alongside this coroutine.
		if (isPractice){
			if(CountDown.instance!=null){
				CountDown.instance.finished=true;
			}
			if (Camera.mainCamera.audio!=null && BaseController.c.soundActive){
				Camera.mainCamera.audio.mute=false;
			}
			
		} else {
			
			StartCoroutine(CountDown.instance.countDownEffect());
		}
			
		c=this;
		
		penaltyTime=new float[aircrafts.Length];
		
		aircraftMain=aircrafts[0];
		
		if (bg==null){
			bg=(BoundsGraph) gameObject.GetComponent(typeof(BoundsGraph));
		}
		
		bg.refreshData(null);
		routeToDestActual=new BoundsGraph.FindRoute(bg);	
		
		
		
		
		///
		/// Chose the starting Node
		///
		BoundsNode startNode=null;
		
		
		if (seedExternal>=0){
			seed=seedExternal;
		}
		// Seeding Unity's Random before drawing makes the start index reproducible for a given
		// seed.
		Random.seed=seed;
		while (true){
			
			
			// Scans all nodes in a cycle from a random index and takes the first one at least 39
			// units in every dimension. Example: with 10 nodes and start 7, the order is 7, 8, 9,
			// 0 and on to 6.
			int start=(int)(Random.value*bg.nodes.Length);
			int minSize=39;
			for (int i=0;i<bg.nodes.Length;i++){
				int index=(start+i)%(bg.nodes.Length);
				startNode= bg.nodes[index];
				Vector3 sz=startNode.b.size;
				if (sz.x<minSize || sz.y<minSize || sz.z<minSize   ){
					startNode=null;
					continue;
				}				
				break;
			}
			// If no node is large enough, the editor is paused and startNode stays null.
			if (startNode==null){
				Debug.Log("Node not found");
				Debug.Break();
			}
		
			bool res=bg.randomRoute(startNode.b.center,Vector3.zero,startNode,routeToDestActual,50,seed,null,null,null);
		
			// The loop repeats until randomRoute reports success.
			if (!res){
				print("not found");
				continue;
			}
			break;
		}
		
		
		/********************/
		/* Create route/indicators */
		/********************/
		
		
		if (toPrintRoute){
			routeToDestActual.printRoute();
		}
		
		// Eight slots per element are enough for the start point plus the five points each gate
		// adds.
		points=new Vector3[(routeToDestActual.nPathElements+1)*8];
		
		uvsx=new float[(routeToDestActual.nPathElements+1)*8];
		
		iPoints=0;
		
		Bounds b=doorPrefabr.renderer.bounds;
		
		doors=new Transform[routeToDestActual.nPathElements ];
		
		points[iPoints++]= routeToDestActual.nStart.b.center;
		
		// The last four path elements lie past the finish; they are tracked but not drawn.
		endIdx=routeToDestActual.nPathElements-4;
		dictNodePosition.Clear();
		Transform doorContainer=GameObject.Find("/Controller/doors").transform;
		
		
		// Each path element gets a gate prefab placed on its crossing area. The axis index of the
		// crossing bounds chooses the rotation and which local scale component stays 1, the gate's
		// thickness. fitBound sizes the gate to the crossing, and the fitted bounds then replace
		// the element's intersection, so crossing tests use the gate's own box.
		doors=new Transform[routeToDestActual.nPathElements ];
		for (int i=0;i<routeToDestActual.nPathElements;i++){
			dictNodePosition[routeToDestActual.path[i].start]=i;
			Transform t=(Transform) Instantiate(doorPrefabr);
			t.position=routeToDestActual.pathPoints[i+1];
			
			Bounds edge=routeToDestActual.path[i].intersection;
			
			int idx=BoundUtils.getPlainNormalCoordIndex(edge);
			
			Vector3 scale;
			if (idx==0){
				
				t.rotation=Quaternion.LookRotation(Vector3.right,Vector3.up);
				
				
				b=t.renderer.bounds;
				
				fitBound(ref b,out scale,edge);
				t.position=b.center;
				t.localScale=new Vector3(1f,scale.y,scale.z);
				
				routeToDestActual.path[i].intersection=b;
				
			} else if (idx==1){
				t.rotation=Quaternion.LookRotation(Vector3.up,Vector3.forward);
				b=t.renderer.bounds;
				
				fitBound(ref b,out scale,edge);
				t.position=b.center;
				t.localScale=new Vector3(scale.x,1f,scale.z);
				
				routeToDestActual.path[i].intersection=b;
				
			} else {    
				t.rotation=Quaternion.LookRotation(Vector3.forward,Vector3.up);
				b=t.renderer.bounds;
				
			
				fitBound(ref b,out scale,edge);
				t.position=b.center;
				t.localScale=new Vector3(scale.x,scale.y,1f);
				
				routeToDestActual.path[i].intersection=b;
			}
			
			t.parent=doorContainer;
			doors[i]=t;
			// Gates start inactive and grey; showRoute activates the ones near the player, and
			// Update colours the next two.
			doors[i].gameObject.active=false;
			doors[i].renderer.material.SetColor("_Emission",greyColor);
			
			
			// The approach point sits 5 units from the gate centre along the gate's axis, on the
			// side of the element's start node, so the line's last stretch runs along the gate's
			// normal.
			Vector3 pointDisplacementForRenderer=Vector3.zero;
			if (routeToDestActual.path[i].start.b.center[idx]<b.center[idx]){
				pointDisplacementForRenderer[idx]=-5f;
			} else {
				pointDisplacementForRenderer[idx]=5;
			}
			//embed line
			
			
			
			if (i<=endIdx){
				points[iPoints+2]=(b.center+pointDisplacementForRenderer);
				points[iPoints  ]=points[iPoints+2]*0.25f+points[iPoints-1]*0.75f;
				points[iPoints+1]=points[iPoints+2]*0.75f+points[iPoints-1]*0.25f;
				points[iPoints+3]=(b.center+points[iPoints+2])*0.5f;
				points[iPoints+4]=b.center;
				iPoints+=5;
			}
			
		}
		
		
		// The last gate's five points are left out of the count that the renderer and uvsx use.
		iPoints-=5;
		float hDistance=0;
		// Example: points 10 and then 20 units apart give uvsx values of 0, 10 and 30.
		for (int i=0;i<iPoints-1;i++){
			uvsx[i]=hDistance;
			hDistance+=Vector3.Distance(points[i],points[i+1]);
		}
		
		
		// Gates past the finish stay in the path for tracking but are never drawn.
		for (int i=endIdx;i<routeToDestActual.nPathElements;i++){
			doors[i].renderer.enabled=false;
			
			
			
		}
		
		
		setInitialAricrafPositions(0);
		
		// The finish marker sits on the last visible gate. If it faces back toward the gate before
		// it, it is turned 180 degrees.
		Transform tEnd=(Transform)Instantiate(endIndicator,doors[endIdx-1].position,doors[endIdx-1].rotation );
		
		Vector3 fDir=(doors[endIdx-2].position-doors[endIdx-1].position);
		if (Vector3.Dot(fDir,tEnd.forward)>0){
			tEnd.rotation=Quaternion.FromToRotation(tEnd.forward,-tEnd.forward )*tEnd.rotation;
		}
		routeToDestActual.smoothPath();
	
		
		/********************/	
		
		
		
		
		nodePositions=new int[aircrafts.Length];
		aircraftPositions=new int[aircrafts.Length];
		distinaceFromStart=new float[aircrafts.Length];
		////
		passedDoors=new bool[aircrafts.Length,routeToDestActual.nPathElements];
		
		old_indexInRoutePath=new int[aircrafts.Length];
		old_positions=new Vector3[aircrafts.Length];
		
		for (int i=0;i<aircrafts.Length;i++){
			old_indexInRoutePath[i]=0;
			old_positions[i]=Vector3.zero;
		}
		
		
		screenObjInfo=new ObjBoundSceenInfo2d[aircrafts.Length];
		// Labels are made only for aircraft 1 and up; those of inactive aircraft are switched off.
		for (int i=1;i<aircrafts.Length;i++){
			Transform t=(Transform) Instantiate(screenObj2dInfoPrefabr);	
			screenObjInfo[i]=((ObjBoundSceenInfo2d)t.GetComponent (typeof (ObjBoundSceenInfo2d)));
			screenObjInfo[i].target=aircrafts[i].transform.GetComponent<ObjGameBase>();
			if (!aircrafts[i].gameObject.active){
				screenObjInfo[i].gameObject.SetActiveRecursively(false);
			}
		}
		dirIndicator1.mainTransform=Camera.main.transform;
		dirIndicator2.mainTransform=Camera.main.transform;
		
		// The speed particles ride on aircraft 0, particleSpeedDistance ahead along its local z
		// axis.
		if (particleSpeed!=null){
			particleSpeed.parent=aircrafts[0].transform;
			particleSpeed.localPosition=new Vector3(0,0,particleSpeedDistance);
		}
		
		while (BaseController.c.status==GameStatusEnum.gameStarting){
			yield return 0;
		}
		// On a host or in local play, each filled player slot i drives aircraft i. A server sends
		// a buffered RPC so that clients joining later also receive it; a local game calls the
		// method directly.
		if (NetworkBase.instance.connectionType!= NetworkBase.ConnectionType.Client){
			
			for (int i=0;i<NetworkController.instance.players.Length;i++){
				if (NetworkController.instance.players[i]==null){
					continue;
				}
				if (NetworkBase.instance.connectionType== NetworkBase.ConnectionType.Server){
					NetworkController.instance.networkView.RPC("assignInput", RPCMode.AllBuffered, i ,aircrafts[i].networkView.viewID);
				} else {
					
					NetworkController.instance.assignInput(i ,aircrafts[i].networkView.viewID);
				}
			}
		}
		
		// Setting this index lets Update start running.
		currentPlayerIndex=NetworkController.instance.currentPlayerIndex;
		Renderer r=aircrafts[currentPlayerIndex].GetComponentInChildren <Renderer>();
		r.material=trasparentAircraftMat;
								
		Transform tInfo=(Transform) Instantiate(screenObj2dInfoPrefabr);	
		
		distanceIndicator=(ObjBoundSceenInfo2d)tInfo.GetComponent (typeof (ObjBoundSceenInfo2d));
		distanceIndicator.target=null;
		
		distanceIndicator.gameObject.active=false;
		
		// The status returns to gameStarting; meanwhile Update colours the gates but counts no
		// crossings.
		BaseController.c.status=GameStatusEnum.gameStarting;
		
		yield return 0;
		yield return 0;
		yield return 0;
		originalSpeed=new float[aircrafts.Length];
		origAngSpeed=new float[aircrafts.Length];
		// Difficulty "0" lowers each active aircraft's top speed by 15, "1" by 7 and any other
		// value by 2. The results become the base speeds.
		for (int i=0;i<origAngSpeed.Length;i++){
			if (!aircrafts[i].gameObject.active){
				continue;
			}
			if(IntroController.difficulty=="0"){
				aircrafts[i].aircraft.aircraftController.maxCartSpeed-=  15;


			}
			
			else if(IntroController.difficulty=="1"){
				aircrafts[i].aircraft.aircraftController.maxCartSpeed-=  7;


			}else{
				aircrafts[i].aircraft.aircraftController.maxCartSpeed-=  2;

			}
			originalSpeed[i]=aircrafts[i].aircraft.aircraftController.maxCartSpeed;
			origAngSpeed[i]=aircrafts[i].aircraft.aircraftController.angSpeed;
		}
		
		
		
		
		
		
		routeIndicator2.SetVertexCount(5);
		
		showRoute(aircrafts[0].indexInRoutePath);
		print (aircrafts[0].indexInRoutePath);
		
		// With no CountDown object the status is switched to playing here; otherwise this waits
		// until it becomes gamePlaying.
		GameObject cd=GameObject.Find("/Controller/CountDown");
		if (cd==null){
			BaseController.c.status=GameStatusEnum.gamePlaying;
		}
		while (BaseController.c.status!=GameStatusEnum.gamePlaying){
			yield return 0;
		}
		
	}
	
	
	/// <summary>
	/// Scores each aircraft's progress and sorts aircraftPositions by it, highest first. Score =
	/// the route index of the current node times 5000, plus the distance along the line from the
	/// previous gate to this one. Example: node index 3 and 12 units past gate 2 give 15012.
	/// Inactive aircraft, those with no node and those in the first node get -1e11 and rank last.
	/// An aircraft whose node is not on the route keeps its last score.
	/// </summary>
	void calculatePositions ()
	{
		int j;
		for (int i=0;i<aircrafts.Length;i++){
			aircraftPositions[i]=i;
			if (!aircrafts[i].gameObject.active){
				
				distinaceFromStart[i]=-1e11f;
				continue;
			}
			if (aircrafts[i].aircraft.currentNode==null){
				
				distinaceFromStart[i]=-1e11f;
				continue;
			}
			if (dictNodePosition.ContainsKey(aircrafts[i].aircraft.currentNode)){
				int indexNode=dictNodePosition[aircrafts[i].aircraft.currentNode];
				nodePositions[i]=indexNode;
				if (indexNode==0){
					distinaceFromStart[i]=-1e11f;
					continue;
				}
				Vector3 d=doors[indexNode].position-doors[indexNode-1].position;
				Vector3 proj=Vector3.Project(aircrafts[i].aircraft.ctransform.position-doors[indexNode-1].position,d);
			
				distinaceFromStart[i]=(nodePositions[i]*5000)+proj.magnitude;
			}
			
			
			
		}
		int actualBigger=0;
		// Selection sort: each pass finds the highest score among the remaining entries and swaps
		// it into place i. On ties the earlier entry stays first.
		for (int i=0;i<aircrafts.Length-1;i++){
			actualBigger=aircraftPositions[i];
			int indexToSwap=i;
			for (j=i+1;j<aircrafts.Length;j++){
				int compareIdx=aircraftPositions[j];
				if (distinaceFromStart[actualBigger]<distinaceFromStart[compareIdx]){
					actualBigger=compareIdx;
					indexToSwap=j;
				}
			}
			int tt=aircraftPositions[indexToSwap];
			aircraftPositions[indexToSwap]=aircraftPositions[i];
			aircraftPositions[i]=tt;
		}
		for (int i=0;i<aircrafts.Length;i++){
			if (toDebug){
				print(distinaceFromStart[i]);
			}
		}
		
		
	}
	/// <summary>
	/// For each active aircraft, tests the next gate, then the one after, then the one after that;
	/// each test uses the index as already advanced in this call. Crossing the next gate advances
	/// by one. The later tests advance by two or three, which means gates were skipped, so they
	/// show a floating notice and add 5 seconds of penalty at most once per call. Returns true if
	/// any aircraft advanced.
	/// </summary>
	bool checkPassedDoors()
	{
		int i;
		bool res=false;
		for (i=0;i<aircrafts.Length;i++){
			if (!aircrafts[i].gameObject.active){
				continue;
			}
			Transform t=null;
			if (old_indexInRoutePath[i]<routeToDestActual.nPathElements){
				if (checkDoorIntersection(i,old_indexInRoutePath[i])){
					passedDoors[i,old_indexInRoutePath[i]]=true;
					old_indexInRoutePath[i]++;
					
					res=true;
				}
			}
			if (old_indexInRoutePath[i]<routeToDestActual.nPathElements-1){
				if (checkDoorIntersection(i,old_indexInRoutePath[i]+1)){
					passedDoors[i,old_indexInRoutePath[i]+1]=true;
					old_indexInRoutePath[i]+=2;
					t=(Transform)Instantiate( BaseController.c.movingUpInfoPrefabr,old_positions[i],Quaternion.identity);
					res=true;
				}
			}
			if (old_indexInRoutePath[i]<routeToDestActual.nPathElements-2){
				if (checkDoorIntersection(i,old_indexInRoutePath[i]+2)){
					passedDoors[i,old_indexInRoutePath[i]+2]=true;
					old_indexInRoutePath[i]+=3;
					t=(Transform)Instantiate( BaseController.c.movingUpInfoPrefabr,old_positions[i],Quaternion.identity);
					res=true;
				}
			}
			if (t!=null){
				InPlayMovingUpInfo inPlayMovingUpInfo=t.GetComponent<InPlayMovingUpInfo>();
				inPlayMovingUpInfo.text="--- 5 secs of penaltie! ---";
				penaltyTime[i]+=5;
			}
			// Stored after the tests, so the next call's ray covers this frame's movement.
			old_positions[i]=aircrafts[i].aircraft.ctransform.position;
		}
		// Resets each active aircraft's speeds to the stored bases, minus 8 top speed while
		// penalty remains, and counts the penalty down by frame time.
		for (i=0;i<penaltyTime.Length;i++){
			if (!aircrafts[i].gameObject.active){
				continue;
			}
			aircrafts[i].aircraft.aircraftController.angSpeed=origAngSpeed[i];
			aircrafts[i].aircraft.aircraftController.maxCartSpeed=originalSpeed[i];;
			if (penaltyTime[i]>0){
				aircrafts[i].aircraft.aircraftController.maxCartSpeed=originalSpeed[i]-8;;
				
				penaltyTime[i]-=Time.deltaTime;
				if (penaltyTime[i]<=0){
					aircrafts[i].aircraft.aircraftController.maxCartSpeed=originalSpeed[i];;
					
					penaltyTime[i]=0;
				}
			}
		}
		
		return res;
		
	}
	
	/// <summary>
	/// Casts a ray along the last frame's movement d, starting two steps of d behind the previous
	/// position, against the gate's bounds. Unity normalises the ray direction, so the distance is
	/// in world units, and only hits between 0 and 4 units count. Example: at 1 unit per frame,
	/// hits from 2 units behind to 2 units ahead of the old position count.
	/// </summary>
	bool checkDoorIntersection (int aricraftIdx,int idxToTest)
	{
		Vector3 d=aircrafts[aricraftIdx].aircraft.ctransform.position-old_positions[aricraftIdx];
		Ray r=new Ray (old_positions[aricraftIdx]-d-d,d);
		
		float distance;
		bool res=routeToDestActual.path[idxToTest].intersection.IntersectRay(r,out distance);
		if (res){
			if (0<distance&& distance<4f){
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Mutes sounds and shows the message. It waits at least 2 seconds and until the box is closed,
	/// then one more second, before loading the Intro level.
	/// </summary>
	IEnumerator gameTermination(string message)
	{
		
		
		
		BaseController.c.setAllSoundsStatusTemporary(false);
		yield return StartStopTime.WaitForSeconds(.1f);
		
		
		
		MsgBox.showStatic(message,true,0,true);
		yield return StartStopTime.WaitForSeconds(2);
		while (MsgBox.instance.showing){
			yield return 0;
		}
		yield return StartStopTime.WaitForSeconds(1);
		
	
		Application.LoadLevel("Intro");
		
		
		
		
	}
	/// <summary>
	/// An aircraft has arrived once its index reaches endIdx: incomingDoorIdx for aircraft 0,
	/// indexInRoutePath for the others. Each frame an arrived aircraft loses 30% of its top speed
	/// and 10% of its velocity, until its speed is below 1; then it is stopped and its controls are
	/// disabled.
	/// </summary>
	void checkTermination(){
		if (terminatedGlobal){
			return;
		}
		
		bool res=true;
					
		for (int i=0;i<aircrafts.Length;i++){
				if (!aircrafts[i].gameObject.active){
					continue;
				}
				if (i!=0){
					if (aircrafts[i].indexInRoutePath<endIdx){
						continue;
					}
				} else {
					if (incomingDoorIdx<endIdx){
						continue;
					}
				}
				if (firstArrivedAircraft==-1){
					print (Time.time+" "+firstArrivedAircraft+" "+i);
					firstArrivedAircraft=i;
				}
				
				
				// While aircraft 0 is active, checkPassedDoors restores the top speed every frame,
				// so the 0.7 factor applies to the base each time, while the 0.9 velocity damping
				// compounds. Example: a speed of 20 drops below 1 after 29 frames.
				aircrafts[i].aircraft.aircraftController.maxCartSpeed*=0.7f;
				aircrafts[i].rigidbody.velocity=aircrafts[i].rigidbody.velocity*0.9f;
				if (aircrafts[i].rigidbody.velocity.magnitude<1){
						(aircrafts[i].aircraft).enabled=false;
						aircrafts[i].rigidbody.velocity=Vector3.zero;
						aircrafts[i].aircraft.aircraftController.maxCartSpeed=0;
						(aircrafts[i].aircraft.aircraftController).enabled=false;
						
						 
				}
				
			}
			if (incomingDoorIdx>=endIdx){
				res=true;
				
			}
		
		if (res == true){
			
			
			// The race ends only when aircraft 0 was stopped by the loop above. This is tested in
			// the same call because the next frame's checkPassedDoors restores its top speed.
			if (aircrafts[0].aircraft.aircraftController.maxCartSpeed==0){
				for ( int i=0;i<aircrafts.Length;i++){
					if (!aircrafts[i].gameObject.active){
						continue;
					}
					aircrafts[i].aircraft.aircraftController.maxCartSpeed=0;
				}
				
				string msg="";
				if (firstArrivedAircraft==0){
					if (isPractice==false){
						msg="Congratulation ! You are the first one.";
					} else {
						msg="Well done!";
					}
				} else {
					msg= "Sorry you loose";
				}
				
				dirIndicator1.gameObject.SetActiveRecursively(false);
				dirIndicator2.gameObject.SetActiveRecursively(false);
				terminatedGlobal=true;
				Screen.showCursor=true;
				 Screen.lockCursor = false;
				
				
				 BaseController.c.status=GameStatusEnum.gameShowingEnd;
				StartCoroutine(gameTermination(msg));
			}
			
		}
		
	}	
	
	
	/// <summary>
	/// Reads three PlayerPrefs toggles each frame: "0" hides the speed particles, the direction
	/// indicators, or the mini map with its background, and any other value shows them. Each object
	/// is switched only when its state differs.
	/// </summary>
	public void checkOption()
	{
		string status=PlayerPrefs.GetString("PARTICLES");
		
		
		if (status=="0"){
			if (particleSpeed.gameObject.active){
				particleSpeed.gameObject.SetActiveRecursively(false);
			}
		} else {
			if (!particleSpeed.gameObject.active){
				particleSpeed.gameObject.SetActiveRecursively(true);
			}
		}
		
		status=PlayerPrefs.GetString("INDICATORS");
		if (status=="0"){
			if (dirIndicator1.gameObject.active){
				dirIndicator1.gameObject.SetActiveRecursively(false);
				dirIndicator2.gameObject.SetActiveRecursively(false);
			}
		} else {
			if (!dirIndicator1.gameObject.active){
				dirIndicator1.gameObject.SetActiveRecursively(true);
				dirIndicator2.gameObject.SetActiveRecursively(true);
				
			}
		}
		
		
		status=PlayerPrefs.GetString("MAPPREVIEW");
		if (status=="0"){
			if (RouteIndicator2_toEnable.active){
				RouteIndicator2_toEnable.SetActiveRecursively(false);
				RouteIndicator2_background_toEnable.SetActiveRecursively(false);
			}
		} else {
			if (!RouteIndicator2_toEnable.active){
				RouteIndicator2_toEnable.SetActiveRecursively(true);
				RouteIndicator2_background_toEnable.SetActiveRecursively(true);
				
			}
		}
	}
	
	/// <summary>
	/// Does nothing until Start has set currentPlayerIndex.
	/// </summary>
	void Update () {
		if (currentPlayerIndex==-1){
			return;
		}
		
		calculatePositions();
		checkOption();
		// Aircraft 0's place in the ranking, counted from 0 and shown counted from 1.
		int mainAircraftPlace= System.Array.IndexOf(aircraftPositions,0);
		
		// The mini map is held 25 units ahead of the camera, 8 below and 15 to the right; its
		// background sits 10 units further ahead, turned with the camera.
		Vector3 targetPos=Camera.main.camera.transform.position+ Camera.main.transform.forward*25+
				Camera.main.transform.up*-8+
				Camera.main.transform.right*15;
		routeIndicator2.transform.position= targetPos;
		routeIndicator2_background.position= targetPos+Camera.main.transform.forward*10;
		
		routeIndicator2_background.transform.rotation= Camera.main.transform.rotation;
		
		
		info.text="Position: "+(mainAircraftPlace+1)+"\n";
		info.text+="Penality: "+System.Math.Round(penaltyTime[currentPlayerIndex],2);;
		
		// Last frame's two gates go back to grey before incomingDoorIdx moves; then the new next
		// gate turns green and the one after it red.
		doors[incomingDoorIdx].renderer.material.SetColor("_Emission",greyColor);
		doors[incomingDoorIdx+1].renderer.material.SetColor("_Emission",greyColor);
		
		if (aircrafts[0].gameObject.active){
					incomingDoorIdx=old_indexInRoutePath[0];
					
					doors[incomingDoorIdx].renderer.material.SetColor("_Emission",Color.green);
					doors[incomingDoorIdx+1].renderer.material.SetColor("_Emission",Color.red);
					
					doorCrossingEffect.position=doors[incomingDoorIdx].position;
					doorCrossingEffect.rotation=	 doors[incomingDoorIdx].rotation;
					
					dirIndicator1.destination=doors[incomingDoorIdx].position;
					dirIndicator2.destination=doors[incomingDoorIdx+1].position;
					// During gameStarting the gates and indicators follow the player, but no
					// crossings are counted.
					if (BaseController.c.status==GameStatusEnum.gameStarting){
						return;
					}
					bool re=checkPassedDoors();
					if (re){
						showRoute(old_indexInRoutePath[0]);
					}
				
					checkTermination();
					
			} else {
				incomingDoorIdx=0;
			}
		for (int i=1;i<aircrafts.Length;i++){
			if (!screenObjInfo[i].gameObject.active){
				continue;
			}
			if (screenObjInfo[i].gui==null){
				print("null");
			}
			screenObjInfo[i].gui.text="Ship n. "+i;
			// Catch-up: when aircraft 0 leads, every other ship gets +6 top speed and +0.8
			// turning; otherwise -4 and -0.3. While aircraft 0 is active, these are offsets from
			// the bases that checkPassedDoors restored earlier in the same frame.
			if (aircraftPositions[0]==0){
					aircrafts[i].aircraft.aircraftController.maxCartSpeed+=6;
					
					
					aircrafts[i].aircraft.aircraftController.angSpeed+=0.8f;
				} else {
					aircrafts[i].aircraft.aircraftController.maxCartSpeed-=4;
					
					
					
					aircrafts[i].aircraft.aircraftController.angSpeed-=0.3f;
				}
			
		}
			
		
		
		arrowInd.targetPosition=routeToDestActual.pathPoints[incomingDoorIdx];
		
		// Distance between the next two gates, shown only when the indicator is active; Start
		// leaves it inactive.
		float dist=(doors[incomingDoorIdx].position-doors[incomingDoorIdx+1].position).magnitude;
		if (distanceIndicator.gameObject.active){
			distanceIndicator.gui.text="Distance:\n"+System.Math.Round(dist,2);
			distanceIndicator.gui.height=40;
			distanceIndicator.gui.color=(Color.red);
		}	
		
		
	}
}
