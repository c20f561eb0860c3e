/*
 * Draws a BoundsGraph.FindRoute with the LineRenderer of a registered instance, running from the
 * start point through any path points to the end.
 */
using UnityEngine;
using System.Collections.Generic;

public class DrawRoute : MonoBehaviour {

	LineRenderer lr;
	/// <summary>
	/// Instances add themselves in Start and remove themselves in OnDestroy. draw uses the first
	/// one and throws if none is registered.
	/// </summary>
	public static  List<DrawRoute> cs=new List<DrawRoute>();

	// Use this for initialization
	void Start () {
		cs.Add(this);
		lr=GetComponentInChildren<LineRenderer>();
		
	}
	
	void OnDestroy () {
		cs.Remove(this);
	}
	
	public static void draw(BoundsGraph.FindRoute r, Color c) {
		cs[0].drawLowLevel(r, c);
	}
	public void drawLowLevel(BoundsGraph.FindRoute r, Color c) {
		lr.SetColors(c, c);
		Utils.drawCross(r.s, 2.0f, Color.green);
		if (r.nPathElements <=0) {
			lr.SetVertexCount(2);
			lr.SetPosition(0, r.s);
			lr.SetPosition(1, r.e);
		} else {
			// The vertex count is the number of path points plus the start and the end.
			lr.SetVertexCount(r.nPathElements+2);
			lr.SetPosition(0, r.s);
			int i=0;
			for (i=0; i<r.nPathElements; i++) {
				lr.SetPosition(i+1, r.pathPoints[i]);
			}
			
			
			lr.SetPosition(r.nPathElements+1, r.e);			
			// Slot nPathElements holds the last path point, as the loop set it.
			lr.SetPosition(r.nPathElements, r.pathPoints[r.nPathElements-1]);
		}
	}
	
}
