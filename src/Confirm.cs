/*
 * Shows a yes/no prompt built on MsgBox. showStatic stores both callbacks on the shared instance
 * and shows the text. In stand-alone mode, OnGUI answers the ok or no button by calling
 * StartStopTime.startTime(true, this) and running the inherited checkTimeOk, which hides the box
 * and then calls the matching callback.
 */
using UnityEngine;

public class Confirm : MsgBox
{
	public static Confirm instance;
	public CallbackEvent okPressed;

	public CallbackEvent noPressed;

	// Use this for initialization
	void Start()
	{
		instance = this;
		txt = transform.Find("Message").GetComponent(typeof(GUIAElement)) as GUIAElement;
	}

	void OnGUI()
	{
		if (!showing)
			return;

		if (NetworkBase.instance.connectionType == NetworkBase.ConnectionType.StandAlone) {
			if (GUIAElement.pressedButton == "okMessageBoxButton") {
				StartStopTime.startTime(true, this);
				StartCoroutine(checkTimeOk(okPressed));
			}

			if (GUIAElement.pressedButton == "noMessageBoxButton") {
				StartStopTime.startTime(true, this);
				StartCoroutine(checkTimeOk(noPressed));
			}
		}
	}

	/// <summary>
	/// Reads the static instance, so Start must already have run.
	/// </summary>
	public static void showStatic(string t, CallbackEvent onOk, CallbackEvent onNo)
	{
		instance.okPressed = onOk;
		instance.noPressed = onNo;
		instance.show(t);
	}

	public void show(string t)
	{
		txt.text = t;
		showing = true;
		gameObject.SetActiveRecursively(true);
		StartStopTime.startTime(false, this);
	}
}
