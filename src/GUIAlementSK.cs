/*
 * Draws all queued GUI elements in one pass and settles which button counts as pressed. Elements
 * add themselves during their OnGUI; this OnGUI draws image layer 0, then layer 1, then text, so
 * text sits on top. LateUpdate empties the lists and moves a network press, ahead of a local one,
 * into pressedButton, where it stays for one frame.
 */
using System.Collections.Generic;

using UnityEngine;

[ExecuteInEditMode]
public class GUIAlementSK : MonoBehaviour {
	public static GUIAlementSK	instance;
	public static List<GUIAElement>	 	lText = new List<GUIAElement>();
	public static List<GUIAImage> 		lImg0 = new List<GUIAImage>();
	public static List<GUIAImage> 		lImg1 = new List<GUIAImage>();
	
    void Start() {
		if(instance != null && instance != this) {
			print("destroying since already present instance" + instance.transform.name);
			return;
		}
		
		GUIAElement.network_pressedButton = string.Empty;
		GUIAElement.temp_pressedButton = string.Empty;
		GUIAElement.pressedButton = string.Empty;
		instance = this;		
	}
	
	void OnGUI() {
		foreach(GUIAImage i in lImg0) {
			i.doDraw();
		}
		foreach(GUIAImage i in lImg1) {
			i.doDraw();
		}
		foreach(GUIAElement item in lText) {
			item.doDraw();
		}
	}
	
	void LateUpdate() {
		lImg0.Clear();
		lImg1.Clear();
		lText.Clear();
		if(GUIAElement.network_pressedButton != string.Empty) {
			GUIAElement.pressedButton = GUIAElement.network_pressedButton;
			GUIAElement.network_pressedButton = string.Empty;
		}
		else {
			GUIAElement.pressedButton = GUIAElement.temp_pressedButton;
			GUIAElement.temp_pressedButton = string.Empty;
		}
	}

}
