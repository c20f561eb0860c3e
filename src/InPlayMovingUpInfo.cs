/*
 * Draws a label that rises up the screen and destroys its object once it has scrolled past the
 * top. Start picks the starting point, either a given screen position or the object's projected
 * world position. It measures the text before replacing underscores with spaces, then centers the
 * rectangle on that point. The static helpers spawn NetworkBase's prefab at a random spot in the
 * middle third of the screen width and the lowest fifth of its height.
 */
using UnityEngine;

public class InPlayMovingUpInfo : MonoBehaviour
{
	public static string lastMsg;
	public float starTime = -1;
	public float upSpeed;
	public string text;
	public GUISkin s;
	public bool startFromScreenPosition;
	public Vector2 screenPosition;
	Vector3 origPosition;
	GUIContent c;
	Vector2 sz;
	public static float nextMsgTime = -1;

	void Start()
	{
		if (startFromScreenPosition)
			origPosition = screenPosition;
		else
			origPosition = Camera.main.WorldToScreenPoint(transform.position);
		c = new GUIContent();
		c.text = text;
		sz = s.label.CalcSize(c);
		c.text = c.text.Replace("_", " ");
		if (starTime < 0)
			starTime = Time.time;
		origPosition.x -= sz.x / 2;
		origPosition.y -= sz.y / 2;
	}


	void OnGUI()
	{
		if (Time.time < starTime)
			return;
		Vector3 p = origPosition;
		// For example, an upSpeed of 50 with 2 seconds elapsed moves the label 100 pixels above
		// its start.
		p.y -= upSpeed * (Time.time - starTime);
		GUI.Label(
		new Rect(p.x, p.y, sz.x, sz.y), c, s.label);

		if (p.y < -sz.y)
			Destroy(gameObject);
	}

	public static void showMovingUpInfoLocal(string msg)
	{
		showMovingUpInfoLocal(msg, -1);
	}

	public static void showMovingUpInfoLocal(string msg, float _timeToWait)
	{
		Transform t = Object.Instantiate(NetworkBase.instance.movingUpInfoPrefabr, Vector3.zero, Quaternion.identity) as Transform;
		InPlayMovingUpInfo p = t.GetComponent<InPlayMovingUpInfo>();
		p.text = msg;
		// A delay of -1 makes starTime already past, so the label shows at once.
		p.starTime = Time.time + _timeToWait;
		if (_timeToWait > 1f)
			print(p.transform.name);
		p.startFromScreenPosition = true;
		p.screenPosition = new Vector2(
			Screen.width * 0.33f + Random.value * Screen.width * 0.33f,
			Screen.height * 0.8f + Random.value * Screen.height * 0.2f);
	}

	public static void showMovingUpInfo(string msg, bool toAll)
	{
		// A repeat within the one-second window also extends the window, so a message resent every
		// half second stays suppressed.
		if (msg == lastMsg && Time.time <= nextMsgTime) {
			nextMsgTime = Time.time + 1f;
			return;
		}
		lastMsg = msg;
		nextMsgTime = Time.time + 1f;
		// Networked calls with toAll go through an RPC to every peer instead of showing locally.
		if (NetworkBase.instance.connectionType == NetworkBase.ConnectionType.StandAlone || !toAll)
			showMovingUpInfoLocal(msg);
		else
			NetworkController.instance.networkView.RPC("showMovingUpInfo", RPCMode.All, msg);
	}

	public static void showMovingUpInfoDelayed(string msg, bool toAll, float _timeToWait)
	{
		print("waiting " + _timeToWait);
		showMovingUpInfoLocal(msg, _timeToWait);
	}
}
