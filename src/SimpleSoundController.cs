/*
 * Keeps this object's audio and its children's audio muted while the global sound setting is off,
 * and reapplies the setting in any frame where it differs from isMute.
 */
using UnityEngine;
public class SimpleSoundController : MonoBehaviour {

	public bool isMute = false;

	// Use this for initialization
	void Start () {
		if ( !BaseController.c.soundActive) {
			setMuteSound();
		}
	}

	public void setMuteSound()
	{
		if ( audio != null) {
			audio.mute = !BaseController.c.soundActive;
						
		}
		AudioSource [] childSounds = gameObject.GetComponentsInChildren<AudioSource>();
		foreach (AudioSource s in childSounds)
		{
			s.mute = !BaseController.c.soundActive;
		}
		isMute = !BaseController.c.soundActive;
	}
	
	void Update () {
		if ( isMute != (!BaseController.c.soundActive)) {
			setMuteSound();
		}
	}
}
