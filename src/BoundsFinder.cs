/*
 * Finds empty axis-aligned boxes among occupied ones by growing seed boxes, taken from the faces
 * or vertices of each busy box, until they stop against other boxes inside environment. Each
 * accepted box goes into emptyBounds as a BoundCandidate. The first two strategies also add it to
 * busyBounds so that later growth stops at it, while the Fast variant tracks new boxes in its own
 * addedPoints list. The create* entry points set environment before any expansion reads it.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoundsFinder
{
	public class BoundCandidate:System.IComparable
	{
		public Bounds b;
		public Bounds originalBounds;
		public bool invalid;
		public string origId;
		public int noExpandedDir;
		public float coeff;
		/// <summary>
		/// Orders candidates by ascending coeff, and the cast throws if the argument is not a
		/// BoundCandidate. Because calculateCoeff negates the volume, volumes 8 and 2 give -8 and
		/// -2, so Sort puts the larger box first.
		/// </summary>
		public int CompareTo(object bh)
		{
			
			BoundsFinder.BoundCandidate bb = (BoundsFinder.BoundCandidate)bh;
			
			if(this.coeff < bb.coeff)
				return -1;
			if(this.coeff > bb.coeff)
				return 1;
			
			return 0;
		}
		
		public void calculateCoeff()
		{
			Vector3 s = b.size; 
			
			coeff = - s.x*s.y*s.z;
			
		}
		public void calculateCoeff1()
		{
			Vector3 s = b.size;
			
			float biggest;
			float opposite;
			if( s.x >= s.y && s.x >= s.z)
			{
				biggest = s.x;
				opposite = Mathf.Max(s.y,s.z);
			}else if( s.y > s.x && s.y > s.z)
			{
				biggest = s.y;
				opposite = Mathf.Max(s.x,s.z);
			}else{
				biggest = s.z;
				opposite = Mathf.Max(s.x,s.y);
			}
			
			// Ratio of the largest side to the next largest, negated so boxes closer to cubes sort
			// first; a 4x2x1 box gives -0.5. A largest side shared with x counts as x, one shared
			// only by y and z as z.
			coeff = - opposite/biggest; 
		}
	}
	
	public class BoundCandidatesList: List<BoundCandidate>
	{
		
	}
	
	public BoundsList busyBounds;
	public BoundCandidatesList emptyBounds = new BoundsFinder.BoundCandidatesList();

	public Bounds environment;
	
	public BoundsFinder (Bounds[] pbusyBounds)
	{
		busyBounds = new BoundsList(pbusyBounds);
		
	}
	
	public BoundsFinder (BoundsList pbusyBounds)
	{
		busyBounds = pbusyBounds;
		
	}
	
	
	
	/// <summary>
	/// indexToNotExpand is -1 to grow in all six directions, or 0..5 to hold one direction back. A
	/// result only counts when its extents have a magnitude of at least 0.01; extents of (0.005,
	/// 0.005, 0.005), with magnitude about 0.0087, are rejected.
	/// </summary>
	public bool createExpandedBound(out Bounds r, Bounds bh, float toExpand, int indexToNotExpand)
	{
		
		bool[] expand = new bool[6]{true,true,true,true,true,true};
		
		if(indexToNotExpand != -1)
		{			
			expand[indexToNotExpand] = false;
		}
		
		r = busyBounds.expandEmptyBoundFromBound(bh, expand, toExpand, environment);
		
		if(r.extents.magnitude >= 0.01f)
			return true;
		return false;
		
	}
	
	
	public void createEmptyBoundFromBusyBound(Bounds b, float toExpand, int indexForName)
	{
		Bounds[] boundsForExpantion = BoundUtils.getBoundsForExpantionFaces(b);
		
		foreach(Bounds bh in boundsForExpantion)
		{
			Bounds r;
			bool retval = createExpandedBound(out r,bh,toExpand,-1);
			if(retval)
			{
				
				
				BoundCandidate cand = new BoundCandidate();
				cand.b = r;
				cand.origId = indexForName.ToString();		
				cand.noExpandedDir = -1;		
				cand.originalBounds = b;
				
				this.emptyBounds.Add(cand);
				
				
				// Marking the new box as busy makes the remaining face seeds of this loop, and
				// later busy boxes, stop against it.
				busyBounds.Add(r);
				
			}
			
		}		
	}
	
	public void fillBoundCandidatesListFromBound(Bounds b, float toExpand, BoundCandidatesList cl, int indexName)
	{
		Bounds[] boundsForExpantion = BoundUtils.getBoundsForExpantionFaces(b);
		foreach(Bounds bh in boundsForExpantion)
		{
			// Yields up to six candidates per face seed, one for each direction held back.
			for(int i = 0; i < 6; i++)
			{	
				Bounds r; 
				bool retval = createExpandedBound(out r,bh,toExpand,i);
				if(retval)
				{	
					BoundCandidate cand = new BoundCandidate();
					cand.originalBounds = bh;
					
					cand.origId = indexName.ToString();					
					cand.noExpandedDir = i;
					cand.b = r;
					cand.invalid = false;

					cl.Add(cand);					
				}
			}
		}
	}
	
	public void createEmptyBoundFromBusyBounds(float toExpand, Bounds env)
	{
		environment = env;
		BoundsList localCopyList = new BoundsList(busyBounds);
		int ind = 0;
		foreach(Bounds bh in localCopyList)
		{
			createEmptyBoundFromBusyBound(bh,toExpand,ind++);
		}
	}
	
	public void createEmptyBoundFromBusyBounds2(float toExpand, Bounds env)
	{
		environment = env;
		BoundsList localCopyList = new BoundsList(busyBounds);
		
		BoundCandidatesList candidates = new BoundCandidatesList();
		for(int j = 0; j < localCopyList.Count; j++)
		{
			fillBoundCandidatesListFromBound(localCopyList[j],toExpand, candidates , j);
		}
		
		foreach(BoundCandidate cand in candidates)
		{
			cand.calculateCoeff();
		}
		
		candidates.Sort();
		
		// Each pass accepts the first valid candidate, the largest by volume, that busyBounds
		// reports as free. It regrows that candidate in every direction and stores it. The loop
		// ends once no valid candidate is free.
		while(true)
		{
			bool needExp = false;
			Bounds lastBound = new Bounds();
			
			foreach(BoundCandidate cand in candidates)
			{
				if(cand.invalid == true)
					continue;
				
				if(busyBounds.intersectStrict(cand.b) == -1)
				{
					needExp = true;
					Bounds tempBound = new Bounds();
					bool retval = createExpandedBound(out tempBound,cand.b,toExpand,-1);
					
					if(!retval)
					{
						// If the full regrow falls below the size threshold, the candidate's own
						// box is kept.
						tempBound = cand.b;						
					}
					
					lastBound = tempBound;
					
					BoundCandidate nc = new BoundCandidate();
					nc.b = tempBound;
					nc.origId = cand.origId;
					nc.originalBounds = cand.originalBounds;
					this.emptyBounds.Add(nc);
					
					busyBounds.Add(tempBound);
					cand.invalid = true;
					
					break;
				}
			}
			
			if(!needExp)
			{
				break;
			}
			else
			{
				// Candidates that overlap the accepted box are regrown from their seed, keeping
				// their held-back direction, so they now stop at the new busy box. Those that can
				// no longer grow are dropped, and the rest are sorted again.
				foreach(BoundCandidate cand in candidates)
				{					
					
					if(cand.invalid == true)
						continue;
					
					if(BoundUtils.intersectStrict(cand.b,lastBound))
					{
						
						Bounds tBound;
						
						bool retVal = createExpandedBound(out tBound,cand.originalBounds,toExpand,cand.noExpandedDir);
						if(!retVal)
						{
							cand.invalid = true;							
						}
						else{
							cand.b = tBound;
							cand.calculateCoeff();
						}
					}
				}
				
				candidates.Sort();
			}
			
		}
	}
	
	
	
	public void createEmptyBoundFromBusyBoundsFast(float toExpand, Bounds env)
	{
		environment = env;
		BoundsList localCopyList = new BoundsList(busyBounds);
		
		BoundsList addedPoints = new BoundsList(busyBounds);
		
		Vector3 envSize = env.size;
		
		for(int j = 0,count = localCopyList.Count; j < count ; j++)
		{
			Bounds b = localCopyList[j];
			
			Bounds[] boundsForExpantion = BoundUtils.getBoundsForExpantionVertices(b);
			
			int i = -1;
			foreach(Bounds bh in boundsForExpantion)
			{
				i++;
				bool[] expand = new bool[6]{true,true,true,true,true,true};
				
				Bounds templBound = bh;
				
				// Seeds that fail the fast expansion are skipped.
				if(!addedPoints.expandEmptyBoundFromBoundFast(ref templBound,expand,toExpand,envSize,env))
					continue;
				
				addedPoints.Add(templBound);
				
				// Raising count lets the for loop also visit boxes added here, so new empty boxes
				// seed further vertex expansions.
				localCopyList.Add(templBound);
				count++;
				BoundCandidate nc = new BoundCandidate();
				nc.origId = j+"-"+i;
				nc.originalBounds = localCopyList[j];
				
				Vector3 a = templBound.min;
				Vector3 b1 = templBound.max;
				// Only the copy kept in emptyBounds is rounded; the unrounded box was already
				// added to addedPoints and localCopyList. Mathf.RoundToInt sends halves to the
				// even integer, so a min of 1.4 becomes 1 and a max of 2.5 becomes 2.
				templBound.min = new Vector3(Mathf.RoundToInt(a.x),Mathf.RoundToInt(a.y),Mathf.RoundToInt(a.z));
				templBound.max = new Vector3(Mathf.RoundToInt(b1.x),Mathf.RoundToInt(b1.y),Mathf.RoundToInt(b1.z));
				
				nc.b = templBound;
				this.emptyBounds.Add(nc);
				
			}			
		}
	}
}
