/*
 * Lays out and draws a label or button from a shared skin, with optional overrides of color, font,
 * alignment, size and background. OnGUI only queues the element; GUIAlementSK calls doDraw later.
 * A click records the object's name in temp_pressedButton, may send it over the network and runs
 * any GUIAStandardButton on the object. GUIAlementSK then turns it into pressedButton.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GUIAElement : MonoBehaviour {
	public static string	pressedButton = string.Empty;
	public static string	temp_pressedButton = string.Empty;
	public static string	network_pressedButton = string.Empty;

	public GUISkin			skin;
	
	public bool				overrideColor;
	public Color			color;
	
	public bool				overrideFont;
	public Font				font;
	
	public bool				overrideDim;
	public float			width;
	public float			height;
	
	public string			text;
	
	public bool				isButton;
	
	public bool				overrideAlignment;
	public TextAnchor		alignment;
	
	public Texture2D		background;
	
	public Vector3			position;
	public bool				useYX = true;
	
	public float			moveFactor = 1;

	public bool		serverOnly = true;
	
	// if true, it will be sent to other players and this will be the click
	// for both
	public bool		broadcast = true;
	
	public bool		buttonEnabled = true;
	
	protected GUIContent c = new GUIContent();
	protected Rect r = new Rect();

	void Start() {
	}

	void OnGUI() {
		GUIAlementSK.lText.Add(this);
	}
	
	// overrideme
	public virtual void doDraw() {
		if(skin == null) {
			GUI.Label(new Rect(0, 0, 200, 200), "Define a skin");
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
		
		// The style belongs to the skin and is shared by every element using it, so its old values
		// are saved here and restored after drawing.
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
		
		// Adds one average character of width: "Play" measured at 40 pixels gives 40 / 4 * 5 = 50.
		// Empty text counts as one character, which doubles the measured width.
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
			// Sizes are given against an 800 by 450 layout and scaled to the static screen size:
			// with the default 800 by 500, height 45 becomes 50.
			r.width = (width / 800) * BaseController.screenWidth;
			r.height = (height / 450) * BaseController.screenHeight;
		}
		else {
			if(isButton) {
				r.width += 10;
			}
		}
		
		if(!buttonEnabled) {
			buttonLabelStyle.normal.textColor = new Color(0.2f, 0.2f, 0.2f);
		}
		
		if(!isButton) {
			GUI.Label(r, c, buttonLabelStyle);
		}
		else {
			if(GUI.Button(r, c, buttonLabelStyle) && buttonEnabled) {
				// A click counts only when the button is not server-only or this side is the
				// server or standalone; otherwise the player gets a message instead.
				if(
					!serverOnly || (
						serverOnly && NetworkBase.isServerOrStandAlone()
					)
				) {
					GUIAElement.temp_pressedButton = transform.name;
					if(broadcast)
						NetworkController.instance.setPressedButtonGeneral(
							GUIAElement.temp_pressedButton
						);
					
					GUIAStandardButton sb = GetComponent<GUIAStandardButton>();
					if(sb != null) {
						sb.doButtonOperation();
					}
				}
				else {
					InPlayMovingUpInfo.showMovingUpInfo("Allowed only on server", true);
				}
				
			}
		}
		
		buttonLabelStyle.normal.textColor = c_old;
		buttonLabelStyle.font = f_old;
		buttonLabelStyle.alignment = a_old;
		
		if(background != null) {
			buttonLabelStyle.normal.background = background_old;
		}
	}
}
