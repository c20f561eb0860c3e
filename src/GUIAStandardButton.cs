using UnityEngine;

public class GUIAStandardButton : MonoBehaviour {
	public enum GUIAStandardButton_behaviour {
		disableParent,
		boolOption
	};
	
	GUIAElement	el;
	public GUIAStandardButton_behaviour behaviour;
	
	void Start() {
		el = (GUIAElement)GetComponent(typeof(GUIAElement));
	}
	
	/// <summary>
	/// Runs on the click frame, before pressedButton is updated, which is why the toggle compares
	/// temp_pressedButton.
	/// </summary>
	public void doButtonOperation() {
		if(behaviour == GUIAStandardButton_behaviour.disableParent) {
			if(Input.GetKeyDown(KeyCode.Escape)) {
				GUIAElement.pressedButton = transform.name;
			}
			
			if(GUIAElement.pressedButton == transform.name) {
				transform.parent.gameObject.SetActiveRecursively(false);
			}
		}
		
		if(behaviour == GUIAStandardButton_behaviour.boolOption) {
			// Toggles a "1" or "0" PlayerPrefs value keyed by the object name; a missing key reads
			// as On, as the option's readers take it.
			string s = PlayerPrefs.GetString(transform.name, "1");
			
			if(GUIAElement.temp_pressedButton == transform.name) {
				if(s == "1")
					s = "0";
				else
					s = "1";
				
				PlayerPrefs.SetString(transform.name, s);
			}
			
			if(s == "1") 
				el.text = "On";
			else 
				el.text = "Off";
		}
	}
}
