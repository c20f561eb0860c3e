/*
 * Replaces GUIAElement's button or label with a text field, queued in the same list and drawn by
 * GUIAlementSK. The field's contents live in NetworkMemory.input under the object's name. text is
 * reloaded from there before each draw.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GUIAElementInput : GUIAElement {
	void Start() {
	}

	void OnGUI() {
		GUIAlementSK.lText.Add(this);
	}
	
	// overrideme
	public override void doDraw() {
		if(skin == null) {
			GUI.Label(new Rect(0, 0, 200, 200), "Define a skin (3)");
			return;
		}
		
		GUIStyle buttonLabelStyle;
		if(isButton) 
			buttonLabelStyle = skin.button;
		else 
			buttonLabelStyle = skin.label;
		
		Color c_old;
		Font f_old;
		TextAnchor a_old;
		
		Texture2D background_old = buttonLabelStyle.normal.background;
		if(background != null) {
			buttonLabelStyle.normal.background = background;
		}

		c_old = buttonLabelStyle.normal.textColor;
		f_old = buttonLabelStyle.font;
		a_old = buttonLabelStyle.alignment;
		
		if(overrideColor) {
			buttonLabelStyle.normal.textColor = color;
		}
		if(overrideFont) {
			buttonLabelStyle.font = font;
		}
		if(overrideAlignment) {
			buttonLabelStyle.alignment = alignment;
		}
		
		c.text = text;
		Vector2 textSize = buttonLabelStyle.CalcSize(c);
		
		int len = text.Length;
		if(len == 0)
			len = 1;
		
		// Width and position follow the same rules as GUIAElement.doDraw.
		r.width = textSize.x / len * (len + 1);
		r.height = textSize.y;
		
		if(useYX) {
			r.x = position.x;
			r.y = position.y;
		}
		else {
			r.x = position.x;
			r.y = position.z;
		}
		
		if(overrideDim) {
			r.width = (width / 800) * BaseController.screenWidth;
			r.height = (height / 450) * BaseController.screenHeight;
		}
		else {
			if(isButton) {
				r.width += 10;
			}
		}
		
		// A name with no stored entry shows an empty field.
		if(NetworkMemory.input.ContainsKey(transform.name)) {
			text = NetworkMemory.input[transform.name];
		}
		else {
			text = string.Empty;
		}
		text = GUI.TextField(r, text, buttonLabelStyle);
		// Outside play mode the typed value is shown but not stored, so editing the scene leaves
		// the shared dictionary unchanged.
		if(Application.isPlaying) {
			NetworkMemory.input[transform.name] = text;
		}
		
		buttonLabelStyle.normal.textColor = c_old;
		buttonLabelStyle.font = f_old;
		buttonLabelStyle.alignment = a_old;
		
		if(background != null) {
			buttonLabelStyle.normal.background = background_old;
		}
	}
}
