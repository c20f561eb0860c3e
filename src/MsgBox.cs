/*
 * Base message box, used through one static instance. show sets the text, marks the box showing
 * and calls StartStopTime.startTime(false, this). In networked modes it also schedules
 * closeAfterTime, which closes the box after 6 seconds. In stand-alone mode, OnGUI treats Escape
 * as the ok button. On ok it calls startTime(true, this) and starts checkTimeOk. checkTimeOk waits
 * until Time.timeScale equals StartStopTime.originalTimeScale, then hides the box and calls an
 * optional callback.
 */
using UnityEngine;
using System.Collections;

public class MsgBox : MonoBehaviour
{
	public static MsgBox instance;
	public string text;
	public bool showing;
	protected GUIAElement txt;
	AudioSource msgBoxSound;

	// Use this for initialization
	void Start()
	{
		instance = this;
		txt = transform.Find("Message").GetComponent(typeof(GUIAElement)) as GUIAElement;
		msgBoxSound = GetComponent(typeof(AudioSource)) as AudioSource;
	}

	void OnGUI()
	{
		if (!showing)
			return;
		if (NetworkBase.instance.connectionType == NetworkBase.ConnectionType.StandAlone) {
			if (Input.GetKeyUp(KeyCode.Escape)) {
				GUIAElement.pressedButton = "okMessageBoxButton";
				// Pushes EscScreen's timeToAvoidEsc one second past the current
				// StartStopTime.time2().
				EscScreen.instance.timeToAvoidEsc = StartStopTime.time2() + 1;
			}
			if (GUIAElement.pressedButton == "okMessageBoxButton") {
				StartStopTime.startTime(true, this);
				StartCoroutine(checkTimeOk());
			}
		}
	}

	public IEnumerator checkTimeOk(CallbackEvent ev)
	{
		while (Time.timeScale != StartStopTime.originalTimeScale)
			yield return 0;
		showing = false;
		// Restores every sound to BaseController's soundActive setting, undoing the temporary mute
		// done in writingEffect.
		BaseController.c.setAllSoundsStatusTemporary(BaseController.c.soundActive);
		gameObject.SetActiveRecursively(false);
		gameObject.active = true; //to make sure is active, so that we can do stuff with an inactive component
		if (ev != null)
			ev();
	}

	public IEnumerator checkTimeOk()
	{
		return checkTimeOk(null);
	}

	public static void showStatic(string t, bool doWritingEffect, float timeToWait, bool toAll)
	{
		if (NetworkBase.instance.connectionType == NetworkBase.ConnectionType.StandAlone || !toAll)
			instance.show(t, doWritingEffect, timeToWait);
		else
			NetworkController.instance.networkView.RPC("showMsgBox", RPCMode.All, t, doWritingEffect, timeToWait);
	}

	public void show(string t, bool doWritingEffect, float timeToWait)
	{
		txt.text = t;
		showing = true;
		if (doWritingEffect) {
			StartCoroutine(writingEffect(t, timeToWait));
			txt.text = string.Empty;
		} else
			gameObject.SetActiveRecursively(true);
		StartStopTime.startTime(false, this);
		// Networked boxes get no button handling in OnGUI, so they rely on this timed close.
		if (NetworkBase.instance.connectionType != NetworkBase.ConnectionType.StandAlone) {
			StartCoroutine(closeAfterTime());
		}
	}

	public IEnumerator closeAfterTime()
	{
		foreach (int o in StartStopTime.WaitForSecondsGetEnum(6f))
			yield return o;
		StartStopTime.startTime(true, this);
		StartCoroutine(checkTimeOk());
	}

	public IEnumerator writingEffect(string text, float timeToWait)
	{		
		showing = true;
		if (timeToWait > 0)
			yield return StartStopTime.WaitForSeconds(timeToWait);
		gameObject.SetActiveRecursively(true);
		float t = StartStopTime.time2();
		float duration = 1.5f;
		float endTime = t + duration;
		bool doSound = false;
		if (BaseController.c.soundActive) {
			doSound = true; 
			BaseController.c.setAllSoundsVolumeMult(0.7f);
			BaseController.c.setAllSoundsStatusTemporary(false);
			msgBoxSound.enabled = true;
			msgBoxSound.clip = BaseController.c.writingSound;
			msgBoxSound.loop = true;
			msgBoxSound.volume = 8;
			msgBoxSound.Play();
		}
		while (true) {
			t = StartStopTime.time2();
			// p runs from 0 at the start to 1 at endTime. For a 10-letter text at 0.75 seconds, p
			// is 0.5 and 5 correct letters show.
			float p = (endTime - t) / duration;
			if (p < 0)
				p = 0;
			p = 1 - p;
			int l = text.Length;
			int correctLetters = (int)(l * p);
			string s = text.Substring(0, correctLetters);
			// Adds one random letter per missing position, so the shown string always has the full
			// text's length.
			for (int i = correctLetters + 1; i < l + 1; ++i) {
				// Random.value * 21 + 65 gives codes 65 to 86 ('A' to 'V'), which are then
				// lowercased.
				char c = (char)(ushort)(Random.value * 21f + 65);
				s += c.ToString().ToLower();
			}
			txt.text = s;
			// Breaking after drawing means the final pass uses p = 1 and shows the whole text.
			if (endTime < t)
				break;
			yield return 0;
		}
		txt.text = text;
		msgBoxSound.Stop();
		// Holds the finished text for one second before the closing sound.
		endTime = StartStopTime.time2() + 1f;
		while (StartStopTime.time2() < endTime)
			yield return 0;
		// doSound is true only if sound was active when the effect began.
		if (doSound) {
			msgBoxSound.clip = BaseController.c.newButtonSound;
			msgBoxSound.loop = false;
			msgBoxSound.volume = 8;
			msgBoxSound.Play();
			msgBoxSound.volume = 8;
		}
	}
}
