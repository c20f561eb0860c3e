/*
 * Base component for explosion prefabs; checkDestuction calls setData with the destroyed object's
 * transform.
 */
using UnityEngine;

public class DestructionPrefabr : MonoBehaviour 
{
	// child explosion
	public int nuberOfExplosion 			= 2;
	public float explosionPositionRadius 	= 2f;


	public virtual void setData(Transform rootToDestroy)
	{
		
	}
}
