/*
 * Draws a pointer texture from accumulated mouse-axis movement, skipped while the escape screen
 * shows or the game is not playing. The instance and positions are exposed through statics, and c,
 * set in Start, supplies the texture when drawing.
 */
using UnityEngine;

public class MouseControl : MonoBehaviour {
	public static MouseControl c;
	public static Vector3 mousePos = Vector3.zero;
	public static Vector3 localMousePos = Vector3.zero;
	public Vector2 sensitivity;
	public Vector2 maxSpeed;
	public Vector2 range;
	
	public Texture mouseIndicator;
	
	void Start () {
		c = this;
		localMousePos = Vector3.zero;
	}
	
	void OnGUI () {
		if(EscScreen.instance.showing){
			return;
		}
		
		if(BaseController.c.status != GameStatusEnum.gamePlaying){
			return;
		}
		
		// The pointer is virtual: axis deltas accumulate into localMousePos, clamped to ±range,
		// independent of the system cursor; once a frame, at the repaint.
		float dx = Input.GetAxis("Mouse X") * sensitivity.x;
		float dy = Input.GetAxis("Mouse Y") * sensitivity.y;
		if(Event.current.type == EventType.Repaint){
			localMousePos.x += dx;
			localMousePos.y += dy;
		}
		localMousePos.x = Mathf.Clamp(localMousePos.x, -range.x, range.x);
		localMousePos.y = Mathf.Clamp(localMousePos.y, -range.y, range.y);
		
		if(mouseIndicator != null){
			Camera c = Camera.mainCamera;
			// mousePos follows localMousePos only while an indicator texture is assigned.
			mousePos = localMousePos;
			// One unit is 16 px across and 14 px down, Y negated because GUI Y grows downward,
			// offset to screen center: (2,1) on 800×600 gives (432,286).
			Vector3 pos = new Vector3(mousePos.x * 16, -mousePos.y * 14)+ new Vector3(c.pixelWidth, c.pixelHeight) * 0.5f;
			
			// Keeps the label's top-left corner at least 80 px inside each screen edge.
			int bord = 80;
			if(pos.x < bord){
				pos.x = bord;
			}
			if(pos.x > c.pixelWidth - bord){
				pos.x = c.pixelWidth - bord;
			}
			if(pos.y < bord){
				pos.y = bord;
			}
			if(pos.y > c.pixelHeight - bord){
				pos.y = c.pixelHeight - bord;
			}
			
			
			Rect r = new Rect(pos.x, pos.y, MouseControl.c.mouseIndicator.width, MouseControl.c.mouseIndicator.height);
			GUI.Label(r, MouseControl.c.mouseIndicator);
		}
		
		
	}
}
