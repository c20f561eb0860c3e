/*
 * Runs a multiplayer session on Unity's legacy networking. It keeps connected players in a
 * fixed-size slot array, binds each player's keyboard object to its slot, and relays session-wide
 * actions (level loads, countdown, message boxes, time scale, shared values and button presses) to
 * every peer. Most actions come in pairs: a "General" method does nothing on clients, sends an RPC
 * when acting as server, or calls the RPC body directly in standalone mode. Awake must run before
 * Start and before any connection callback, because it sets the static instance and sizes the slot
 * array.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NetworkPlayerExt
{
	public NetworkPlayer player;
	/// <summary>
	/// bindKeyboardToPlayer adds the player's keyboard view here with the value true.
	/// </summary>
	public Dictionary<NetworkView, bool> objectToDestroy = new Dictionary<NetworkView, bool>();
	public NetworkKeyboard keyboard;
	public string playerName;

}

/// <summary>
/// Values written through this indexer are pushed from the server to all peers, and each peer keeps
/// its own copy.
/// </summary>
public class NetworkMemory : Dictionary<string, string>
{
	public static NetworkMemory input = new NetworkMemory();

	/// <summary>
	/// Reading a missing key gives an empty string instead of throwing a KeyNotFoundException.
	/// </summary>
	public new string this[string key] {
		get {
			if (ContainsKey(key))
				return base[key];
			return string.Empty;
		}
		set {
			// On a server this sends a buffered RPC, and that RPC also runs locally and writes the
			// same value again. On a client the forwarding call returns at once, so only the local
			// copy changes.
			if (NetworkController.instance != null)
				NetworkController.instance.setValueToNetworkInputDictionaryGeneral(key, value);
			base[key] = value;
		}
	}
}

public class NetworkController : MonoBehaviour
{
	public static NetworkController instance = null;
	public Transform playerKeyboard;
	public NetworkPlayerExt[] players;
	public int currentPlayerIndex = -1;

	void Awake()
	{
		instance = this;
		// One slot per allowed connection. A player's slot index is the number that registerUser,
		// assignInput and the keyboard names use.
		players = new NetworkPlayerExt[NetworkBase.instance.maxConnections];
		currentPlayerIndex = 0;
	}
	
	// Use this for initialization
	void Start()
	{
		// Unity does not raise OnPlayerConnected for the server's own player, so the host
		// registers itself here.
		if (NetworkBase.isServerOrStandAlone()) {
			OnPlayerConnected(Network.player);
		}

		if (NetworkBase.instance.connectionType != NetworkBase.ConnectionType.StandAlone) {
			Transform t = Network.Instantiate(playerKeyboard, Vector3.zero, Quaternion.identity, 0) as Transform;
			NetworkKeyboard n = t.GetComponent<NetworkKeyboard>();
			// AllBuffered means peers that join later also replay this binding and attach the
			// keyboard to the right slot.
			networkView.RPC("bindKeyboardToPlayer", RPCMode.AllBuffered, n.networkView.viewID, Network.player, NetworkBase.instance.playerName);
		}
		if (NetworkBase.instance.connectionType == NetworkBase.ConnectionType.StandAlone) {	
			Transform t = Instantiate(playerKeyboard, Vector3.zero, Quaternion.identity) as Transform;
			NetworkKeyboard n = t.GetComponent<NetworkKeyboard>();
			bindKeyboardToPlayer(n.networkView.viewID, Network.player, NetworkBase.instance.playerName);
		}
		networkView.observed = this;
	}

	/// <summary>
	/// Linear scan that skips empty slots. Returns -1 when the player holds no slot.
	/// </summary>
	public int findPlayer(NetworkPlayer player)
	{
		for (int i = 0; i < players.Length; i++) {
			if (players[i] == null)
				continue;
			if (players[i].player == player)
				return i;
		}
		return -1;
	}

	public void OnPlayerConnected(NetworkPlayer player)
	{
		if (NetworkBase.instance.toDebug)
			print("New Connection from " + player.ipAddress);
		// A server refuses joins unless the game is still in configuration or before start.
		if (NetworkBase.instance.connectionType == NetworkBase.ConnectionType.Server && 
			BaseController.c.status != GameStatusEnum.gameConfiguration && BaseController.c.status != GameStatusEnum.gameBeforeStart) {
			print("Connection allowed only during configuration. Actual staus: " + BaseController.c.status);
			Network.CloseConnection(player, true);
			return;
		}
			
		// Picks the first free slot. With slots [A, null, C] the loop stops at i = 1. If every
		// slot is full, i ends at players.Length.
		int i = 0;
		for (i = 0; i < players.Length; i++) {
			if (players[i] == null)
				break;
		}
		if (i == players.Length) {
			print("No room for incoming player");
			Network.CloseConnection(player, true);
			return;
		}
		registerUser(player, i);
		if (NetworkBase.instance.connectionType == NetworkBase.ConnectionType.Server) {
			// OthersBuffered because the server has already registered locally. Buffering lets
			// late joiners rebuild the whole slot table in order.
			networkView.RPC("registerUser", RPCMode.OthersBuffered, player, i);
		}
	}

	[RPC]
	public void registerUser(NetworkPlayer player, int i)
	{
		if (NetworkBase.instance.toDebug)
			print("registering user " + i);
		if (player != Network.player)
			InPlayMovingUpInfo.showMovingUpInfo("New player connected", true);
		else {
			InPlayMovingUpInfo.showMovingUpInfo("Successfully connected", true);
			currentPlayerIndex = i;
		}
		NetworkPlayerExt n = new NetworkPlayerExt();
		n.player = player;
		players[i] = n;
		if (player == Network.player)
			currentPlayerIndex = i;
	}

	public void OnConnectedToServer()
	{
	}

	public void OnPlayerDisconnected(NetworkPlayer player)
	{
		if (NetworkBase.instance.toDebug)
			print("Disconnection from " + player.ipAddress);
		// The player's network objects are destroyed even when no slot matches.
		int i = findPlayer(player);
		if (i == -1)
			print("Player not found");
		Network.DestroyPlayerObjects(player);
		if (i != -1)
			players[i] = null;
	}

	public void loadLevel(int i)
	{
		if (NetworkBase.isClient())
			return;
		print("sending load level");
		BaseController.c.status = GameStatusEnum.gameLevelLoading;
		if (NetworkBase.isServer())
			StartCoroutine(loadLevelCoroutine(string.Empty, i));
		else if (NetworkBase.isStandAlone())
			rpc_loadLevelInt(i);
	}

	public void loadLevel(string s)
	{
		if (NetworkBase.isClient())
			return;
		print("sending load level");
		if (NetworkBase.isServer())
			StartCoroutine(loadLevelCoroutine(s, -1));
		else if (NetworkBase.isStandAlone())
			rpc_loadLevelString(s);
	}

	public IEnumerator loadLevelCoroutine(string level, int levelInt)
	{
		// Yields one frame at a time while w.wait(0.7f) returns true, both before and after the
		// load RPC is sent.
		WaitData w = new WaitData();
		while (w.wait(0.7f))
			yield return 0;
		// Clears the buffered RPCs of group 0, including the buffered keyboard instantiations and
		// bindings, so late joiners do not replay calls from the old scene. The buffered load RPC
		// sent next makes them load the current level instead.
		Network.RemoveRPCsInGroup(0);
		if (level != string.Empty)
			networkView.RPC("rpc_loadLevelString", RPCMode.AllBuffered, level);
		else
			networkView.RPC("rpc_loadLevelInt", RPCMode.AllBuffered, levelInt);			
		while (w.wait(0.7f))
			yield return 0;
	}

	[RPC]
	public virtual void rpc_loadLevelInt(int level)
	{
		print("Load level");
		Application.LoadLevel(level);
	}

	[RPC]
	public virtual void rpc_loadLevelString(string level)
	{
		print("Load level");
		Application.LoadLevel(level);
	}

	[RPC]
	public void bindKeyboardToPlayer(NetworkViewID n, NetworkPlayer p, string playerName)
	{
		if (NetworkBase.instance.toDebug)
			print("bindKeyboardToPlayer binding player");
		int index = findPlayer(p);
		if (index == -1)
			print("Player not found");
		else {
			// Keyboards are named by slot, so slot 2 gives "PlayerKeyb2".
			Transform t = NetworkView.Find(n).transform;
			t.name = "PlayerKeyb" + index;
			players[index].keyboard = t.GetComponent<NetworkKeyboard>();
			players[index].objectToDestroy[t.networkView] = true;
			players[index].playerName = playerName;
		}
		// The first keyboard binding moves the game from before start into configuration.
		if (BaseController.c.status == GameStatusEnum.gameBeforeStart)
			BaseController.c.status = GameStatusEnum.gameConfiguration;
	}

	public void startCountDownGeneral()
	{
		if (NetworkBase.isClient())
			return;
		if (NetworkBase.isServer()) {
			print("send start count down");
			networkView.RPC("startCountDown", RPCMode.AllBuffered);
		} else
			startCountDown();
	}

	[RPC]
	public void startCountDown()
	{
		if (NetworkBase.instance.toDebug)
			print("start count down");
		// With no CountDown object the game goes straight to playing. A countdown that has already
		// finished is not restarted.
		if (CountDown.instance != null) {
			if (!CountDown.instance.finished)
				CountDown.instance.StartCoroutine(CountDown.instance.countDownEffect());
		} else
			BaseController.c.status = GameStatusEnum.gamePlaying;
	}

	public void showMsgBoxGeneral(string t, bool doWritingEffect, float timeToWait)
	{
		if (NetworkBase.isClient())
			return;
		// Unbuffered RPCMode.All, so peers that join later do not see earlier message boxes.
		if (NetworkBase.isServer())
			networkView.RPC("showMsgBox", RPCMode.All, t, doWritingEffect, timeToWait);
		else if (NetworkBase.isStandAlone())
			showMsgBox(t, doWritingEffect, timeToWait);
	}

	[RPC]
	public void showMsgBox(string t, bool doWritingEffect, float timeToWait)
	{
		MsgBox.instance.show(t, doWritingEffect, timeToWait);
	}

	[RPC]
	public void showMovingUpInfo(string msg)
	{
		InPlayMovingUpInfo.showMovingUpInfoLocal(msg);
	}

	[RPC]
	public void assignInput(int i, NetworkViewID v)
	{
		if (NetworkBase.instance.toDebug)
			print("Assign input start");
		// Gives slot i's keyboard to every KeyboardControlled component on the object. Slot i must
		// already be registered on every receiving peer.
		Transform t = NetworkView.Find(v).transform;
		Component[] components = t.GetComponents(typeof(Component));
		foreach (Component c in components) {
			if (c is KeyboardControlled) {
				(c as KeyboardControlled).keyboardInput = players[i].keyboard;
				if (NetworkBase.instance.toDebug)
					print("Assign input " + i + " to object " + v + " " + c.transform.name);
			}
		}
	}

	public void assignInputGeneral(int i, NetworkViewID v)
	{
		// An empty slot makes this a no-op in every mode.
		if (instance.players[i] == null)
			return;
		if (NetworkBase.isServer())
			instance.networkView.RPC("assignInput", RPCMode.All, i, v);
		else if (NetworkBase.isStandAlone()) {
			instance.assignInput(i, v);
		}
	}

	public void changeViewGeneral(NetworkPlayer p, NetworkViewID v)
	{
		if (NetworkBase.instance.connectionType == NetworkBase.ConnectionType.Server) {
			if (NetworkBase.instance.toDebug)
				print("send request changeView to " + NetworkView.Find(v).transform.name + "  player " + p);
			instance.networkView.RPC("changeView", RPCMode.All, p, v);
		}
	}
	
	[RPC]
	public void changeView(NetworkPlayer p, NetworkViewID v)
	{
		// Only the targeted player handles this. It allocates a view ID it owns for the object,
		// then tells the other peers to remap the old ID to the new one.
		if (Network.player != p)
			return;
		NetworkViewID nv = Network.AllocateViewID();
		if (NetworkBase.instance.toDebug)
			print("changeView to " + NetworkView.Find(v).transform.name + "  player " + p + " new view " + nv);
		NetworkView n = NetworkView.Find(v);
		n.viewID = nv;
		networkView.RPC("assignView", RPCMode.OthersBuffered, v, nv);
	}
	
	[RPC]
	public void assignView(NetworkViewID v, NetworkViewID nv)
	{
		if (NetworkBase.instance.toDebug)
			print("assign view to " + NetworkView.Find(v).transform.name + "   new view " + nv);
		NetworkView n = NetworkView.Find(v);
		n.viewID = nv;
	}

	public void setSendRateGeneral(int sendRate)
	{
		// Only a server changes the send rate, and the RPC applies it on every peer, the server
		// included.
		if (!NetworkBase.isServer())
			return;
		if (NetworkBase.instance.toDebug)
			print("setting send rate to " + sendRate);
		instance.networkView.RPC("setSendRate", RPCMode.All, sendRate);
	}

	[RPC]
	public void setSendRate(int sendRate)
	{
		Network.sendRate = sendRate;
	}

	public void setValueToNetworkInputDictionaryGeneral(string key, string value)
	{
		if (NetworkBase.isClient())
			return;
		if (NetworkBase.isServer())
			networkView.RPC("setValueToNetworkInputDictionary", RPCMode.AllBuffered, key, value);
		else if (NetworkBase.isStandAlone())
			setValueToNetworkInputDictionary(key, value);
	}

	/// <summary>
	/// Writes through the base Dictionary indexer, which skips NetworkMemory's setter, so receiving
	/// the value does not broadcast it again.
	/// </summary>
	[RPC]
	public void setValueToNetworkInputDictionary(string key, string value)
	{
		((Dictionary<string, string>)NetworkMemory.input)[key] = value;
	}

	public void setTimeScaleGeneral(float scale)
	{
		if (NetworkBase.isClient())
			return;
		if (NetworkBase.isServer())
			networkView.RPC("setTimeScale", RPCMode.AllBuffered, scale);
		else if (NetworkBase.isStandAlone())
			setTimeScale(scale);
	}

	[RPC]
	public void setTimeScale(float scale)
	{
		// A scale of 0 freezes time-based updates and 1 restores normal speed. The buffered RPC
		// also applies the current scale to late joiners.
		Time.timeScale = scale;
	}

	public void setPressedButtonGeneral(string buttonName)
	{
		// Clients and standalone only record the press locally in temp_pressedButton. A server
		// broadcasts it into network_pressedButton on all peers and clears its own temp value.
		if (NetworkBase.isClient()) {
			GUIAElement.temp_pressedButton = buttonName;
			return;
		}
		if (NetworkBase.isStandAlone()) {
			GUIAElement.temp_pressedButton = buttonName;
			print(GUIAElement.temp_pressedButton);
			return;
		}
		networkView.RPC("setPressedButton", RPCMode.AllBuffered, buttonName);
		GUIAElement.temp_pressedButton = string.Empty;
	}

	[RPC]
	public void setPressedButton(string buttonName)
	{
		GUIAElement.network_pressedButton = buttonName;
	}

	void Update()
	{
	}
}
