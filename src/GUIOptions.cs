/*
 * Runs a radio-style option group. Each GUIOptionValue pairs a GUI element with a value, and the
 * element whose value matches selectedValue has its saved label wrapped in '>' and '<'. Start
 * captures the original labels before anything else, since the marking reads origText by index. It
 * then loads the value from PlayerPrefs under preferenceName, falling back to initialValue. Each
 * Update maps GUIAElement.pressedButton to an element name. When that changes the selection and
 * preferenceName is set, the new value is written to PlayerPrefs and to the static storedValues
 * dictionary, keyed by the object's name.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class GUIOptionValue
{
	public GUIAElement element;
	public string val;
	public bool enabled { get { return element.buttonEnabled; } set { element.buttonEnabled = value; } }
}

public class GUIOptions : MonoBehaviour
{
	public string preferenceName = string.Empty;
	private string _selectedValue;
	public GUIOptionValue[] values;
	public static Dictionary<string,string> storedValues = new Dictionary<string,string>();
	GUIAElement childs;
	public string initialValue;
	string[] origText;

	/// <summary>
	/// Setting the value immediately re-marks the labels.
	/// </summary>
	public string selectedValue { get { return _selectedValue; } set {
			_selectedValue = value;
			findSelectedFromValue(_selectedValue);
		} 
	}

	public static void setOption(string selectName, string v)
	{
		GUIOptions g = GameObject.Find(selectName).GetComponent<GUIOptions>();
		g.selectedValue = v;
		g.findSelectedFromValue(g.selectedValue);
	}

	public static GUIOptions Find(string selectName)
	{
		GUIOptions g = GameObject.Find(selectName).GetComponent<GUIOptions>();
		return g;
	}
		
	// Use this for initialization
	void Start()
	{
		saveTextOption();
		_selectedValue = string.Empty;

		if (preferenceName != string.Empty)
			selectedValue = PlayerPrefs.GetString(preferenceName, initialValue);
		else
			selectedValue = initialValue;
		findSelectedFromValue(selectedValue);
		storedValues[transform.name] = selectedValue;
	}

	public void saveTextOption()
	{
		origText = new string[values.Length];
		int i = 0;
		foreach (GUIOptionValue o in values) {
			origText[i] = o.element.text;
			i++;
		}
	}

	/// <summary>
	/// With vals 'a' and 'b' and labels 'Easy' and 'Hard', passing 'b' shows 'Easy' and
	/// '&gt;Hard&lt;'. A value that matches no entry leaves every label plain.
	/// </summary>
	public void findSelectedFromValue(string val)
	{
		int i = -1;
		foreach (GUIOptionValue o in values) {
			i++;
			if (o.val != val)
				o.element.text = origText[i];
			else
				o.element.text = ">" + origText[i] + "<";
		}
	}

	public void findSelectedFromGUIAElementName(string elem)
	{
		foreach (GUIOptionValue o in values) {
			// If no element has that name, selectedValue stays as it was. If several share it, the
			// last one wins.
			if (elem != o.element.transform.name)
				continue;
			selectedValue = o.val;
		}	
		findSelectedFromValue(selectedValue);
	}

	// Update is called once per frame
	void Update()
	{
		if (GUIAElement.pressedButton == string.Empty)
			return;
		string prevV = selectedValue;
		findSelectedFromGUIAElementName(GUIAElement.pressedButton);
		// Options without a preferenceName still update their labels but are not stored.
		if (prevV != selectedValue && preferenceName != string.Empty) {
			storedValues[transform.name] = selectedValue;
			PlayerPrefs.SetString(preferenceName, selectedValue);
		}
	}
}
