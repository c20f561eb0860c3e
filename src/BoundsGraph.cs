/*
 * Builds and queries a navigation graph over axis-aligned free space: each node is an empty box,
 * and each edge is the flat face two touching boxes share. Nodes come either from a list of bounds
 * or from BoundsFinder, which is fed busy blocks taken from a character grid or from renderer
 * bounds. buildEdges then links the nodes, and refreshData rebuilds the Bounds values from the
 * serialized min/max fields. Point lookups through findContainingBoundsNode feed several route
 * builders: an exhaustive depth-limited search, a branch-and-bound search, a random walk, a
 * straight-line walk and a walk driven by a next-hop table. Each builder writes its result into a
 * FindRoute as parallel arrays of edges and points, and smoothPath then pulls those points onto
 * the edge faces. The static field c is set in Awake and read by routeToDestPathArc.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

public class BoundsGraph : MonoBehaviour
{
	/// <summary>
	/// On an intersection, an axis whose extent is at or below this value counts as flat rather
	/// than as a real dimension; buildEdges and reduceEdgeBounds both use it.
	/// </summary>
	private const float edgeTollerance = 0.001f;
	/// <summary>
	/// Set by the first instance that runs Awake; a second instance only logs an error and leaves c
	/// pointing at the first.
	/// </summary>
	public static BoundsGraph c;
	
	public Vector3 min;
	public Vector3 max;
	/// <summary>
	/// When built by buildFromEmptyBounds, nodes[i].id equals i, so code that holds an id
	/// (routeToDestPathArc, FindRouteFast arrays) indexes this array directly.
	/// </summary>
	public BoundsNode[] nodes;
	/// <summary>
	/// buildFromString sets env from the grid, buildFromTransforms grows whatever env already
	/// holds, and calculateEnv replaces it with the union of all nodes.
	/// </summary>
	public Bounds env;
	public BoundsList busyBounds;
	
	public BoundsGraph(IEnumerable<Bounds> bs){
		buildFromEmptyBounds(bs);
	}
	
	/// <summary>
	/// nodes must already hold data here, for example serialized from an earlier build, because
	/// refreshData iterates it.
	/// </summary>
	public void Awake(){
		if (c == null){
			c = this;
		}
		else {
			Debug.LogError("2 BoundsGraph");
		}
		refreshData(null);
	}
	
	/// <summary>
	/// Ids are assigned from 0 in enumeration order, so each id matches the array index, and
	/// idString is just the id. The previous nodes array and all edges are replaced.
	/// </summary>
	public void buildFromEmptyBounds(IEnumerable<Bounds> emptyBounds){
		List<BoundsNode> l = new List<BoundsNode>();
		int id = 0;
		foreach(Bounds b in emptyBounds){
			BoundsNode n = ScriptableObject.CreateInstance<BoundsNode>();
			n.b = b;
			n.min = b.min;
			n.max = b.max;
			n.id = id++;
			n.idString = n.id + "";
			l.Add(n);
		}
		nodes = l.ToArray();
		buildEdges();
	}
	
	/// <summary>
	/// Same as the Bounds overload, but idString also keeps the candidate's origin id; for example,
	/// node 3 built from candidate 17 gets "3_17".
	/// </summary>
	public void buildFromEmptyBounds(IEnumerable<BoundsFinder.BoundCandidate> emptyBounds){
		List<BoundsNode> l = new List<BoundsNode>();
		int id = 0;
		foreach(BoundsFinder.BoundCandidate c in emptyBounds){
			BoundsNode n = ScriptableObject.CreateInstance<BoundsNode>();
			n.b = c.b;
			n.min = c.b.min;
			n.max = c.b.max;
			n.id = id++;
			n.idString = n.id + "_" + c.origId;
			l.Add(n);
		}
		nodes = l.ToArray();
		buildEdges();
	}

	/// <summary>
	/// The min/max fields are the stored form: the Bounds on nodes and edges are rebuilt from them,
	/// then env is recomputed and every edge is checked against its start node. The parameter is
	/// not read.
	/// </summary>
	public void refreshData(GameObject busyBoundsEl = null){
		foreach(BoundsNode n in nodes){
			n.b.min = n.min;
			n.b.max = n.max;
			if (n.e == null){
				continue;
			}
			foreach(BoundsEdge e in n.e){
				e.intersection.min = e.min;
				e.intersection.max = e.max;
			}
		}
		calculateEnv();
		checkEdges();
	}
	
	/// <summary>
	/// Each size component is rounded to an int before multiplying; the cast to long on the first
	/// factor makes the whole product long. For example, size (10.4, 3.6, 2.2) adds 10*4*2 = 80.
	/// </summary>
	public long calculateVolumeNodes(){
		long v = 0;
		foreach(BoundsNode n in nodes){
			Vector3 e = n.b.size;
			v += (long)Mathf.RoundToInt(e.x) * Mathf.RoundToInt(e.y) * Mathf.RoundToInt(e.z);
		}
		return v;
	}
	
	// Edges towards lower indexes reuse the intersection already computed by the other node
	public void buildEdges(){
		// Creates a directed edge list per node: an edge n1->n2 exists only when the boxes share a
		// face of real size in exactly two axes.
		int n = nodes.Length;
		for(int i = 0; i < n; i++){
			List<BoundsEdge> l = new List<BoundsEdge>();
			BoundsEdge e;
			BoundsNode n1 = nodes[i];
			for(int j = 0; j < n; j++){
				BoundsNode n2 = nodes[j];
				if (i == j) continue;
				// Because i ascends, nodes[j] with j < i already got its edge array in this pass,
				// so the reverse edge can be looked up and its intersection reused; both
				// directions then carry the same face.
				if (i > j){
					int ii = n2.getIndexEdge(n1);
					if (ii >= 0){
						e = ScriptableObject.CreateInstance<BoundsEdge>();;
						e.start = n1;
						e.dest = n2;
						e.intersection = n2.e[ii].intersection;
						e.min = e.intersection.min;
						e.max = e.intersection.max;
						l.Add(e);
					}
				}
				else {
					// A tolerance of 0.01 lets boxes that only touch count as intersecting, which
					// yields the zero-thickness faces that edges need.
					if (!BoundUtils.intersectWithTollerance(n1.b, n2.b, 0.01f)) continue;
					
					// Now they intersect and if they interact on 2D set the new detected limits
					Bounds b = BoundUtils.intersection(n1.b, n2.b);
					
					// Counts real axes. An axis with extent above 0.001 but below 2 (width under
					// 4) rejects the pair as too narrow to pass. Example: boxes sharing the plane
					// x = 10 and overlapping in y 0..8 and z 0..6 give extents (0, 4, 3), so
					// noDimension is 2 and the edge is kept; an overlap in z of only 0..3 (extent
					// 1.5) skips the pair.
					int noDimension = 0;
					if (b.extents.x > BoundsGraph.edgeTollerance){
						if (b.extents.x < 2)
							continue;
						noDimension++;
					}
					if (b.extents.y > BoundsGraph.edgeTollerance){
						if (b.extents.y < 2)
							continue;
						noDimension++;
					}
					if (b.extents.z > BoundsGraph.edgeTollerance){
						if (b.extents.z < 2)
							continue;
						noDimension++;
					}
					// Fewer than two real axes means the boxes meet only along a line or at a
					// point.
					if (noDimension < 2)
						continue;
						
					// Three real axes means the boxes overlap in volume; this pair is logged, the
					// editor is paused, and no edge is made.
					if (noDimension == 3){
						Debug.Log("an edge whose intersection has 3 dimensions (" + n1.idString + ", " + n2.idString + ")");
						Debug.Break();
						continue;
					}
					
					e = ScriptableObject.CreateInstance<BoundsEdge>();
					e.start = n1;
					e.dest = n2;
					// The flat axis is given a thickness of 0.0001 so the stored face has non-zero
					// size instead of zero.
					Vector3 s = b.size;
					if (s.x < 0.0001f)
						s.x = 0.0001f;
					if (s.y < 0.0001f)
						s.y = 0.0001f;
					if (s.z < 0.0001f)
						s.z = 0.0001f;
					b.size = s;
					e.intersection = b;
					e.min = e.intersection.min;
					e.max = e.intersection.max;
					l.Add(e);
				}
			}
			n1.e = l.ToArray();
		}
	}
	
	public BoundsNode getNodeById(int id){
		foreach(BoundsNode n in nodes)
			if (n.id == id)
				return n;
		return null;
	}
	
	/// <summary>
	/// Callers must pass the ids of two adjacent nodes, because the index from getIndexEdge is used
	/// unchecked.
	/// </summary>
	public BoundsEdge getEdgeByNodes(int idStart, int idStop){
		BoundsNode ns = getNodeById(idStart);
		BoundsNode nd = getNodeById(idStop);
		int ii = ns.getIndexEdge(nd);
		return ns.e[ii];
	}
	
	/// <summary>
	/// For each busy box whose intersection with b BoundUtils reports as one-dimensional, each axis
	/// of b is shrunk by reduction at whichever end that intersection starts or stops at exactly.
	/// Example: b spans x 0..10, and a busy box touching it at x = 10 gives inters.min.x == 10, so
	/// max.x becomes 10 - reduction. The comparisons use exact float equality, and b is updated
	/// inside the loop, so later busy boxes are compared against the already shrunk b.
	/// </summary>
	public Bounds reduceBoundsIfFoundIntersection(BoundsList busyBounds, Bounds b, float reduction){
		 foreach(Bounds eb in busyBounds){
			if (!BoundUtils.intersect(eb, b)) continue;
			
			Bounds inters = BoundUtils.intersection(eb, b);
			
			if (BoundUtils.returnNumberOfDimesion(inters) != 1) continue;
			
			Vector3 maxV = b.max;
			Vector3 minV = b.min;
			
			if (b.extents.x > 0){
				if (inters.min.x == maxV.x)
					maxV.x -= reduction;
				if (inters.max.x == minV.x)
					minV.x += reduction;
			}
			if (b.extents.y > 0){
				if (inters.min.y == maxV.y)
					maxV.y -= reduction;
				if (inters.max.y == minV.y)
					minV.y += reduction;
			}
			if (b.extents.z > 0){
				if (inters.min.z == maxV.z){
					maxV.z -= reduction;
 				}
				if (inters.max.z == minV.z){
					minV.z += reduction;
				}
			}
			b.max = maxV;
			b.min = minV;
		}
		return b;
	}
	
	/// <summary>
	/// Shrinks both ends of every non-flat axis and leaves the flat axis alone. Example: a face
	/// flat in x, with y 0..8 and z 0..6 and reduction 1, becomes y 1..7 and z 1..5.
	/// </summary>
	public Bounds reduceEdgeBounds(Bounds b, float reduction){
		Vector3 maxV = b.max;
		Vector3 minV = b.min;
		if (b.extents.x > BoundsGraph.edgeTollerance){
			maxV.x -= reduction;
			minV.x += reduction;
		}
		if (b.extents.y > BoundsGraph.edgeTollerance){
			maxV.y -= reduction;
			minV.y += reduction;
		}
		if (b.extents.z > BoundsGraph.edgeTollerance){
			maxV.z -= reduction;
			minV.z += reduction;
		}
		b.max = maxV;
		b.min = minV;
		return b;
	}
	
	/// <summary>
	/// Applies the same inset to the min/max fields of every directed edge, treating axes wider
	/// than 0.1 as real, then rebuilds the intersection from the fields. Each direction has its own
	/// fields, so the face of a pair is shrunk once per edge object.
	/// </summary>
	public void checkEdgeIntersectionFields(BoundsList busyBounds, float reduction){
		foreach(BoundsEdge e in allEdges()){
			Vector3 inters = e.max - e.min;
			if (inters.x > 0.1f){
				e.min.x += reduction;
				e.max.x -= reduction;
			}
			if (inters.y > 0.1f){
				e.min.y += reduction;
				e.max.y -= reduction;
			}
			if (inters.z > 0.1f){
				e.min.z += reduction;
				e.max.z -= reduction;
			}
			e.intersection = BoundUtils.MM(e.min, e.max);
		}
	}
	
	/// <summary>
	/// First aims from the driver toward the face of e2; if no point is found there, the driver's
	/// own direction is kept. It then requires that the face of e1 be reachable along that aim, and
	/// logs and pauses the editor when it is not.
	/// </summary>
	public static void calculateTurnData(Vector3 driverPos, Vector3 driverDir, BoundsEdge e1, BoundsEdge e2, int a){
		Vector3 nextPoint;
		bool found, inside;
		
		found = BoundUtils.nearestPointOn2DBound(out nextPoint, out inside, driverPos, driverDir, e2.intersection);
		Vector3 d;
		if (!found){
			d = driverDir;
			nextPoint = driverPos;
		}
		else {
			d = nextPoint - driverPos;
		}
		found = BoundUtils.nearestPointOn2DBound(out nextPoint, out inside, driverPos, d, e1.intersection);
		if (!found){
			Debug.Log("No allowed direction " + driverPos + " " + driverDir + " " + e1.intersection + " " + e2.intersection);
			Debug.Break();
		}
	}

	/// <summary>
	/// Treats p as a cube with side tollerance. It tests the hinted node first, then that node's
	/// neighbours, then every node in array order, and returns the first box the cube touches or
	/// null.
	/// </summary>
	public BoundsNode findContainingBoundsNode(BoundsNode old, Vector3 p, float tollerance){
		Bounds existsInit = new Bounds(p, new Vector3(tollerance, tollerance, tollerance));
		// No current Node was given, check in all nodes
		if (old == null){
			foreach(BoundsNode node in nodes){
				if (BoundUtils.intersect(node.b, existsInit))
					return node;
			}
			return null;
		}
		if (BoundUtils.intersect(old.b, existsInit))
			return old;
			
		// It's not this node, check in all connected nodes (more probable to find it)
		foreach(BoundsEdge e in old.e){
			if (BoundUtils.intersect(e.dest.b, existsInit))
				return e.dest;
		}
		
		// Not found, now check inside all other nodes
		return findContainingBoundsNode(null, p, tollerance);		
	}
	
	/// <summary>
	/// Returns the hinted node when p lies in no box, so the result is null only if old is null and
	/// nothing contains p.
	/// </summary>
	public BoundsNode findContainingBoundsNodeSafe(BoundsNode old, Vector3 p){
		BoundsNode b = old;
		b = findContainingBoundsNode(old, p);
		if (b == null)
			b = old;
		return b;
	}
	
	/// <summary>
	/// A point on a shared face lies in both boxes, so the search order decides the result: the
	/// hinted node wins over its neighbours, and neighbours win over the full scan.
	/// </summary>
	public BoundsNode findContainingBoundsNode(BoundsNode old, Vector3 p){
		// No current Node was given, check in all nodes
		if (old == null){
			foreach(BoundsNode node in nodes){
				if (node.b.Contains(p))
					return node;
			}
			return null;
		}
		if (old.b.Contains(p))
			return old;
			
		// It's not this node, check in all connected nodes (more probable to find it)
		foreach(BoundsEdge e in old.e){
			if (e.dest.b.Contains(p))
				return e.dest;
		}
		
		// Not found, now check inside all other nodes
		return findContainingBoundsNode(null, p);		
	}
	
	/// <summary>
	/// Requires a hint; after the hint and its neighbours it still falls back to the full scan.
	/// </summary>
	public BoundsNode findContainingBoundsNodeLimited(BoundsNode old, Vector3 p){
		if (old == null){
			Debug.Log("The old node must have a value");
			Debug.Break();
			return null;
		}
		if (old.b.Contains(p))
			return old;
			
		// It's not this node, check in all connected nodes (more probable to find it)
		foreach(BoundsEdge e in old.e){
			if (e.dest.b.Contains(p))
				return e.dest;
		}
		
		return findContainingBoundsNode(null, p);
	}

	/// <summary>
	/// Returns the index of the first point that lies in no node, or -1 if all do; old stays the
	/// hint for every point.
	/// </summary>
	public int checkIfPointsInsideNodesLimited(BoundsNode old, Vector3[] v){
		for(int i = 0; i < v.Length; i++){
			if (findContainingBoundsNodeLimited(old, v[i]) == null)
				return i;
		}
		return -1;
	
	}
	
	/// <summary>
	/// Each '*' becomes a dxyz cube on the ground layer, and rows are reversed so the first string
	/// is at the highest z. Example: with two rows and dxyz 10, character 1 of row 0 spans x
	/// 10..20, z 10..20. Bounds.Expand adds incrementBusyBlock to the full size, so each side grows
	/// by half of it.
	/// </summary>
	public BoundsList buildFromString(string[] str, int dxyz, float incrementBusyBlock = 0){
		BoundsList bsBusy = new BoundsList();
		BoundsList busyOriginal = new BoundsList();
		
		Vector3 fat = new Vector3(incrementBusyBlock, incrementBusyBlock, incrementBusyBlock);
		for(int i = 0; i < str.Length; i++){
			int ii = str.Length - i - 1;
			for(int j = 0; j < str[i].Length; j++){
				char c = str[i][j];
				if (c != '*')
					continue;
				
				Bounds b = new Bounds();
				b.SetMinMax(new Vector3(j*dxyz, 0, ii*dxyz), new Vector3(j*dxyz + dxyz, dxyz, ii*dxyz + dxyz));
				Bounds b2 = b;
				b2.Expand(fat);
				bsBusy.Add(b2);
				busyOriginal.Add(b2);
			}
		}
		// The grid width comes from the first row. The four Expand calls grow env's size by four
		// times incrementBusyBlock before BoundsFinder fills it.
		env = BoundUtils.MM(Vector3.zero, new Vector3(str[0].Length*dxyz, dxyz, str.Length*dxyz));
		env.Expand(fat);
		env.Expand(fat);
		env.Expand(fat);
		env.Expand(fat);
		BoundsFinder bf = new BoundsFinder(bsBusy);
		bf.createEmptyBoundFromBusyBoundsFast(1.0f, env);
		// calculateEnv then replaces env with the union of the new nodes, so the padded grid box
		// only bounds the BoundsFinder search.
		buildFromEmptyBounds(bf.emptyBounds);
		calculateEnv();
		return busyOriginal;
	}
		
	/// <summary>
	/// Transforms without a renderer are skipped. env is grown with the unexpanded renderer bounds
	/// and is not reset first, so it keeps any earlier extent.
	/// </summary>
	public BoundsList buildFromTransforms(Transform[] ts, int dxyz, float incrementBusyBlock = 0){
		BoundsList bsBusy = new BoundsList();
		BoundsList busyOriginal = new BoundsList();
		
		// Create busy Bounds from transforms
		Vector3 fat = new Vector3(incrementBusyBlock, incrementBusyBlock, incrementBusyBlock);
		for(int i = 0; i < ts.Length; i++){
			
			if (ts[i].renderer == null)
				continue;
			Bounds b = ts[i].renderer.bounds;
			Bounds b2 = b;
			
			b2.Expand(fat);
			bsBusy.Add(b2);
			busyOriginal.Add(b2);
			
			env.Encapsulate(b.min);
			env.Encapsulate(b.max);
		}
		
		// Create empty bounds from busy bounds
		BoundsFinder bf = new BoundsFinder(bsBusy);

		bf.createEmptyBoundFromBusyBoundsFast(1.0f, env);
		buildFromEmptyBounds(bf.emptyBounds);
		bsBusy = new BoundsList(busyOriginal);
		return busyOriginal;
	}
	
	/// <summary>
	/// localPosition and localScale are set before parenting; because assigning transform.parent
	/// keeps the world pose, each cube ends up at b.center and b.size in world space.
	/// </summary>
	public void createBusyBoundsAsCubes(Transform parent, IEnumerable<Bounds> busyBounds){
		int i = 0;
		foreach(Bounds b in busyBounds){
			GameObject go1 = GameObject.CreatePrimitive(PrimitiveType.Cube);
			go1.transform.localPosition = b.center;
			go1.transform.localScale = b.size;
			go1.transform.parent = parent;
			go1.transform.name = i.ToString();
			i++;
		}
	}
	
	/// <summary>
	/// Each node gets one copy of o placed at its centre and scaled to its size; with
	/// substituteColor it also gets a random opaque colour.
	/// </summary>
	public void createNodesAsObjects(Transform parent, Transform o, bool substituteColor, float alpha){
		foreach(BoundsNode n in nodes){
			Transform tr = (Transform) GameObject.Instantiate(o, n.b.center, Quaternion.identity);
			tr.parent = parent;
			tr.name = "node_" + n.idString;
			tr.localScale = n.b.size;
			if (substituteColor){
				tr.renderer.material.color = new Color(Random.value, Random.value, Random.value, 1.0f);
			}
		}
	}
	
	public void createBounds(Transform parent, Transform o, float boundDimension){
		// One object is created for each box that BoundUtils returns as the outer limit of env,
		// with boundDimension passed along.
		Bounds[] limits = BoundUtils.returnBoundsRepresentingExternalLimit(env, boundDimension);
		foreach(Bounds b in limits){
			Vector3 scale = b.size;
			Vector3 pos = b.center;
			Transform tr = (Transform) GameObject.Instantiate(o, pos, Quaternion.identity);
			tr.parent = parent;
			tr.name = "bound_";
			tr.localScale = scale;
		}
	}
	
	/// <summary>
	/// buildEdges creates both directions for each pair, so keeping only start.id &lt; dest.id
	/// yields each shared face once.
	/// </summary>
	public IEnumerable<BoundsEdge> edges(){
		foreach(BoundsNode n in nodes){
			foreach (BoundsEdge e in n.e){
				// Skip horizontal inverse
				if (e.start.id > e.dest.id) continue;
				yield return e;
			}
		}
	}
	
	/// <summary>
	/// Yields both directions of each pair; checkEdgeIntersectionFields relies on this to inset
	/// every edge object.
	/// </summary>
	public IEnumerable<BoundsEdge> allEdges(){
		foreach(BoundsNode n in nodes){
			foreach (BoundsEdge e in n.e){
				yield return e;
			}
		}
	
	}
	
	public void createEdgeAsObjects(Transform parent, Transform o, bool substituteColor){
		foreach(BoundsEdge e in edges()){
			Transform tr = (Transform) GameObject.Instantiate(o, e.intersection.center, Quaternion.identity);
			tr.parent = parent;
			tr.name = "e_" + e.start.id + "_" + e.dest.id;
			Vector3 s = e.intersection.size;
			// Edges from buildEdges already have a thickness of 0.0001; a face of exactly zero
			// size here is widened to 0.1 so it can be seen.
			if (s.x == 0)
				s.x = 0.1f;
			if (s.y == 0)
				s.y = 0.1f;
			if (s.z == 0)
				s.z = 0.1f;
			
			tr.localScale = s;
			if (substituteColor){
				// Errors from setting the renderer colour are swallowed, so a prefab without a
				// renderer still gets placed.
				try {
					tr.renderer.material.color = new Color(Random.value, Random.value, Random.value, 0.75f);
				}catch(System.Exception err){
				}
			}
		}
	}
	
	public void writeGraphAndRoute(FindRoute f, int dxyz, Bounds limits){
		Dictionary<int, int> routeMovement = new Dictionary<int, int>();
		if (f != null){
			foreach(BoundsEdge e in f.path){	
				if (e == null) continue;
				routeMovement[e.start.id] = e.dest.id;
			}
		}
		// The cell counts are sizes divided by dxyz and truncated, and sampling starts at the
		// world origin rather than at limits.min.
		int sx = (int) (limits.size.x / dxyz);
		int sy = (int) (limits.size.y / dxyz);
		int sz = (int) (limits.size.z / dxyz);
		
		WriteGraphBoundData[, ,] w1 = new WriteGraphBoundData[sz, sy, sx];
		
		for(int i = 0; i < sz; i++){
			for(int j = 0; j < sy; j++){
				for(int k = 0; k < sx; k++){
					// Samples the centre of each cell. Example: with dxyz 10, cell k=2, j=0, i=1
					// is tested at (25, 5, 15).
					Vector3 pos = new Vector3(k*dxyz, j*dxyz, i*dxyz);
					pos += new Vector3(dxyz, dxyz, dxyz)*0.5f;
					BoundsNode n1 = findContainingBoundsNode(null, pos);
					if (n1 != null){
						w1[i, j, k].type = 1;
						w1[i, j, k].data = n1.id;
					}
					else
						w1[i, j, k].type = 0;
				}
			}
		}
		
		// Prints from the highest z layer down, one line per y row, so the text matches the layout
		// read by buildFromString.
		for(int i = sz-1; i >= 0; i--){
			for(int j = 0; j < sy; j++){
				for(int k = 0; k < sx; k++){
					System.Console.Write(w1[i, j, k].write());
				}
				System.Console.WriteLine("|");
			}
		}
	}
	
	public void calculateEnv(){
		// Requires at least one node and a child named "Min" with a renderer, whose bounds are
		// added to the union.
		env = nodes[0].b;
		foreach(BoundsNode n in nodes){
			env.Encapsulate(n.b);
		}
		env.Encapsulate(transform.Find("Min").renderer.bounds);
		env.Encapsulate(transform.Find("Min").renderer.bounds);
	}
	
	public BoundsList nodesToBoundsList(){
		BoundsList l = new BoundsList();
		foreach(BoundsNode n in nodes){
			l.Add(n.b);
		}
		return l;
	}
	
	/// <summary>
	/// Checks that each edge's min and max corners lie inside its start node, within BoundUtils'
	/// tolerance; the first failure prints the node box and the corner, pauses the editor and stops
	/// the check.
	/// </summary>
	public void checkEdges(){
		foreach(BoundsNode n in nodes){
			foreach(BoundsEdge e in n.e){
				if (!BoundUtils.containsTollerance(n.b, e.min)){
					BoundUtils.printMM(n.b);
					Debug.Log(e.min);
					Debug.Break();
					return;
				}
				if (!BoundUtils.containsTollerance(n.b, e.max)){
					BoundUtils.printMM(n.b);
					Debug.Log(e.max);
					Debug.Break();
					return;
				}
			}
		}
	}
	
	// Returns the next node with at most one side having edges
	public int findNextChamber(int currentNode){
		// A negative index is clamped so the scan starts at node 0. The first node with at most
		// one side having edges also moves the main camera to its centre; if none is found, 0 is
		// returned.
		if (currentNode < 0)
			currentNode = -1;
		int i = currentNode+1;
		for(; i < nodes.Length; i++){
			int a = nodes[i].getNumberOfSidesWithEdge();
			if (a > 1) continue;
			Camera.main.transform.position = nodes[i].b.center;
			break;
		}
		if (i == nodes.Length){
			Debug.Log("No more chmbers");
			return 0;
		}
		return i;
	}
	
	/// <summary>
	/// Up to 10 tries; a node without edges fails its try. If every try fails, rotation stays at
	/// identity, position holds the last try's point, and no error is reported. Each pick faces the
	/// centre of a random face of its node.
	/// </summary>
	public void getPositionAndDirectionForEmptyNode(int layerMask, float radius, out Vector3 position, out Quaternion rotation){
		position = Vector3.zero;
		rotation = Quaternion.identity;
		// Try 10 chances to find something, if we dont' we tried a lot of times with false
		for(int n = 0; n < 10; n++){
			// Picks a random node for each try.
			int r = (int) (Random.value*nodes.Length);
			BoundsNode node = nodes[r];
			Bounds b = node.b;
			// Reducing size by radius takes radius/2 off each side before a free spot is sampled.
			b.size -= new Vector3(radius, radius, radius);
			bool found;
			BoundUtils.freeRandomPositionInsideBound(out position, out found, b, radius, layerMask);
			if (!found)
				continue;

			// Controll that the point found is inside the environment
			if (!env.Contains(position))
				continue;

			if (node.e.Length == 0)
				continue;
			// The facing target is the centre of a random face of the chosen node.
			int eRandom = (int) (Random.value * node.e.Length);
			Vector3 nextPos = node.e[eRandom].intersection.center;
			rotation = Quaternion.LookRotation(nextPos - position);
			break;
		}
	}
	
	/// <summary>
	/// Marks the route as running (status 1), then runs FindRouteFast.findStatic, which sets status
	/// to 2 when a path is found and to 3 otherwise; the same object is returned.
	/// </summary>
	public FindRoute routeToDestAsync(FindRoute f){
		f.status = 1;
		Thread th = new Thread(FindRouteFast.findStatic);
		th.Priority = System.Threading.ThreadPriority.BelowNormal;
		FindRouteFast.findStatic(f);
		
		return f;
	}
	
	
	/// <summary>
	/// Bit 2 of the search result means the destination was reached. When it is set, the outs
	/// receive the first two edges of the route and the end point is stored after the last edge
	/// before smoothing. When it is not set, both outs share one placeholder edge and null is
	/// returned.
	/// </summary>
	public FindRoute findRouteTo(out BoundsEdge e1, out BoundsEdge e2, BoundsNode nStart, Vector3 s, BoundsNode nEnd, Vector3 e){
		e1 = e2 = new BoundsEdge();
		FindRoute route = new FindRoute(this);
		int found = route.findRouteTo(nStart, s, nEnd, e);
		
		// Not found
		if ((found & 2) == 0){
			return null;
		}
		
		e1 = route.path[0];
		e2 = route.path[1];
		route.pathPoints[route.nPathElements] = e;
		route.smoothPath();
		
		return route;
	}
	
	/// <summary>
	/// Depth-first random walk with backtracking that builds a route of len - 1 edges with no
	/// repeated node. Each node's edges are tried in rotation from a random offset, and index
	/// tracks the current depth. With a nonzero dir, the first hop must lie within 70 degrees of
	/// dir, and later hops are rejected when they land more than 150 from the point two steps back,
	/// or when they turn more than 30 degrees while landing within 100 of it.
	/// </summary>
	public bool randomRoute(Vector3 p, Vector3 dir, BoundsNode node, FindRoute route, int len, int seed, BoundsEdge start0 = null, BoundsEdge start1 = null, BoundsEdge start2 = null){
		node = findContainingBoundsNode(node, p);
		if (node == null)
			return false;
		
		FindRoute.VisitedNodes vn = new FindRoute.VisitedNodes();
		
		BoundsNode[] nodeExplored = new BoundsNode[len];
		int[] indexExplored = new int[len];
		int[] haveIndexes = new int[len];
		Vector3[] posExplored = new Vector3[len];
		
		posExplored[0] = p;
		int index = 0;		// Current index of indexes
		route.s = p;
		
		// These are the suggested starting edges
		if (start0 != null){
			BoundsEdge[] allBE = new BoundsEdge[3];
			allBE[0] = start0;
			allBE[1] = start1;
			allBE[2] = start2;
			route.nStart = start0.start;
			index = -1;
			foreach(BoundsEdge be in allBE){
				if (be == null)
					break;
				index++;
				int bi = System.Array.IndexOf<BoundsEdge>(be.start.e, be);
				haveIndexes[index] = bi;
				indexExplored[index] = -1;
				nodeExplored[index] = be.start;
				route.path[index] = be;
				vn[be.start] = 1;
				posExplored[index+1] = BoundUtils.closestPointOnBound(be.intersection, posExplored[index]);
			}
		}
		else {
			nodeExplored[0] = node;
			vn[node] = 1;
			route.s = p;
			route.nStart = node;
		}
		
		int ri = (int) (Random.value*nodeExplored[index].e.Length);
		haveIndexes[index] = ri;
		indexExplored[index] = -1;
		while(index < len-1){
			node = nodeExplored[index];
			int n, currentIndexExplored, fromIndex = 0;
			// indexExplored stores the rotation count, not the edge index, so after a backtrack
			// the search continues with the next edge in the same random rotation.
			currentIndexExplored = indexExplored[index]+1;
			for(n = currentIndexExplored; n < node.e.Length; n++){
				fromIndex = (n + haveIndexes[index]) % node.e.Length;
				float angle;
				BoundsNode dest = node.e[fromIndex].dest;
				if (vn.ContainsKey(dest))
					continue;
				// Rejects a destination that is adjacent to the node before the current one, since
				// such a hop would be a shortcut back along the walk.
				if ((index >= 2) && (dest.getIndexEdgeFast(nodeExplored[index-1]) != -1))
					continue;
				if ((index == 0) && (dir != Vector3.zero)){
					Vector3 facePoint;
					bool ins;
					BoundUtils.nearestPointOn2DBound(out facePoint, out ins, p, dir, node.e[fromIndex].intersection);
					angle = Vector3.Angle(dir, facePoint - p);
					if (Mathf.Abs(angle) > 70)
						continue;
				}
				int k = index+1;
				posExplored[k] = BoundUtils.closestPointOnBound(node.e[fromIndex].intersection, posExplored[k-1]);
				if ((k >= 2) && (dir != Vector3.zero)){
					angle = Vector3.Angle(posExplored[k-1]-posExplored[k-2], posExplored[k]-posExplored[k-1]);
					float dist = Vector3.Distance(posExplored[k], posExplored[index-1]);
					if (dist > 150)
						continue;
					if (angle > 30 && dist < 100)
						continue;
				}
				break;
			}
			// No edge fits: the node is unmarked so other branches may use it, and the walk steps
			// back; moving back past the first node means no route exists.
			if (n == node.e.Length){
				vn.Remove(nodeExplored[index]);
				index--;
				if (index == -1){
					return false;
				}
				continue;
			}
			route.path[index] = node.e[fromIndex];
			nodeExplored[index+1] = node.e[fromIndex].dest;
			vn[nodeExplored[index+1]] = 1;
			indexExplored[index] = n;
			index++;
			indexExplored[index] = -1;
			ri = (int) (Random.value*nodeExplored[index].e.Length);
			haveIndexes[index] = ri;
		}
		
		// On success index equals len - 1, so the route has len - 1 edges and ends at the centre
		// of the last node.
		route.nPathElements = index;
		route.e = nodeExplored[len-1].b.center;
		route.nEnd = nodeExplored[len-1];
		route.status = 2;
		route.smoothPath();
		
		return true;
	}
	
	/// <summary>
	/// Walks at most 20 hops without a visited set. Each hop takes the point
	/// BoundUtils.nearestPointOnBound returns when casting from dest in direction start - dest on
	/// the current box, then picks the edge whose face contains that point or else the face nearest
	/// to it.
	/// </summary>
	public bool linearRouteToPoint(Vector3 start, BoundsNode node, Vector3 dest, BoundsNode nodeDest, FindRoute route){
		node = findContainingBoundsNode(node, start);
		nodeDest = findContainingBoundsNode(nodeDest, dest);
		route.s = start;
		route.nStart = node;
		// This start point is overwritten by the first hop's face point; points are stored per
		// edge, and dest is added after the last one.
		route.pathPoints[0] = start;
		route.e = dest;
		route.nEnd = nodeDest;
		route.status = 2;
		route.nPathElements = 0;
		
		// When both points lie in the same node the route is empty and counts as success.
		if (node == nodeDest){
			route.nPathElements = 0;
			print("Same node");
			return true;
		}
		
		Vector3 dir = start - dest;
		Vector3 posExit;
		int i;
		BoundsNode currentNode = node;
		for(i = 0; i < 20; i++){
			bool exit;
			BoundUtils.nearestPointOnBound(out posExit, out exit, dest, dir, currentNode.b);
			int edgeIndex;
			edgeIndex = -1;
			float bestDistance = 100000000000;
			
			// Try to find the node wich cotaint the pos point without movement
			// If is not found select the nearest edge
			int n;
			for(n = 0; n < currentNode.e.Length; n++){
				if (BoundUtils.containsTollerance(currentNode.e[n].intersection, posExit)){
					edgeIndex = n;
					break;
				}
				Vector3 closestEdge = BoundUtils.closestPointOnBound(currentNode.e[n].intersection, posExit);
				float distance = Vector3.Distance(posExit, closestEdge);
				if (distance < bestDistance){
					bestDistance = distance;
					edgeIndex = n;
				}
			}
			route.pathPoints[route.nPathElements] = BoundUtils.closestPointOnBound(currentNode.e[edgeIndex].intersection, posExit);
			route.path[route.nPathElements] = currentNode.e[edgeIndex];
			currentNode = currentNode.e[edgeIndex].dest;
			route.nPathElements++;
			if (currentNode == nodeDest)
				break;
		}
		if (i == 20){
			print("Too many iteration");
			Debug.Break();
			return false;
		}
		route.pathPoints[route.nPathElements] = dest;
		
		return true;
	}
	
	/// <summary>
	/// Follows a next-hop table from BoundsGraphPathArc.c, which maps (current id, destination id)
	/// to a node index. vb only records the start node and the nodes picked in place of the table's
	/// choice, so nodes reached through the table can be entered again. The same start and end node
	/// gives nPathElements -1 and true, without assigning the route.
	/// </summary>
	public bool routeToDestPathArc(FindRoute route, Vector3 start, Vector3 dir, BoundsNode nodeStart, Vector3 dest, BoundsNode nodeDest, float maxDegree){
		Dictionary<BoundsNode, int> vb = new Dictionary<BoundsNode, int>();
		if (nodeStart == null){
			nodeStart = findContainingBoundsNode(nodeStart, start);
		}
		vb[nodeStart] = 1;
		
		if (nodeDest == null){
			nodeDest = findContainingBoundsNode(nodeDest, dest);
		}
		if (nodeStart == nodeDest){
			route.nPathElements = -1;
			return true;
		}
		route.nPathElements = 0;
		route.assign(c, start, nodeStart, dest, nodeDest);
		
		BoundsNode current = nodeStart, cameFrom = null;

		bool fFound = false;
		// When maxDegree is positive and the table's first hop breaks the angle rule for start and
		// dir, the first neighbour in edge order that passes the rule is taken instead; if none
		// passes, no route is made.
		if (maxDegree > 0){
			int next = BoundsGraphPathArc.c.getDirection(current.id, nodeDest.id);
			BoundsNode dirN = nodes[next];
			
			// Checking the best node onside the graph
			bool fitRule = nodeStart.checkAngleWithEdgeOk(start, dir, dirN, maxDegree);
			if (!fitRule){
				foreach(BoundsEdge e in nodeStart.e){
					fitRule = nodeStart.checkAngleWithEdgeOk(start, dir, e.dest, maxDegree);
					if (!fitRule)
						continue;
					if (vb.ContainsKey(e.dest))	continue;
					vb[e.dest] = 1;
					current = e.dest;
					cameFrom = e.start;
					route.path[route.nPathElements++] = e;
					fFound = true;
					break;
				}
				if (!fFound)
					return false ;
			}
		}
		while(current != nodeDest){
			int next = BoundsGraphPathArc.c.getDirection(current.id, nodeDest.id);
			BoundsNode dirN = c.nodes[next];
			// Following the table would go back to the previous node. To avoid that, a detour is
			// taken through an unvisited neighbour of the current node.
			if (cameFrom == dirN){
				// Must explore another node;
				fFound = false;
				foreach(BoundsEdge e in current.e){
					if (e.dest == dirN) 
						continue;
					if (vb.ContainsKey(e.dest))	continue;
					vb[e.dest] = 1;
					route.path[route.nPathElements++] = e;
					current = e.dest;
					cameFrom = e.start;
					fFound = true;
					break;
				}
				if (!fFound){
					return false;
				}
			}
			else {
				// Assumes the table only names neighbours of current, because the edge index is
				// used unchecked.
				int edge = current.getIndexEdgeFast(dirN);
				route.path[route.nPathElements++] = current.e[edge];
				cameFrom = current;
				current = dirN;
			}
		}
		route.smoothPath();

		return true;
	}
	
	struct WriteGraphBoundData
	{
		public int type;	// 0 not present
							// 1 boundaries
							// 2 player
		public int data;
		
		/// <summary>
		/// Each cell is four characters wide while data has at most two digits; an id of 123 gives
		/// "|B123" and widens that cell.
		/// </summary>
		public string write(){
			if (type == 0){
				return "|   ";
			}
			if (type == 1){
				return "|B" + data.ToString().PadLeft(2, '0');
			}
			if (type == 2){
				return "|P" + data.ToString().PadLeft(2, '0');
			}
			return "ERROR";
		}

	}
	
	/// <summary>
	/// Branch-and-bound depth-first search with a depth limit of 8, on integer-truncated
	/// straight-line distances between face centres. bestDistance starts at 1&lt;&lt;20, and a
	/// branch is cut as soon as its total reaches the best total found so far.
	/// </summary>
	public class FindRouteFast 
	{	// For every node list the visited node depth
		/// <summary>
		/// Holds the depth at which each node was last entered. A node is skipped when its entry is
		/// below the current depth; for example, start node A entered at depth 0 cannot be
		/// re-entered from depth 1. Entries are not reset between branches, so a shallow visit
		/// blocks later, deeper visits.
		/// </summary>
		int[] visitedNoeds;
		
		// Array to reorganize the route
		int[][] edgeRankOrderedData;
		
		int recursion;
		BoundsEdge[] path;
		int bestDistance = 1<<20;
		
		/// <summary>
		/// The route is assigned with node centres as its start and destination, so the search runs
		/// centre to centre.
		/// </summary>
		public static int find(FindRoute route, BoundsGraph bg, Vector3 start, BoundsNode nodeStart, Vector3 dest, BoundsNode nodeDest){
			if (nodeStart == null)
				Debug.LogError("NodeStart = null");
			if (nodeDest == null)
				Debug.LogError("nodeDest = null");
			
			FindRouteFast f = new FindRouteFast();
			route.assign(bg, nodeStart.b.center, nodeStart, nodeDest.b.center, nodeDest);
			return f.find(route);
		}
		
		/// <summary>
		/// Takes an object so it matches a thread-start delegate. It sets status to 2 on success
		/// and 3 otherwise.
		/// </summary>
		public static void findStatic(object o){
			FindRoute route = (FindRoute) o;
			if (route.nStart == null)
				Debug.LogError("NodeStart = null");
			if (route.nEnd == null)
				Debug.LogError("nodeDest = null");
			
			FindRouteFast f = new FindRouteFast();
			int found = f.find(route);
			if (found == 1){
				route.status = 2;
			}
			else {
				route.status = 3;
			}
		}

		public int find(FindRoute route){
			int i = 0;
			int nodeCount = route.bg.nodes.Length;
			visitedNoeds = new int[nodeCount];
			edgeRankOrderedData = new int[nodeCount][];
			path = new BoundsEdge[nodeCount];
			
			for(i = 0; i < nodeCount; i++){
				visitedNoeds[i] = 1<<20;
			}
			
			// The destination node is reached when ids match; the result is 1 if any branch
			// improved bestDistance.
			int ret = find(0, route.s, route.nStart, route.e, route.nEnd);
			print("bestDistance: " + bestDistance);
			if (ret == 0){
				Debug.Log("Path not found");
				Debug.Break();
				return 0;
			}
			
			// Rebuilds the route by following slot i's edge to its destination until nEnd is
			// reached; slot i holds the edge taken at depth i on the last improving branch.
			BoundsNode n = route.nStart;
			for(i = 0; n.id != route.nEnd.id; i++){
				route.path[i] = path[i];
				n = path[i].dest;
			}
			route.nPathElements = i;
			route.status = 2;
			route.smoothPath();
			
			return 1;
		}

		public int find(int distance, Vector3 start, BoundsNode nodeStart, Vector3 dest, BoundsNode nodeDest){
			if (nodeStart.id == nodeDest.id){
				// The final straight line from the entry point to dest is added; an equal total
				// replaces the best one, and only a larger total is rejected.
				distance += (int)Vector3.Distance(start, dest);
				if (distance > bestDistance){
					return 0;
				}
				bestDistance = distance;
				return 1;
			}
			if (recursion >= 8){
				return 0;
			}
					
			visitedNoeds[nodeStart.id] = recursion;
			
			int l = nodeStart.e.Length;
			// The order depends only on start point
			if (edgeRankOrderedData[nodeStart.id] == null)
				edgeRankOrderedData[nodeStart.id] = nodeStart.getEdgeRankOrdered(start, dest);
			int[] nOrder = edgeRankOrderedData[nodeStart.id];
			int found = 0;
			
			BoundsEdge[] edge = nodeStart.e;
			
			for(int i = 0; i < l; i++){
				int ii = nOrder[i];
				
				BoundsEdge en = edge[ii];
				if (visitedNoeds[en.dest.id] < recursion) continue;
				
				Vector3 tmp = en.intersection.center;
				int distanceTmp = distance + (int)Vector3.Distance(start, tmp);
				
				if (distanceTmp >= bestDistance)
					continue;
				
				recursion++;
				int found1 = find(distanceTmp, tmp, en.dest, dest, nodeDest);
				recursion--;
				if (found1 == 0) continue;
				// recursion has been restored here, so the edge is stored in the slot for this
				// call's depth; a later improving branch overwrites the same slots.
				path[recursion] = en;
				found = 1;
			}
			
			return found;
		}
	}
	
	public class FindRoute
	{
		// Node belonging to path passing through the boundedges
		public BoundsNode nStart, nEnd;
		/// <summary>
		/// s and e are the route's end points. path holds up to 100 edges, pathPoints holds one
		/// more entry than the edge count so e fits after the last edge point, and pathNodes holds
		/// each edge's start node plus the final destination.
		/// </summary>
		public Vector3 s, e;
		public BoundsEdge[] path = new BoundsEdge[100];
		public Vector3[] pathPoints = new Vector3[101]; // Positions along path (including start and end)
		public BoundsNode[] pathNodes = new BoundsNode[101];
	
		public BoundsGraph bg;
		public int nPathElements;
		/// <summary>
		/// Values set in this code: 1 while searching, 2 when a route was found, 3 when none was
		/// found.
		/// </summary>
		public int status;
		public bool found;
		public Thread thread;
		
		private VisitedNodes vn = new VisitedNodes();
		private VisitedNodes minApprDist = new VisitedNodes();
		private VisitedNodesRecursion vnr = new VisitedNodesRecursion();
		private float minDistance = 100000000000;
		/// <summary>
		/// Depth limit of the exhaustive search; debugData records the node id entered at each
		/// depth.
		/// </summary>
		private const int maxRecursion = 10;
		
		private int[] debugData = new int[maxRecursion+1];
		
		public FindRoute(BoundsGraph _bg){
			bg = _bg;
		}
		
		/// <summary>
		/// The given nodes are only hints: the stored nodes are whichever boxes actually contain
		/// start and dest, found by findContainingBoundsNode.
		/// </summary>
		public void assign(BoundsGraph bg, Vector3 start, BoundsNode nodeStart, Vector3 dest, BoundsNode nodeDest){
			this.bg = bg;
			s = start;
			nStart = bg.findContainingBoundsNode(nodeStart, start);
			e = dest;
			nEnd = bg.findContainingBoundsNode(nodeDest, dest);
		}

		/// <summary>
		/// Tells a follower how far to advance along the path: 2 if position already lies in the
		/// destination of the next edge, 1 if it lies in the destination of the current edge, and 0
		/// otherwise. The next edge is checked first. Comparing the lookup result with its hint
		/// works as a membership test, because the hint is returned first whenever it contains the
		/// point.
		/// </summary>
		public int findIncrementInRoute(int indexInRoutePath, Vector3 position){
			BoundsEdge e0 = null, e1;
			e0 = path[indexInRoutePath];
			if (indexInRoutePath < nPathElements-1){
				e1 = path[indexInRoutePath+1];
			}
			else 
				e1 = null;
			BoundsNode n = null;
			if (e1 != null){
				n = bg.findContainingBoundsNode(e1.dest, position, 0);
				if (n == e1.dest){
					return 2;
				}
			}
			if (e0 != null){
				n = bg.findContainingBoundsNode(e0.dest, position, 0);
				if (n == e0.dest){
					return 1;
				}
			}
			return 0;
		}
		
		/// <summary>
		/// Clears the best total and per-search dictionaries; the public findRouteTo calls it, so a
		/// FindRoute can be reused.
		/// </summary>
		public void prepare(){
			minDistance = 100000000000;
			nPathElements = 0; 
			vn.Clear();
			minApprDist.Clear();
			vnr.Clear();
		}
		
		// Async call
		public static void findRouteTo(object fh){
			// Thread entry point: it runs the search with the stored nodes and end points, adds e
			// after the last edge point, smooths, and sets status from found.
			FindRoute f = (FindRoute) fh;
			f.prepare();
			f.status = 1;
			f.findRouteTo(f.nStart, f.s, f.nEnd, f.e);
			
			f.pathPoints[f.nPathElements] = f.e;
			f.smoothPath();
			if (f.found){
				f.status = 2;
			}
			else {
				f.status = 3;
			}
		}
		
		public int findRouteTo(BoundsNode nStart, Vector3 s, BoundsNode nEnd, Vector3 e){
			prepare();
			// Missing nodes are found by a full scan; an end point outside every node logs, pauses
			// the editor and returns 0.
			if (nStart == null){
				nStart = bg.findContainingBoundsNode(null, s);
			}
			
			if (nEnd == null){
				nEnd = bg.findContainingBoundsNode(null, e);
			}
			if (nStart == null){
				Debug.Log("Point outside graph nodes (start) " + s.ToString());
				Debug.Break();
				return 0;
			}
			if (nEnd == null){
				Debug.Log("Point outside graph nodes (end) " + e.ToString());
				Debug.Break();
				return 0;
			}
			
			return findRouteTo(nStart, s, nEnd, e, 0, 0);
		}
		
		/// <summary>
		/// Bit 1 means this branch improved the best total and path slots were written. Bit 2 means
		/// the destination was reached. At the depth limit the distance so far plus a fixed cost of
		/// 1000 is recorded, so a route can end before reaching the destination.
		/// </summary>
		public int findRouteTo(BoundsNode nStart, Vector3 s, BoundsNode nEnd, Vector3 e, int recursion, float previousDistance){
			debugData[recursion] = nStart.id;
			float nextDistance = 0;
			if (recursion == maxRecursion){
				// Hitting the depth limit costs the distance so far plus 1000. Example: arriving
				// at depth 10 after 340 units costs 1340, which beats a full route that reaches e
				// with a total of 1500.
				nextDistance += previousDistance + 1000;
				if (minDistance > nextDistance){
					minDistance = nextDistance;
					nPathElements = recursion;
					return 1;
				}
				return 0;
			}

			if (nStart == nEnd){
				found = true;
				// Cost of the last hop is the straight line from the entry point on the final face
				// to e.
				nextDistance = (s - e).magnitude;
				nextDistance += previousDistance;
				if (minDistance > nextDistance){
					minDistance = nextDistance;
					nPathElements = recursion;
					return 3;
				}
				return 2;
			}
			
			// vn marks only the nodes on the current recursion path and is cleared on return, so
			// other branches can pass through the same node; the search is exhaustive up to the
			// depth limit.
			vn[nStart] = 1;
			int result = 0;
			foreach(BoundsEdge e1 in nStart.e){
				// This node was already visited
				if (vn.ContainsKey(e1.dest)) continue;
				bool fApprDist = false;
				if (minApprDist.ContainsKey(e1.dest)){
					fApprDist = true;
				}
				bool fBiggerRec = false;
				if (vnr.ContainsKey(e1.dest)){
					fBiggerRec = true;
				}
				Vector3 closest = BoundUtils.closestPointOnBound(e1.intersection, s);
				
				// Each hop costs the straight distance from the current point to the closest point
				// on the next face, and that point becomes the next start.
				nextDistance = (closest - s).magnitude;
				int d = findRouteTo(e1.dest, closest, nEnd, e, recursion+1, previousDistance+nextDistance);
				if ((d & 1) > 0){
					// Records, per node, the smallest remaining cost from that node to the best
					// total seen so far.
					float possibleDistance = minDistance - previousDistance - nextDistance;
					if (!fApprDist){
						minApprDist[e1.dest] = possibleDistance;
					}
					
					else if (minApprDist[e1.dest] > possibleDistance){
						minApprDist[e1.dest] = possibleDistance;
					}
					
					path[recursion] = e1;
					result |= d;
				}
				// For branches that never reached the destination, records the shallowest depth at
				// which the node was tried.
				if ((d & 2) == 0){
					if (!fBiggerRec){
						vnr[e1.dest] = recursion;
					}
					else if (vnr[e1.dest] > recursion){
						vnr[e1.dest] = recursion;
					}
				}
			}
			vn.Remove(nStart);
			return result;
		}
		
		
		/// <summary>
		/// Moves the route's points onto the faces it crosses: each point is clamped onto its own
		/// face, e is stored after the last one, and then repeated passes move each interior point
		/// onto its face along the line from its predecessor toward its successor. Each pass is
		/// preceded by another calculation of pathPoints[0] toward the second point. Finally
		/// pathNodes is filled.
		/// </summary>
		public void smoothPath(){
			// Not required
			if (nPathElements == 0)
				return;
			
			pathPoints[0] = s;
			bool exit;

			for(int i = 0; i < nPathElements; i++){
				pathPoints[i] = BoundUtils.closestPointOnBound(path[i].intersection, pathPoints[i]);
			}
			pathPoints[nPathElements] = e;
			
			// Find the nearest empty space where we can switch between the boundaries
			if (nPathElements >= 2)
				BoundUtils.nearestPointOnBound(out pathPoints[0], out exit, s, pathPoints[1] - s, path[0].start.b, path[0].intersection);
			// With a single edge the first point aims straight at e, since there is no second face
			// point.
			if (nPathElements >= 1){
				Vector3 aimPoint = e;
				if (nPathElements >= 2)
					aimPoint = pathPoints[1];
				BoundUtils.nearestPointOn2DBound(out pathPoints[0], out exit, s, aimPoint - s, path[0].intersection);
			}
			for(int i = 0; i < nPathElements-2; i++){
				BoundUtils.nearestPointOn2DBound(out pathPoints[i+1], out exit, pathPoints[i], pathPoints[i+2] - pathPoints[i], path[i+1].intersection);
				
			}
			if (nPathElements >= 2)
				BoundUtils.nearestPointOn2DBound(out pathPoints[0], out exit, s, pathPoints[1] - s, path[0].start.b);

			for(int i = 0; i < nPathElements-2; i++){
				BoundUtils.nearestPointOn2DBound(out pathPoints[i+1], out exit, pathPoints[i], pathPoints[i+2] - pathPoints[i], path[i+1].intersection);
				
			}

			if (nPathElements >= 2)
				BoundUtils.nearestPointOnBound(out pathPoints[0], out exit, s, pathPoints[1] - s, path[0].intersection);
			for(int i = 0; i < nPathElements-2; i++){
				BoundUtils.nearestPointOn2DBound(out pathPoints[i+1], out exit, pathPoints[i], pathPoints[i+2] - pathPoints[i], path[i+1].intersection);
				
			}
			
			// pathNodes gets each edge's start node, then the last edge's destination, giving
			// nPathElements + 1 entries.
			for(int i = 0; i < nPathElements; i++){
				pathNodes[i] = path[i].start;
			}
			pathNodes[nPathElements] = path[nPathElements-1].dest;
		}
		
		/// <summary>
		/// Copies element by element into n's own arrays; edges and nodes are shared by reference,
		/// not cloned.
		/// </summary>
		public void copyTo(FindRoute n){
			n.nStart = nStart;
			n.nEnd = nEnd;
			n.s = s;
			n.e = e;
			n.bg = bg;
			path.CopyTo(n.path, 0);
			pathPoints.CopyTo(n.pathPoints, 0);
			pathNodes.CopyTo(n.pathNodes, 0);
			n.nPathElements = nPathElements;
			n.status = status;
			n.found = found;
		}

	#region graphics

		/// <summary>
		/// On each axis, applies the random offset if the result stays within the face's [min,
		/// max), otherwise applies the opposite offset; the point is then clamped back onto the
		/// face. Example: face y 0..8, point y 7, offset +2 gives 9, outside the face, so y becomes
		/// 5.
		/// </summary>
		public void addNoise(float noise){
			for(int i = 0; i < nPathElements; i++){
				Vector3 noisevector = path[i].intersection.size;
				
				// Get the points for normalizing between 
				Vector3 noiseResult = Utils.randomVector(noisevector) - path[i].intersection.extents;
				Vector3 mine = path[i].intersection.min;
				Vector3 maxe = path[i].intersection.max;
				
				Vector3 manualCloser = pathPoints[i];
				for (int ii = 0; ii < 3; ii++){
					float tmpCoord = manualCloser[ii] + noiseResult[ii];
					if ((mine[ii] <= tmpCoord) && (tmpCoord < maxe[ii])){
						manualCloser[ii] = tmpCoord;
					}
					else {
						manualCloser[ii] = manualCloser[ii] - noiseResult[ii];
					}
				}
				pathPoints[i] = manualCloser;
				pathPoints[i] = BoundUtils.closestPointOnBound(path[i].intersection, pathPoints[i]);
			}

		}	
	
		// start - dest for this node.
		public void drawRoute(Color c, BoundsNode start, bool drawInfo){
			// Draws only from the edge whose start is the given node onward; a null node, or the
			// first edge's start, draws the whole route. With no edges a direct line from s to e
			// is drawn.
			if (nPathElements <= 0){
				Debug.DrawLine(s, e, c);
				return;
			}
			bool f = false;
			if (start == null)
				f = true;
			if (start == path[0].start)
				f = true;
			if (f == true){
				Debug.DrawLine(s, pathPoints[0], c);
				if (drawInfo){
					ScreenInfo3d.showMessage(pathPoints[0], 0 + ") " + path[0].dest.idString);
				}
			}
			for(int i = 1; i < nPathElements; i++){
				if (path[i].start == start)
					f = true;
				if (!f)
					continue;
				if (drawInfo){
					ScreenInfo3d.showMessage(pathPoints[i], i + ") " + path[i].dest.idString);
				}
				Debug.DrawLine(pathPoints[i-1], pathPoints[i], c);
			}
			Vector3 ep = pathPoints[nPathElements-1];
			Utils.drawCross(ep, 2, c);
			Debug.DrawLine(ep, e, c);
		}

		/// <summary>
		/// Draws from startPos through the points from index start onward; the first of them is
		/// marked with a black cross.
		/// </summary>
		public void drawRoute(Color c, Vector3 startPos, int start){
			if (nPathElements <= 0){
				Debug.DrawLine(startPos, e, c);
				return;
			}
				
			for(int i = start; i < nPathElements; i++){
				Debug.DrawLine(startPos, pathPoints[i], c);
				if (i == start)
					Utils.drawCross(pathPoints[i], 2, Color.black);
				else 
					Utils.drawCross(pathPoints[i], 2, c);
				startPos = pathPoints[i];
			}
			Debug.DrawLine(startPos, e, c);
		}

		/// <summary>
		/// Logs each edge's start id and then the final destination; it needs at least one edge.
		/// </summary>
		public void printRoute(){
			for(int i = 0; i < nPathElements; i++){
				Debug.Log(path[i].start.idString);
			}
			Debug.Log(path[nPathElements-1].dest.idString);
			
		}
	

	#endregion
		/// <summary>
		/// Keyed by node reference, so these sets work for nodes without relying on ids.
		/// </summary>
		public class VisitedNodes : Dictionary<BoundsNode, float> {}
		public class VisitedNodesRecursion : Dictionary<BoundsNode, int> {}
	
	}
}
