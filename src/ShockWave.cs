//
// shockwave will explode destroying and pushing all the object inside its range
// IS NEEDED THE RigidBody to be attached to root level

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShockWave : Trigger
{
	/// <summary>
	/// Seconds between damage passes over the objects inside the wave.
	/// </summary>
	public float damageFrequency = 0.08f;

	public ColliderGameBase c 					= null;

	[HideInInspector]
	public float speedExpantion					= 0;
	public float forceToApplyToBodies;

	public float timeToLive						= 0;			// how much sould take the expantion from 0 to MAXIMUM
	public float maxExpantion 					= 0;
	public bool toDestroy						= false;	// if I'll destroy the root entitity to wich I'm attached

	float currentExpantion 						= 0;
	float timeToDie								= 0;

	Transform ctransform 						= null;


	void Awake()
	{
		base.Awake();
		if(c == null)
		{
			c = this.gameObject.GetComponent<ColliderGameBase>();
		}
		if(c == null)
		{
			MonoBehaviour.print(transform.name + " no Collide game base attached");
		}

	


		// calculation about the explosion
		this.ctransform = this.transform;

		// Lifetime counts from Awake, not Start.
		this.timeToDie	 = Time.time + timeToLive;



	}

	/// <summary>
	/// Returns the scale at which the collider depth would reach maxExpantion; destDim is not read.
	/// Example: depth 2, scale 1, maxExpantion 10 gives 5.
	/// </summary>
	public float scaleForDimesion(float destDim)
	{
		float depth =  this.c.ccollider.bounds.size.z;
		float oldScale = this.ctransform.localScale.z;
		
		// avoid division for 0
		if(depth == 0) depth = 0.01f;
		
		// formula di riproporzionamento dell'esplosione
		float newScale = oldScale * this.maxExpantion / depth;
		return(newScale);
	}

	// Use this for initialization
	void Start () 
	{
		// 	defore Expantion
		// double because half is expantion half is 0i mazinum
		float scale = this.scaleForDimesion(this.maxExpantion);
		// Rate doubled so full size is reached in half of timeToLive. Example: scale 1 to 5 over 4
		// s gives 2 per second.
		this.speedExpantion = ((scale - this.ctransform.localScale.z) / this.timeToLive) * 2;
		this.currentExpantion = this.ctransform.localScale.z;

		StartCoroutine(explandExplosion());

	}

	public IEnumerator explandExplosion()
	{
		while(true)
		{                        
			this.doDameges();
			
			yield return new WaitForSeconds(this.damageFrequency);
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Grows until maxExpantion, then only the lifetime check keeps running.
		if(this.currentExpantion < this.maxExpantion)
		{
			// aumento a expantion corrente
			this.currentExpantion += this.speedExpantion * Time.smoothDeltaTime;
			
			// limitation of the expantion
			if(this.currentExpantion >= this.maxExpantion)
				this.currentExpantion = this.maxExpantion;
			
			// expand explosion
			float depth =  this.c.ccollider.bounds.size.z;
			
			if(depth == 0) return;
			// Growth stops once the x scale exceeds 100.
			if(this.ctransform.localScale.x > 100)
				return;
			
			float oldScale = this.ctransform.localScale.z;
			
			float newScale = oldScale * this.currentExpantion / depth;
			
			this.ctransform.localScale = Vector3.one * newScale;
		}
		
		// With toDestroy false the wave never removes itself.
		if((Time.time > timeToDie) && (this.toDestroy == true))
		{
			Destroy(this.gameObject);
			return ;
		}
	}

	/// <summary>
	/// Pushes every tracked body away from the wave centre and applies explosion damage.
	/// </summary>
	public void doDameges()
	{

		Vector3 myPos 	 = this.ctransform.position;

		//	polulation of the objects or instancers entered

		foreach(KeyValuePair<ColliderGameBase, Collider> tracked in this.tracedObj)
		{
			if(tracked.Key == null)
				continue;

			// null ==	dovrebbe esser quello che mi attraversa ancora						
			if(tracked.Value == null)
				continue;

			ObjGameBase ob = tracked.Key.gBase;
			if(ob == null)
			{
				continue;
			}

			// A disabled object is skipped; the others still get their push and damage.
			if(ob.enabled == false)
			{
				continue;
			}

			// apply
			Rigidbody body = tracked.Value.attachedRigidbody;
			if(body != null)
			{
				Vector3 forceDirection = ob.ctransform.position - myPos;
				forceDirection = forceDirection.normalized * this.forceToApplyToBodies;
				
				if(body != null)
				{
					// VelocityChange ignores mass, so every body gets the same speed change.
					body.AddForce(forceDirection, ForceMode.VelocityChange);
				}
			}

			tracked.Key.gBase.collisionWithExplosion(tracked.Key, this.c);
		}
	}
}
