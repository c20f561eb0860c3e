/*
 * Holds one graph node: an axis-aligned region, its outgoing edges with their intersection boxes,
 * and lookups over those edges.
 */
using UnityEngine;

public class BoundsNode: ScriptableObject{
	public int id;
	public string idString;
	public Bounds b;
	public Vector3 min;
	public Vector3 max;
	public BoundsEdge[] e;
	public int[,] distances;

	  public BoundsNode() {
		this.e=null;
	  
	  
	  }
	  
	  public void prepareDistances() {
	  int s=this.e.Length;
	  // distances[i,j] is the truncated distance between the centres of edges i and j. The table
	  // is symmetric with a zero diagonal, and e must be set before this runs.
	  distances=new int[s,s];
	  for (int i=0; i<s;i++) {
			for (int j=0; j<s; j++) {
			  distances[i,j]=(int)Vector3.Distance(this.e[i].intersection.center, this.e[j].intersection.center);
			  
			}
	  }
	  }
	  
		public int getIndexEdge(BoundsNode dest) {
			
			// A node with no edges has no match.
			if (this.e==null) return -1;
			
			
			return this.getIndexEdgeFast(dest);
			
		}
	  
		  /// <summary>
		  /// Compares by reference and returns the index of the first match, or -1.
		  /// </summary>
		  public int getIndexEdgeFast(BoundsNode dest) {
		  int i=0;
			foreach (BoundsEdge be in e) {
			  if (be.dest==dest) return i;
			  i++;
			}
			return -1;
		  }
	  
	  public int[] getEdgeRankOrdered(Vector3 start, Vector3 dest) {
			int l=this.e.Length;
			float[] dists=new float[l];
			
			int i=0;
			for (i=0; i<l; i++) {
			
				dists[i]=i;	
	  
			}
	  
			int [] indexes=Utils.sortArray(dists);
			return indexes;
	  
	  }
	  
		public bool checkAngleWithEdgeOk(Vector3 start, Vector3 dir, BoundsNode nodeDest, float maxDegree) {
			
			
			
			int indexEdgeDest=this.getIndexEdge(nodeDest);
			if (indexEdgeDest==-1) return false;
			
			
			Vector3 intersedgeDest;
			bool isInWallEdgeDest;
			
			BoundUtils.nearestPointOn2DBound(out intersedgeDest, out isInWallEdgeDest, start, dir, this.e[indexEdgeDest].intersection);
			
			// Rejects nodeDest when the angle between dir and the line from start to the nearest
			// point on the shared edge's intersection box exceeds maxDegree.
			float angleDestEdge=Vector3.Angle(dir, intersedgeDest - start);
			
			
			if (Mathf.Abs(angleDestEdge) > maxDegree) {
				
				return false;
			}
			
			return true;
			
			
		}
	  
		  public int getNumberOfSidesWithEdge() {
			
			// Slots 0-2 mark faces whose outward normal is positive on that axis, and slots 3-5
			// negative ones. Two edges on the same face count once, so the result ranges from 0 to
			// 6.
			bool[] sides=new bool[6];
			 for (int i=0; i<e.Length; i++) {
				Bounds edgeBound =e[i].intersection;
				int coordChange =BoundUtils.getPlainNormalCoordIndex(edgeBound);
				Vector3 planeNormalOutside =BoundUtils.getPlainNormalOutside(edgeBound, this.b.center);
				if (planeNormalOutside[coordChange] > 0)  {
					sides[coordChange]=true;
	  
				}  else {
					sides[coordChange+3]=true;
				}
				
			}
			int s=0;
			foreach (bool val in sides) {
				if (val) s++;
				  
			}
			return s;
		  
		  }
	  
	

}
