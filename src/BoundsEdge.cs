/*
 * Links two BoundsNode ends through a shared intersection box, and scores how a move from start to
 * dest relates to that box.
 */
using UnityEngine;

public class BoundsEdge : ScriptableObject
{
	public BoundsNode start;
	public BoundsNode dest;	
	public Vector3 min;
	public Vector3 max;
	public Bounds intersection;
	
	/// <summary>
	/// Adds up a score for each axis: +2 when dest ends inside the box's range, +1 when it passes
	/// the box, and a negative value when start already lies beyond the box's min in the direction
	/// of travel. For example, over the range 2..4, moving from 5 to 3 gives +2 and moving from 5
	/// to 1 gives +1.
	/// </summary>
	public int returnGoodValueToReachPoint_no(Vector3 start, Vector3 dest)
	{
		
		int ret = 0;
		
		Vector3 mn = intersection.min;
		Vector3 mx = intersection.max;
		
		
		for(int i = 0; i < 3; i++)
		{
			
			float f1 = start[i];
			float f2 = dest[i];
			
			float mxx = mx[i];
			float mnn = mn[i];
			
			if(f2 < f1)
			{
				if(f1 < mnn)					
				{
					ret -= 2;
				}
				else if(f2 < mnn)				
				{
					ret++;
				}
				else if(f2 <= mxx)
				{
					ret+=2;
				}
				
			}
			else
			{
				if(mnn < f1)				
				{
					ret--;
				}
				else if(mnn <= f2)				
				{
					if(f2 <= mxx)
					{
					   ret+=2;
					}
					else  
					{
					   ret++;
					}
				}					
			}				
		}
		return ret;
	}
	
	/// <summary>
	/// Returns the distance from dest to the point that BoundUtils.closestPointOnBound picks on the
	/// intersection box.
	/// </summary>
	public float returnGoodValueToReachPoint(Vector3 start, Vector3 dest)
	{
		Vector3 fin = BoundUtils.closestPointOnBound(intersection,dest);
		
		float d = Vector3.Distance(dest,fin); 
		
		return d;
	}
}
