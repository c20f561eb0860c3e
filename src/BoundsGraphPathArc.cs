/*
 * Builds and queries a next-hop routing matrix over the nodes of a BoundsGraph. prepareMatrix
 * fills conn, a line by line table indexed (start << bits) + dest, from the graph's edges, and
 * copies each entry's next node into paths. The closeMatrixCycle passes then join two-leg routes
 * through a middle node to fill pairs that have no route yet. getDirection reads paths to give the
 * next node toward a destination, and verify and checkConnections walk or test those next hops.
 * prepareMatrix must run first, because it sets nNode, bits and line, which every other method
 * uses.
 */
using UnityEngine;

public class BoundsGraphPathArc : MonoBehaviour {

	
	public BoundsGraph bg;
	public DirInfo[] conn;
	/// <summary>
	/// Scratch table written by the closing passes, which then make it the new conn.
	/// </summary>
	public DirInfo[] conn2;
	[HideInInspector]
	public int[] paths;
	public int nNode;
	public int bits=9;
	public int line=1;
	
	/// <summary>
	/// Set by the Start of the most recently started instance.
	/// </summary>
	public static BoundsGraphPathArc c;
	
	[System.Serializable]	
	public struct DirInfo {
		/// <summary>
		/// Both fields are short, so values above 32767 wrap on the constructor's casts.
		/// short.MaxValue in both fields marks an unreachable pair.
		/// </summary>
		public short dist;
		public short node;
		public DirInfo(int hd, int hn) {
			dist=(short)hd;
			node=(short)hn;
		}
	}
	
	// Use this for initialization
	void Start () {
		c=this;
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	



	public void prepareMatrix() {
	
		bg.refreshData();
		nNode=bg.nodes.Length;
		
		
		bits=(int)Mathf.Log(Mathf.NextPowerOfTwo(nNode),2);
		line=1 << bits;
		
		// An exact power of two, such as 256 nodes, makes line equal to nNode and logs this
		// message.
		if (line <= this.nNode) 
		Debug.Log("error line too short");
		
		int totMatrixSize=line*line;
		
		conn=new DirInfo[totMatrixSize];
		
		for (int z=0; z<totMatrixSize; z++) {
			// Every pair starts as unreachable.
			conn[z]=new DirInfo(short.MaxValue, short.MaxValue);
		}
			
		
		
		foreach (BoundsNode bn in bg.nodes) {
			int s=bn.id;
			foreach (BoundsEdge edge in bn.e) {
				int d=edge.dest.id;
				
				Vector3 dir = bn.b.center-edge.dest.b.center;
				
				// Both directions are written, and the next hop of a direct edge is the neighbour
				// itself.
				int index = (s << bits) + edge.dest.id;
				int indexRev = (edge.dest.id << bits) + s;
				int dist = Mathf.RoundToInt(dir.magnitude);
				dist=0; 
				conn[index]=new DirInfo(dist , edge.dest.id);
				conn[indexRev]=new DirInfo(dist, s );
				
				if (s==0 && d==190) {
					BoundsNode b1=this.bg.nodes[s];
					BoundsNode b2=this.bg.nodes[d];
					int iter=b1.getIndexEdge(b2);
					print ("0 and 190 connected "+iter);
				}
				
			}
		}
		
		// paths is not created here. It must already hold at least line*line entries, or this loop
		// throws.
		for (int i=0; i < this.conn.Length; i++) {
			this.paths[i]=this.conn[i].node;
		}
	}
	
	/////////////////
	//http://www.cs.chalmers.se/TDA352/Extra/graphs.pdf
	
	//problematics for supposed several tunnels connecting in a forest o and 190
	
		public void closeMatrixCycle() {
			
			// Reads only from conn and writes only to conn2. One call therefore joins existing
			// routes into routes through one more middle node, and longer routes need further
			// calls.
			conn2=new DirInfo[this.conn.Length];
			
			for (int k=0; k < this.conn.Length; k++) {
				this.conn2[k]=this.conn[k];
			}
			
			//improved matrix using path via proximity boundaries
			for (int v=0; v<nNode; v++) {
				int i1=(v << bits);
				
				for (int w=v+1; w<nNode; w++) {
					int i2=(w << bits);
					
					int kHalf=0;
					int vip=i1;
					int vfp=i1+nNode;
					int wp=w;
					
					// Only pairs with v < w and no entry yet are processed, and both directions
					// are written together.
					short v_w =this.conn[i1+w].dist;
					
				
					if (v_w !=short.MaxValue) {
						continue; //goes via a node which is reached with 1
					}
					
					
					
						// Walks k over all nodes: vip steps along row v (v to k) and wp steps down
						// column w (k to w).
						for (; vip<vfp; kHalf++, vip++, wp+=line) {
						DirInfo h1 =this.conn[vip];
						DirInfo h2 =this.conn[wp];
						
						if (h1.dist==short.MaxValue) continue;
						if (h2.dist==short.MaxValue) continue;
						
						int totH=h1.dist + h2.dist;
						
						if (v_w <= totH) {
							continue; //goes via a node which is reached with 1
						}
						
						//verify
						DirInfo h1v =this.conn[(kHalf<<bits)+v];
						
						DirInfo h1w =this.conn[(kHalf<<bits)+w];
						
						BoundsNode bnkAL = this.bg.nodes[kHalf];
						if (this.bg.nodes.Length < h1w.node) {
							print (h1w.node);
						}
						BoundsNode bnvw2k = this.bg.nodes[h1w.node];
						
						BoundsNode bnvw1k = this.bg.nodes[h1v.node];
						
			
						BoundsEdge beALvw2k=bnkAL.e[bnkAL.getIndexEdge(bnvw2k)];
						BoundsEdge beALvw1k=bnkAL.e[bnkAL.getIndexEdge(bnvw1k)];
						
						Vector3 st = BoundUtils.closestPointOnBound(beALvw1k.intersection,beALvw2k.intersection);
						Vector3 ed = BoundUtils.closestPointOnBound(beALvw1k.intersection,st);
						
						short distIn=(short)Mathf.RoundToInt((st-ed).magnitude);
						totH+= distIn;
						
						
						
						if (v_w <= totH) continue;
						conn2[i1+w]=new DirInfo(totH, h1.node);
						// For the reverse entry, the next hop is w's first step toward k.
						conn2[i2+v]=new DirInfo(totH, conn[i2+kHalf].node);
						// v_w keeps the best total so far, so a later k wins only with a strictly
						// smaller sum.
						v_w=(short)totH;

				}
					
					
			}
			}
			
				
		

		this.conn=this.conn2;
		
		for (int i=0; i < this.conn.Length; i++) {
			this.paths[i]=this.conn[i].node;
		}
			
		}	
	

	
	/// <summary>
	/// For each pair v &lt; w, checks that the stored next hop from v is a direct neighbour of v,
	/// and stops at the first one that is not. Uses the nNode from the last prepareMatrix.
	/// </summary>
	public void checkConnections() {
		
		bg.refreshData();
			for (int v=0; v<nNode-1; v++) {
				
				for (int w=v+1; w<nNode; w++) {
			
					int d=this.getDirection(v, w);
					
					if (d==short.MaxValue) continue;
					
					BoundsNode bv =bg.nodes[v];
					                        
					BoundsNode bw =bg.nodes[d];
				
					
					int ind=bv.getIndexEdge(bw);
					
					if (ind==-1) {
						print("Wrong direction between "+v+" and "+w+" passing per "+d);
						return;
					}
					
					
				}
			}
		
	}
	
		public void closeMatrixCycle_ok() {
			
			// Same pass without the crossing cost inside the middle node, so a total is just the
			// sum of its two legs.
			conn2=new DirInfo[this.conn.Length];
			
			for (int k=0; k < this.conn.Length; k++) {
				this.conn2[k]=this.conn[k];
			}
			
			//improved matrix using path via proximity boundaries
			for (int v=0; v<nNode; v++) {
				int i1=(v << bits);
				
				for (int w=v+1; w<nNode; w++) {
					int kHalf=0;
					int i2=(w << bits);
					int vip=i1;
					int vfp=i1+nNode;
					int wp=w;
					
					short v_w =this.conn[i1+w].dist;
					
				
					if (v_w !=short.MaxValue) {
						continue; //goes via a node which is reached with 1
					}
					
						for (; vip<vfp; kHalf++, vip++, wp+=line) {
						DirInfo h1 =this.conn[vip];
						DirInfo h2 =this.conn[wp];
						
						if (h1.dist==short.MaxValue) continue;
						if (h2.dist==short.MaxValue) continue;
						
						int totH=h1.dist + h2.dist;
						
						if (v_w <= totH) {
							continue; //goes via a node which is reached with 1
						}
						
						conn2[i1+w]=new DirInfo(totH, h1.node);
						conn2[i2+v]=new DirInfo(totH, conn[i2+kHalf].node);
						v_w=(short)totH;

				}
					
					
			}
			}
			
				
		

		this.conn=this.conn2;
		
		for (int i=0; i < this.conn.Length; i++) {
			this.paths[i]=this.conn[i].node;
		}
			
		}	
	
	
	
	public void closeMatrixCycle2() {
			
			// Considers every ordered pair and every middle k, joining v's entry toward k with w's
			// entry toward k. Unlike the other passes it leaves paths untouched, so getDirection
			// keeps returning the earlier next hops.
			conn2=new DirInfo[this.conn.Length];
			
			for (int k=0; k < this.conn.Length; k++) {
				this.conn2[k]=this.conn[k];
			}
			
			for (int v=0; v<nNode; v++) {
				
				for (int w=0; w<nNode; w++) {
					
					if (v==w) continue;
					
					int iVW =(v << bits)+w;
					int iWV =(w << bits)+v;
					
					short vw=conn[iVW].dist;
					for (int k=0; k<nNode; k++) {
						
						if (v==k) continue;
						if (w==k) continue;
						
						int iVK =(v << bits)+k;
						int iWK =(w << bits)+k;
						
						
						DirInfo h1 =conn[iVK];
						DirInfo h2=conn[iWK];
						
						if (h1.dist==short.MaxValue) continue;
						if (h2.dist==short.MaxValue) continue;
						
						// prepareMatrix stores direct edges at zero, so only a negative distance
						// stops the whole pass.
						if (h1.dist<0) {
							Debug.Log("h1 < 0");
							// Returning here leaves conn unchanged, because conn2 is assigned to
							// it only at the end.
							return;
						}
						if (h2.dist<0) {
							Debug.Log("h2 < 0");
							return;
						}
						
						
						int totH=h1.dist + h2.dist;
						
					
						if (vw <= totH) continue;
						
						
						if (totH>short.MaxValue) {
							Debug.Log("totH > short.MaxValue");
							return;
						}
						
						// Logs when a stored first hop points back at its own start node; the
						// entry is written anyway.
						if (h1.node==v) {
							Debug.Log("h1.node == s");
						}
						if (h2.node==w) {
							Debug.Log("h2.node == d");
						}
						
						conn2[iVW]=new DirInfo(totH, h1.node);
						conn2[iWV]=new DirInfo(totH,  h2.node);
						vw=(short)totH;
					}
				}
			}
			
			
		this.conn=this.conn2;
			
		}
	
	
	public void verify(int nStart,int nEnd, bool write) {
		// Moves the main camera to the start node, then follows conn's next hops toward nEnd and
		// draws each hop in white.
		Camera.main.transform.position=bg.nodes[nStart].b.center;
		
		int exitWhile=0;
		while (true) {
			
			if (write) Debug.Log(nStart);
				
				
			// exitWhile is tested before it is incremented, so at most 51 hops are taken.
			if (exitWhile++>50) { 
				if (write) Debug.Log("loop");
				break;
			}
			
			if (nStart==nEnd) {
				break;
			}
			
			DirInfo  toFind=conn[(nStart << bits) + nEnd];
			
			
			if (toFind.node==short.MaxValue) {
				if (write) Debug.Log("not found");
				break;
			} 
			
			
			Debug.DrawLine(bg.nodes[nStart].b.center, bg.nodes[toFind.node].b.center, Color.white);
			
			// A next hop equal to the current node would never move the walk forward.
			if (nStart==toFind.node) {
				if (write) Debug.Log("loop");
				break;
			}
				nStart=(int)toFind.node;
			
		}
		// Logged after any break, including the loop and not-found cases.
		if (write) Debug.Log("arrived");
	}
	
	
	/// <summary>
	/// Returns short.MaxValue for an unreachable pair and an index into bg.nodes otherwise. Neither
	/// id is range-checked.
	/// </summary>
	public int getDirection(int nodeIdStart, int nodeIdDest) {
		int m=nodeIdStart << bits;
		return paths[m+nodeIdDest];

	}
}
