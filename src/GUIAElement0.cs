/*
 * Draws one label directly in its own OnGUI, using the skin's label style at an inspector-set
 * rectangle with a chosen color and alignment, then restores the style's text color.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GUIAElement0 : MonoBehaviour {
	public GUISkin			skin;
	public Color			color;
	public TextAnchor		alignment;
	public float			x;
	public float			y;
	public float			width = 200;
	public float			height = 200;
	public string			text;
	
	void Start() {
	}

	void OnGUI() {
		if(skin == null) {
			return;
		}
		
		if(!enabled)
			return;
		
		GUIStyle buttonLabelStyle = skin.label;
		buttonLabelStyle.alignment = alignment;
		Color c_old = buttonLabelStyle.normal.textColor;
		buttonLabelStyle.normal.textColor = color;

		GUIContent content = new GUIContent();
		content.text = text;
		Rect r = new Rect(x,y,width,height);
		GUI.Label(r, content, buttonLabelStyle);
		
		buttonLabelStyle.normal.textColor = c_old;
	}
}
