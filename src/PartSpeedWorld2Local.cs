/*
 * Sets every particle, and the emitter's world velocity, opposite to the reference rigidbody,
 * scaled by speedFactor: velocity (0,0,5) with factor 2 gives (0,0,-10).
 */
using UnityEngine;

public class PartSpeedWorld2Local : MonoBehaviour 
{
	public Rigidbody reference;
	public float speedFactor;
	void Start () {
	
	}
	
	void LateUpdate () 
	{

		if ( reference == null) {
			return;		
		}

		
		Particle[] particles = particleEmitter.particles;
		Vector3 referenceVelocity = reference.velocity;
		Vector3 worldVelocity = -referenceVelocity * speedFactor;
		particleEmitter.worldVelocity = worldVelocity;
		for (int v=0; v< particles.Length;v++)
		{
			particles[v].velocity = worldVelocity;
		}
		particleEmitter.particles = particles;
	}
}
