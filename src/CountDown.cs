/*
 * Shows countdown images one per second, then sets the game status to gamePlaying and hides
 * itself. countDownEffect starts it after a one-second delay, and OnGUI draws and advances the
 * images. Both end through the finished flag, which OnGUI sets once the index passes the last
 * image.
 */
using System.Collections;

using UnityEngine;

public class CountDown : MonoBehaviour {
	public	static CountDown	instance = null;
	public	Texture2D[]			images;
	public	int					i;
	public	bool				finished;
	
	public	AudioClip			countDouwnClip;
	public	AudioClip			countDouwnLastClip;
	public	AudioSource			audioSource;

	public	bool				waitForRPC;
	
	void Awake() {
		instance = this;
	}
	
	public IEnumerator countDownEffect() {		
		waitForRPC = false;
		
		// A countdown that has already run ends at once instead of replaying.
		if(finished) {
			gameObject.active = false;
			BaseController.c.status = GameStatusEnum.gamePlaying;
		}
		else {
			// While nextImageTime is negative OnGUI draws nothing, which covers the one-second delay.
			nextImageTime = -1;
			yield return new WaitForSeconds(1);
			nextImageTime = Time.time + 1;
			BaseController.c.status = GameStatusEnum.gameStarting;
			if(audioSource.enabled) {
					audioSource.clip = countDouwnClip;
				audioSource.Play();
			}
		}
	}

	float nextImageTime = -1;
	void OnGUI() {
		if(BaseController.c.status < GameStatusEnum.gameStarting)
			return;
		if(waitForRPC)
			return;
		if(nextImageTime < 0)
			return;
		
		if(finished) {
			print("playing");
			
			gameObject.active = false;
			BaseController.c.status = GameStatusEnum.gamePlaying;
			return;
		}
		
		BaseController.c.status = GameStatusEnum.gameStarting;
		
		finished = (i >= images.Length);
		if(finished)
			return;
		
		int w = images[i].width;
		int h = images[i].height;
		
		float delta = nextImageTime - Time.time;
		if(delta < 0)
			delta = 0;
		
		// Cubing the remaining time makes each image grow fast and then settle: a 64-pixel image
		// with 0.5 s left gives delta 0.125, so width is (int)(64 * 0.875) = 56, times 8 is 448,
		// centred on screen.
		delta = delta * delta * delta;
		
		w = (int)(w * (1 - delta));
		h = (int)(h * (1 - delta));
		
		w = w * 8;
		h = h * 8;
	
		int X = (Screen.width - w) / 2;
		int Y = (Screen.height - h) / 2;
		Rect r = new Rect(X, Y, w, h);
		GUI.DrawTexture(r, images[i]);
		
		if(Time.time > nextImageTime) {
			i++;
			nextImageTime = Time.time + 1;
			
			if(audioSource != null) {
				// Past the last image the clip is cleared; the final image gets the last-beep clip
				// and earlier ones the normal clip.
				if(i == images.Length) {
						audioSource.clip = null;
				}
				else if(i < images.Length - 1) {
					if(BaseController.c.soundActive) {
						audioSource.clip = countDouwnClip;
					}
				}
				else {
					if(BaseController.c.soundActive) {
						audioSource.clip = countDouwnLastClip;
					}
				}
				
				if(BaseController.c.soundActive)
					audioSource.Play();
			}
		}
	}
}
