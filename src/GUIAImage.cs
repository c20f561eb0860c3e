/*
 * Draws a background texture through the skin's label style, either at rectangle r or stretched
 * over the whole screen. OnGUI queues it in lImg0 when index is 0 and in lImg1 otherwise.
 * GUIAlementSK draws those two lists, in that order, before any text element.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GUIAImage : MonoBehaviour {
	public int		index;
	public bool		allScreen;
	public Texture2D background;
	public GUISkin	skin;
	
	[HideInInspector]
	public Rect r = new Rect();
	
	GUIContent c = new GUIContent();
	
	void Start() {
	}
	
	void OnGUI() {
		if(index == 0) {
			GUIAlementSK.lImg0.Add(this);
		}
		else {
			GUIAlementSK.lImg1.Add(this);
		}
	}
	
	// overrideme
	public void doDraw() {
		if(skin == null) {
			GUI.Label(new UnityEngine.Rect(0, 0, 200, 200), "Define a skin (2)");
			return;
		}
		
		GUIStyle labelStyle = skin.label;
		Texture2D background_old = labelStyle.normal.background;
		if(background != null) {
			labelStyle.normal.background = background;
		}
		
		
		if(allScreen) {
			r.xMin = 0;
			r.yMin = 0;
			r.xMax = Screen.width;
			r.yMax = Screen.height;
		}
		
		GUI.Label(r, c, labelStyle);
		
		if(background != null) {
			labelStyle.normal.background = background_old;
		}
	}
}
