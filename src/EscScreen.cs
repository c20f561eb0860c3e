using UnityEngine;

/// <summary>
/// Pause menu. Escape toggles it and ramps time down. Actions come from GUIAElement.pressedButton,
/// which is set one frame after the click.
/// </summary>
public class EscScreen : MonoBehaviour {
	public static EscScreen	instance;
	
	public	bool			showing;
	public	bool			showingOption;
	public	Transform		optionMenu;
	
	Transform optionButton;
	Transform exitButton;
	GUIAElement soundButton;
	
	public float timeToAvoidEsc = -1;
	void Start() {
		optionButton = transform.Find("OptionButton");
		exitButton = transform.Find("ExitButton");
		soundButton = transform.Find("SoundOffButton").GetComponent<GUIAElement>();
		
		instance = this;
		
		// Without an option menu, the exit button takes the option button's place.
		if(optionMenu == null) {
			((GUIAElement)exitButton.GetComponent(typeof(GUIAElement))).position =
				((GUIAElement)optionButton.GetComponent(typeof(GUIAElement))).position;
		}
		
		show(false);
	}
	
	void show(bool toShow) {
		showing = toShow;
		
		// Toggles every child. When showing, the option button is then hidden again if there is no
		// option menu.
		foreach(Transform tr in transform) {
			tr.gameObject.SetActiveRecursively(toShow);
		}
		
		if(toShow)
			if(optionButton != null) 
				optionButton.gameObject.SetActiveRecursively(optionMenu != null);
		
		if(toShow)
			BaseController.c.inPause = true;
		else
			BaseController.c.inPause = false;
		
		// Reapplies the saved sound setting to all audio sources, including the ones the children
		// just re-enabled.
		BaseController.c.checkOption();
	}
	
	void Update () {
		// while the options are showing, closes them when the message box ok button is pressed
		if(instance.showing || instance.showingOption) {
			if(instance.showingOption) {
				if(GUIAElement.pressedButton == "okMessageBoxButton") {
					show(true);
					showing = true;
					showingOption = false;
					BaseController.c.inPause = true;
					optionMenu.gameObject.SetActiveRecursively(false);
				}
			}
		}
		
		if(BaseController.c.soundActive)
			soundButton.text = "Sound Off";
		else 
			soundButton.text = "Sound On";		
		
		
		if(showingOption)
			return;
		
		if(MsgBox.instance.showing) 
			return;
		
		// if MSGBOX was disabled on the step just below, it will be enabled.
		// I don't want it, so I use a timeToAvoid...
		if(Input.GetKeyDown(KeyCode.Escape) && StartStopTime.time2() > timeToAvoidEsc) {
			// 0.3 s guard on the wall clock (game time stops while paused) so one Escape press
			// cannot both close and reopen the menu.
			timeToAvoidEsc = StartStopTime.time2() + 0.3f;
			if(showing) {
				// same as pressing "Continue"
				GUIAElement.pressedButton = "ContinueButton";
			}
			else {
				// show escScreen and stop game
				show(true);
				StartStopTime.startTime(false, this);
			}
		}
		
		if(GUIAElement.pressedButton == "ExitButton") {
			// Sets the pre-pause scale at once, with no ramp, before leaving.
			Time.timeScale = StartStopTime.originalTimeScale;
			Application.LoadLevel("Intro");
		}
		else
		if(GUIAElement.pressedButton == "ContinueButton") {
			StartStopTime.startTime(true, this);
			show(false);
		}
		else 
		if(GUIAElement.pressedButton == "SoundOffButton") {
			// Toggling sound also closes the menu and resumes.
			BaseController.c.setAllSoundsStatus(!BaseController.c.soundActive);
			
			StartStopTime.startTime(true, this);
			show(false);
		}
		else 
		if(GUIAElement.pressedButton == "OptionButton") {
			show(false);
			showing = true;
			showingOption = true;
			BaseController.c.inPause = true;
			optionMenu.gameObject.SetActiveRecursively(true);
		}
	}
}
