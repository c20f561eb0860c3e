/*
 * Holds shared game state behind the static c: pause flag, status, sound switch and cursor lock,
 * which Update reapplies every frame from inPause. The sound methods act on every AudioSource
 * found in the scene. setAllSoundsStatus also stores the choice under the "SOUNDS" preference that
 * checkOption reads back.
 */
using System;

using UnityEngine;

public class BaseController : MonoBehaviour {
	public static int				screenWidth = 800;
	public static int				screenHeight = 500;
	public delegate void BaseObjectChange(ObjGameBase obj, bool created);
	public static event BaseObjectChange baseObjectChageListeners;
	
	public static BaseController	c;
	public GameStatusEnum			status;
	public bool						inPause;
	public bool						soundActive = true;
	
	public AudioClip				writingSound;
	public AudioClip				newButtonSound;
	public AudioClip				soundOperation1;
	public AudioClip				soundOperation2;
	public AudioClip				soundOperation3;
	
	public	Transform				movingUpInfoPrefabr;
	public	Font					font;
	
	public	bool					toLockCursor;
	
	public static void doSound(AudioClip clip) {
		if(!c.soundActive)
			return;
		
		c.audio.clip = clip;
		c.audio.Play();
	}
	
	/// <summary>
	/// The first instance to wake becomes c; a later one removes only this component, so static
	/// callers keep reaching the first.
	/// </summary>
	public virtual void Awake() {
		if(c != null) {
			Destroy(this);
			return;
		}
		
		c = this;
	}
	
	/// <summary>
	/// A paused game always unlocks; otherwise locking follows toLockCursor, and the cursor stays
	/// visible in both cases.
	/// </summary>
	public static void doLockCursor(bool toLock) {
		if(c.inPause) 
			toLock = false;
		
		if(toLock) {
			Screen.lockCursor = c.toLockCursor;
			Screen.showCursor = true;
		}
		else {
			Screen.lockCursor = false;
			Screen.showCursor = true;
		}
	}
	
	public void Update() {
		if(c.inPause) {
			doLockCursor(false);
		}
		else {
			doLockCursor(true);
		}
	}
	
	public static void baseObjectChage(ObjGameBase o, bool created) {
		if(baseObjectChageListeners != null) {
			baseObjectChageListeners(o, created);
		}
	}
	
	/// <summary>
	/// Only the stored value "0" turns sound off, so a missing key, which reads as an empty string,
	/// leaves sound on.
	/// </summary>
	public virtual void checkOption() {
		string s = PlayerPrefs.GetString("SOUNDS");
		if(s == "0") {
			soundActive = false;
		}
		else {
			soundActive = true;
		}
		setAllSoundsStatus(soundActive);
	}
	
	/// <summary>
	/// Enables or disables sources without touching the stored preference.
	/// </summary>
	public void setAllSoundsStatusTemporary(bool isActive) {
		UnityEngine.Object[] os = GameObject.FindObjectsOfType(typeof(AudioSource));
		foreach (UnityEngine.Object o in os) {
			AudioSource t = (AudioSource)o;
			t.enabled = isActive;
		}
	}
	
	public void setAllSoundsStatus(bool isActive) {
		soundActive = isActive;
		if(isActive)
			PlayerPrefs.SetString("SOUNDS", "1");
		else 
			PlayerPrefs.SetString("SOUNDS", "0");
		
		setAllSoundsStatusTemporary(isActive);
	}
	
	public void setAllSoundsVolume(float volume) {
		UnityEngine.Object[] os = GameObject.FindObjectsOfType(typeof(AudioSource));
		foreach (UnityEngine.Object o in os) {
			AudioSource t = (AudioSource)o;
			t.volume = volume;
		}
	}
	
	/// <summary>
	/// Scales each source's current volume, so repeated calls compound: 0.5 applied twice leaves
	/// 0.25.
	/// </summary>
	public void setAllSoundsVolumeMult(float volume) {
		UnityEngine.Object[] os = GameObject.FindObjectsOfType(typeof(AudioSource));
		foreach (UnityEngine.Object o in os) {
			AudioSource t = (AudioSource)o;
			t.volume *= volume;
		}
	}
	
	public void startSounds(bool start) {
		UnityEngine.Object[] os = GameObject.FindObjectsOfType(typeof(AudioSource));
		foreach (UnityEngine.Object o in os) {
			AudioSource t = (AudioSource)o;
			if(start)
				t.Play();
			else 
				t.Stop();
		}
	}
}
