/*
 * Plays a shot effect: each operation turns on the short and long particle emitters for
 * durationShort and durationLong and plays the sound. Update switches each emitter set off once
 * its deadline passes.
 */
using UnityEngine;
using System;

public class ShootEffect : SwitchMachine
{


	public ParticleEmitter [] emitters;
	public ParticleEmitter [] longEmitters;
	public bool emitting = false;
	public bool soundContinuous;
	public AudioSource sound;
	public float timeToStopLong = -1;
	public float timeToStopShort = -1;
	public float durationLong = 3f;
	public float durationShort = 0.1f;
	
	// Use this for initialization
	void Start () 
	{
		emitting = false;
		emitters = GetComponentsInChildren<ParticleEmitter>();
		for (int v = 0; v < emitters.Length; v++)
		{
			// Emitters also listed in longEmitters are nulled here so the short set leaves them
			// alone; setEmitter skips the nulls.
			if ( Array.IndexOf(longEmitters,emitters[v]) >= 0 ) {
				emitters[v] = null;
			}
		}
		
		sound  = audio;
		sound.loop = false;
	}
	
	public override bool internalDoOperation ()
	{
		// A shot at 10 s with the defaults keeps short emitters on until 10.1 and long ones until
		// 13; a new shot extends both.
		timeToStopLong = Time.time + durationLong;
		timeToStopShort = Time.time + durationShort;

		if ( soundContinuous) {
			if ( !sound.isPlaying &&  BaseController.c.soundActive) {
				sound.Play();
			}
		}
		else {
			if (  BaseController.c.soundActive) {
			sound.Play();
			}		
			
		}
		return true;

		
	}
	
	
	private void setEmitter (ParticleEmitter [] emitters, bool emit)
	{
		for (int t = 0; t < emitters.Length; t++)
		{
			if ( emitters[t] == null)
				continue;
			emitters[t].emit = emit;
		}

	}
	// Update is called once per frame
	void Update () 
	{
		setEmitter(longEmitters , Time.time < timeToStopLong);
		setEmitter(emitters , Time.time < timeToStopShort);
		if ( soundContinuous) {
			if ( Time.time > timeToStopShort ) {
				sound.Stop();
			}
		}
		
	}
}
