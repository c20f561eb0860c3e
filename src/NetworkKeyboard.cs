/*
 * Tracks one networked player's keyboard state and a clamped, accumulated mouse offset, read
 * through getKey, keyDown and mousePosition the same way for local and remote players. On a
 * standalone or owned instance, OnGUI records presses and Update adds up mouse deltas.
 * OnSerializeNetworkView then sends the offset and every key state. Other instances read these
 * into the fromServer fields, which the accessors return instead. changedInput is cleared each
 * LateUpdate and each serialize tick, so a press counts as new only until then.
 */
using UnityEngine;
using System.Collections.Generic;

public class NetworkKeyboard : MonoBehaviour
{

	public static NetworkKeyboard instance = null;
	public NetworkBase.ConnectionType connectionType;

	private Dictionary<KeyCode, bool> localInput = new Dictionary<KeyCode, bool> ();
	private Vector3 localMousePosition = new Vector3 ();

	private Dictionary<KeyCode, bool> fromServerInput = new Dictionary<KeyCode, bool> ();
	private Vector3 fromServerMousePosition = new Vector3 ();

	private Dictionary<KeyCode, bool> changedInput = new Dictionary<KeyCode, bool> ();

	public bool sending;

	// Use this for initialization
	void Start ()
	{
		networkView.observed = this;
		connectionType = NetworkBase.instance.connectionType;
		if (networkView.isMine) {
			// Only an owned copy claims the static; a second owned copy is network-destroyed, so
			// instance keeps pointing at the first.
			if (instance != null) {
				Network.Destroy (gameObject);
				return;
			} else {
				instance = this;
			}

		}
	}

	void OnGUI ()
	{
		// Remote copies in a networked game ignore this machine's key events so they never
		// overwrite another player's state.
		if (NetworkBase.instance.connectionType != NetworkBase.ConnectionType.StandAlone && !networkView.isMine) {

			return;
		}
		Event e = Event.current;
		if (e.isKey) {
			if (e.type == EventType.KeyDown) {
				bool keyS = false;
				if (!localInput.TryGetValue (e.keyCode, out keyS)) {
					keyS = false;
				}
				// Held keys repeat KeyDown events; marking a change only when the stored state is
				// false makes each press register once.
				if (keyS == false) {
					localInput [e.keyCode] = true;
					changedInput [e.keyCode] = true;
				}
			}
			
			if (e.type == EventType.KeyUp) {
				localInput [e.keyCode] = false;
				changedInput [e.keyCode] = true;
			}
		}
	}

	void LateUpdate ()
	{
		changedInput.Clear ();
	}

	void Update ()
	{

		if (BaseController.c.status != GameStatusEnum.gamePlaying) {
			return;
		}

		float mousex = Input.GetAxis ("Mouse X") * sensitivity.x;
		float mousey = Input.GetAxis ("Mouse Y") * sensitivity.y;
		
		localMousePosition.x += mousex;
		localMousePosition.y += mousey;
		// With the default range of 20, a position of 19.5 plus a scaled delta of 0.8 gives 20.3,
		// which is clamped back to 20.
		localMousePosition.x = Mathf.Clamp (localMousePosition.x, -range.x, range.x);
		localMousePosition.y = Mathf.Clamp (localMousePosition.y, -range.y, range.y);
	}

	public Vector2 sensitivity = new Vector2 (0.8f, 0.8f);
	public Vector2 range = new Vector2 (20f, 20f);
	public Vector2 maxSpeed = new Vector2 (400f, 400f);

	public bool getKey (KeyCode c)
	{
		// A key held here reads as held, as a remote player's does from what it last sent.
		if (NetworkBase.instance.connectionType == NetworkBase.ConnectionType.StandAlone || networkView.isMine) {
			return Input.GetKey (c);
		}
		return keyDown (c);
	}

	public bool keyDown (KeyCode c)
	{
		if (NetworkBase.instance.connectionType == NetworkBase.ConnectionType.StandAlone || networkView.isMine) {

			if (localInput.ContainsKey (c) == false) {
				return false;
			}
			if (changedInput.ContainsKey (c) == false) {
				return false;
			}
			// True only for a key that is down and whose state changed since the last clear, i.e.
			// pressed this frame.
			return localInput [c] && changedInput [c];
		} else {
			if (fromServerInput.ContainsKey (c) == false) {
				return false;
			}
			return fromServerInput [c];
		}
	}

	public bool getMouseButton (int button)
	{
		return Input.GetMouseButton (button);
	}

	public bool getMouseButtonDown (int button)
	{
		return Input.GetMouseButtonDown (button);
	}

	public Vector3 mousePosition {
		get {
			if (NetworkBase.instance.connectionType == NetworkBase.ConnectionType.StandAlone || networkView.isMine) { 
				return localMousePosition;
			} else {
				return fromServerMousePosition;
			}
		}
	}

	void OnSerializeNetworkView (BitStream stream, NetworkMessageInfo info)
	{
		int keyCodeInt = 0;
		int dictSize = 0;
		int i = 0;
		bool keyValue = false;
		sending = stream.isWriting;
		if (sending) {
			stream.Serialize (ref localMousePosition);
			// Each key's state, not the frame's changes, which LateUpdate clears before a later tick.
			dictSize = localInput.Count;
			stream.Serialize (ref dictSize);
			foreach (KeyValuePair<KeyCode, bool> k in localInput) {
				keyCodeInt = (int)k.Key;
				stream.Serialize (ref keyCodeInt);
				keyValue = k.Value;
				stream.Serialize (ref keyValue);
			}
			changedInput.Clear();
		} else {
			changedInput.Clear();
			stream.Serialize (ref fromServerMousePosition);
			stream.Serialize (ref dictSize);
			// Pairs are read in the order the writer sent them: the key code as an int, then its
			// bool.
			for (i = 0; i < dictSize; i++) {
				stream.Serialize (ref keyCodeInt);
				stream.Serialize (ref keyValue);
				fromServerInput [(KeyCode)keyCodeInt] = keyValue;
				changedInput [(KeyCode)keyCodeInt] = keyValue;
			}
		}
			
	}
}
