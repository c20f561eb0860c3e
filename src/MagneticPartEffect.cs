/*
 * Draws this object's emitter particles toward its parent's position, or its own position if it
 * has no parent, with a speed that grows over time. Particles that reach a small box there are
 * killed and counted. Emission stops after a delay, and destroying the object raises the completed
 * event.
 */
using UnityEngine;
using System;
public class MagneticPartEffect : MonoBehaviour {
	
	public delegate void CompletedMagneticEffect();
	public event CompletedMagneticEffect completed;
	
	[HideInInspector]
	public int destroyedParticle;
	public  float tm;
	public float velocityInc = 10f;
	public float boxSize = 0.2f;
	public float destryAfterSecs = 3f;
	// Use this for initialization
	void Awake () {
		tm = Time.time;
	}
	
	void Start () {
		if ( !BaseController.c.soundActive) {
			audio.mute = true;
		}
	}
	
	
	public virtual void OnDestroy()
	{
		if ( completed != null) {
			completed();	
		}
	}
	
	void LateUpdate () {	
		// Stop the emitter
		if ( Time.time > tm + destryAfterSecs) {
			particleEmitter.emit = false;
		}

		Vector3 p = transform.position;
		
		if ( transform.parent != null) {
			p = transform.parent.position;
		}
		
		Bounds b= new Bounds(p, new Vector3(boxSize,boxSize,boxSize));	
		Particle [] particles= particleEmitter.particles;
		float tm2 = Time.time;
		for (int t =0; t < particles.Length; t++) {
			float cv = particles[t].velocity.magnitude;
			
			if ( cv == 0 ) {
				particles[t].velocity = (p-particles[t].position).normalized * 0.5f;
			}
			else {
			particles[t].velocity = (p-particles[t].position).normalized;
			}
			// Speed is velocityInc times the seconds since Awake: with 10 and 2 s, a moving
			// particle gets 20 and a resting one gets 10.
			particles[t].velocity *= velocityInc * (tm2-tm);
			
			if ( b.Contains(particles[t].position)) {
				
				if ( particles[t].energy > 0 ) {
					destroyedParticle ++;
				}
				particles[t].energy = -1;
			}
		}
		particleEmitter.particles = particles;
		
	}
}
