/*
 * Ramps Time.timeScale down to zero for a pause and back up to its stored original. Also offers
 * wall-clock timing that keeps running while game time is stopped.
 */
using System;
using System.Collections;

using UnityEngine;

public class StartStopTime {
	public static float			timeCrease;
	public static float			originalTimeScale = -1;
	public static long 			hTime2 = -1;
	public static Coroutine		oldCoroutine;
	
	static	IEnumerator startTime() {
		yield return 0;
		
		while(true) {
			if(timeCrease < 0) {
				if(Time.timeScale + timeCrease > 0) {
					Time.timeScale += timeCrease;
				}
				else {
					Time.timeScale = 0;
					break;
				}
			}
			else {
				if(Time.timeScale + timeCrease < originalTimeScale) {
					Time.timeScale += timeCrease;
				}
				else {
					Time.timeScale = originalTimeScale;
					break;
				}
			}
			
			yield return 0;
		}
		
		oldCoroutine = null;
	}
	
	public static void startTime(bool toStart, MonoBehaviour h) {
		Debug.Log(BaseController.c);
		
		BaseController.c.inPause = !toStart;
		
		Debug.Log(BaseController.c.inPause);
		// While a ramp is running, a new request changes only inPause.
		if(oldCoroutine != null)
			return;
		
		if(toStart) {
			timeCrease = 0.05f;
			// A resume before any pause keeps the present scale.
			if(originalTimeScale < 0)
				originalTimeScale = Time.timeScale;
			if(Time.timeScale == 0)
				Time.timeScale = 0.01f;
		}
		else {
			if(originalTimeScale < 0)
				originalTimeScale = Time.timeScale;
			// At 0.05 per frame, a scale of 1 reaches zero in 20 frames.
			timeCrease = -0.05f;
		}
		oldCoroutine = h.StartCoroutine(startTime());
	}
	
	/// <summary>
	/// Waits on DateTime rather than game time, so it ends even with timeScale at zero.
	/// </summary>
	public static IEnumerator WaitForSeconds(float secToWait) {
		yield return 0;
		
		DateTime d = DateTime.Now;
		d = d.AddSeconds(secToWait);
		while(DateTime.Now < d) {
			yield return 0;
		}
	}
	
	public static IEnumerable WaitForSecondsGetEnum(float secToWait) {
		yield return 0;
		
		DateTime d = DateTime.Now;
		d = d.AddSeconds(secToWait);
		while(DateTime.Now < d) {
			yield return 0;
		}
	}
	
	public static float time2() {
		long ticks = DateTime.Now.Ticks;
		
		if(hTime2 < 0)
			hTime2 = ticks;
		
		ticks -= hTime2;
		// Ticks are 100-nanosecond units, so dividing by ten million gives seconds since the first
		// call, which itself returns 0.
		double d = ticks / (1.0E+7);
		
		return (float)d;
	}
}

class WaitData {
	bool	started;
	public DateTime d = DateTime.Now;
	
	/// <summary>
	/// Returns true until secToWait has passed since the first call, then false once; the next call
	/// after that starts a new wait.
	/// </summary>
	public bool wait(float secToWait) {
		if(!started) {
			d = DateTime.Now;
			d = d.AddSeconds(secToWait);
			started = true;
		}
		
		if(DateTime.Now < d) {
			return true;
		}
		
		started = false;
		return false;
	}
}
