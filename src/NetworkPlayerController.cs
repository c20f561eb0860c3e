/*
 * Keeps a slot table of connected players for Unity's legacy networking and spreads game-wide
 * actions to every peer. Most actions come in pairs: a "General" method returns early on clients,
 * sends an RPC when running as server, and calls the handler directly in stand-alone mode. The
 * [RPC] method then applies the change on each machine. Slots are claimed by OnPlayerConnected on
 * the server, mirrored to peers through registerUser, and freed on disconnect. The static
 * instance, the players array and NetworkBase's connection type are the state every method shares.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NetworkPlayerController : MonoBehaviour
{

	public static NetworkPlayerController instance = null;

	public NetworkPlayerExt[] players;

	public int currentPlayerIndex = -1;


	/// <summary>
	/// Replaces any earlier instance and sizes the table to NetworkBase.instance.maxConnections, so
	/// NetworkBase must already be set up.
	/// </summary>
	void Awake ()
	{
		if (instance != null) {
			DestroyImmediate (instance);
		}
		instance = this;
		players = new NetworkPlayerExt[NetworkBase.instance.maxConnections];
		currentPlayerIndex = 0;
	}


	// Use this for initialization
	void Start ()
	{
	
		// The server or stand-alone host registers itself like an incoming player, so it holds a
		// slot before findPlayer runs below.
		if (NetworkBase.isServerOrStandAlone ()) {
			OnPlayerConnected (Network.player);
		}
		// The local player must already hold a slot, because i is used directly as an index into
		// playerKeyboard.
		int i = findPlayer (Network.player);
		Transform playerKeyb = NetworkBase.instance.playerKeyboard [i];
		if (NetworkBase.instance.connectionType != NetworkBase.ConnectionType.StandAlone) {
			NetworkKeyboard nk = playerKeyb.GetComponent<NetworkKeyboard> ();
			// Buffered to all peers, so players who join later also bind this keyboard.
			networkView.RPC ("bindKeyboardToPlayer", RPCMode.AllBuffered, nk.networkView.viewID, Network.player, NetworkBase.instance.playerName);
		}
		if (NetworkBase.instance.connectionType == NetworkBase.ConnectionType.StandAlone) {
		NetworkKeyboard nk = playerKeyb.GetComponent<NetworkKeyboard> ();
		bindKeyboardToPlayer (nk.networkView.viewID, Network.player, NetworkBase.instance.playerName);
		}
		// Makes this component the object the NetworkView observes.
		networkView.observed=this;
	}

	/// <summary>
	/// Linear scan that skips empty slots and returns the first matching index, or -1 when the
	/// player holds no slot.
	/// </summary>
	public int findPlayer (NetworkPlayer player)
	{
	
		for (int i=0; i<players.Length; i++) {
			if (players [i] == null) {
				continue;	   
			}
			if (players [i].player == player) {
				return i;
			}
		}
		return -1;
	}


	public void OnPlayerConnected (NetworkPlayer player)
	{
		if (NetworkBase.instance.toDebug) {
			print ("New Connection from " + player.ipAddress);
		}

		// Joining is only accepted before play starts; in any other status the connection is
		// closed and the method stops.
		if (BaseController.c.status!=GameStatusEnum.gameConfiguration && BaseController.c.status!=GameStatusEnum.gameBeforeStart) {
			print("Connection allowed only during configuration");
			Network.CloseConnection(player,true);
			return;
		}

		// Finds the first empty slot; i ends at players.Length when all are taken. For example,
		// with four slots and slots 0 and 1 filled, i stops at 2.
		int i = 0;
		for (i=0; i<players.Length; i++) {
			if (players [i] != null) {
				continue;
			}
			break;
		}
		if (i == players.Length) {
			print ("No room for incoming player");
			Network.CloseConnection (player, true);
			return;
		}
		// The server registers locally first, then buffers the same slot index to the other peers
		// so every table matches.
		registerUser (player, i);
		
		if (NetworkBase.instance.connectionType == NetworkBase.ConnectionType.Server) {
			networkView.RPC ("registerUser", RPCMode.OthersBuffered, player, i);
		} else if (NetworkBase.instance.connectionType == NetworkBase.ConnectionType.StandAlone) {

		}
	}

	[RPC]
	public void registerUser (NetworkPlayer player, int i)
	{
		if (NetworkBase.instance.toDebug) {
			print ("registering user " + i);
		}
		if (player != Network.player) {
			InPlayMovingUpInfo.showMovingUpInfo("New player connected",true);
		} else {
			currentPlayerIndex =i;
		}
		// A fresh entry replaces whatever occupied slot i; for the local player currentPlayerIndex
		// records its own slot.
		NetworkPlayerExt n = new NetworkPlayerExt ();
		n.player = player;
		players [i] = n;
		if (player == Network.player) {
			currentPlayerIndex = i;
		}
	}


	public void OnConnectedToServer ()
	{

	}

	public void OnPlayerDisconnected (NetworkPlayer player)
	{
		if (NetworkBase.instance.toDebug) {
			print ("Disconnection from " + player.ipAddress);
		}
		int i = findPlayer (player);
		if (i == -1) {
			print ("Player not found");
		}
			
		// The player's network objects are destroyed even when no slot is found; the slot is freed
		// afterwards so a new connection can reuse it.
		Network.DestroyPlayerObjects (player);
		if (i != -1) {
			players [i] = null;
		}
	}


	public void loadLevel (int i)
	{

		if (NetworkBase.isClient ()) {
			return;
		}
		print ("sending load level");
		// Only this overload sets gameLevelLoading; the string overload leaves the status
		// unchanged.
		BaseController.c.status = GameStatusEnum.gameLevelLoading;
		if (NetworkBase.isServer ()) {
			StartCoroutine (loadLevelCoroutine (string.Empty, i));
		} else if (NetworkBase.isStandAlone ()) {
			rpc_loadLevelInt (i);
		}
	}

	public void loadLevel (string s)
{

		if (NetworkBase.isClient ()) {
			return;
		}
		print ("sending load level");
		if (NetworkBase.isServer ()) {
			StartCoroutine (loadLevelCoroutine (s, -1));
		} else if (NetworkBase.isStandAlone ()) {
			rpc_loadLevelString (s);
		}
	}

	public IEnumerator loadLevelCoroutine (string level, int levelInt)
	{
		// Yields frames while w.wait(0.7f) returns true, before and after sending the load
		// command.
		WaitData w = new WaitData ();
		while (w.wait(0.7f)) {
			yield return 0;
		}
		// Clears buffered RPCs in group 0, so later joiners do not replay commands from the
		// previous level.
		Network.RemoveRPCsInGroup (0);
		// string.Empty selects the index path; loadLevel(int) passes it with the index, while
		// loadLevel(string) passes -1 as the unused index.
		if (level != string.Empty) {
			networkView.RPC ("rpc_loadLevelString", RPCMode.AllBuffered, level);
		} else {
			networkView.RPC ("rpc_loadLevelInt", RPCMode.AllBuffered, levelInt);
		}
		while (w.wait(0.7f)) {
			yield return 0;
		}
	}

	[RPC]
	public virtual void rpc_loadLevelInt (int level)
	{
		print ("Load level");
		Application.LoadLevel (level);
	}

	[RPC]
	public virtual void rpc_loadLevelString (string level)
	{
		print ("Load level");
		Application.LoadLevel (level);
	}


	[RPC]
	public void bindKeyboardToPlayer (NetworkViewID n, NetworkPlayer p, string playerName)
	{

		if (NetworkBase.instance.toDebug) {
			print ("bindKeyboardToPlayer binding player");
		}

		// When the player is found, the keyboard object is renamed "PlayerKeyb" plus its slot and
		// stored with the name. Its NetworkView is also marked in objectToDestroy.
		int i = findPlayer (p);

		if (i == -1) {
			print ("Player not found " + playerName);
		} else {
			Transform k = NetworkView.Find(n).transform;
			k.name="PlayerKeyb"+i;
			players [i].keyboard = k.GetComponent<NetworkKeyboard> ();
			players [i].objectToDestroy [k.networkView] = true;
			players [i].playerName = playerName;
		}
		// Runs whether or not the player was found.
		if (BaseController.c.status == GameStatusEnum.gameBeforeStart) {
			BaseController.c.status = GameStatusEnum.gameConfiguration;
		}
	}

	public void startCountDownGeneral ()
	{

		if (NetworkBase.isClient ()) {
			return;
		}
		if (NetworkBase.isServer ()) {
			print ("send start count down");
			// Buffered so late joiners also start the countdown.
			networkView.RPC ("startCountDown", RPCMode.AllBuffered);
		} else {
			startCountDown ();
		}
	}

	[RPC]
	public void startCountDown ()
	{

		if (NetworkBase.instance.toDebug) {
			print ("start count down");
		}

		// Without a CountDown object, play begins at once.
		if (CountDown.instance != null) {
			CountDown.instance.StartCoroutine (CountDown.instance.countDownEffect ());
		} else {
			BaseController.c.status = GameStatusEnum.gamePlaying;// IN PLAY ARE READY
		}
	}

	public void showMsgBoxGeneral (string t, bool doWritingEffect, float timeToWait)
	{
		if (NetworkBase.isClient ()) {
			return;
		}
		if (NetworkBase.isServer ()) {
			// Unbuffered, so only peers connected now see the message.
			networkView.RPC ("showMsgBox", RPCMode.All, t, doWritingEffect, timeToWait);
		} else {
			showMsgBox (t, doWritingEffect, timeToWait);
		}
	}

	[RPC]
	public void showMsgBox (string t, bool doWritingEffect, float timeToWait)
	{
		MsgBox.instance.show(t,doWritingEffect,timeToWait);

	}

	[RPC]
	public void showMovingUpInfo (string msg)
	{
		InPlayMovingUpInfo.showMovingUpInfoLocal(msg);
	}

	[RPC]
	public void assignInput (int i, NetworkViewID v)
	{
		if (NetworkBase.instance.toDebug) {
			print ("Assign input start");
		}
		Transform n = NetworkView.Find (v).transform;
			// Every KeyboardControlled component on the object gets the keyboard bound to slot i.
			Component[] tList = n.GetComponents(typeof(Component));
			foreach (Component a in tList) {
				if (a is KeyboardControlled) {
					(a as KeyboardControlled).keyboardInput = players [i].keyboard;
					if (NetworkBase.instance.toDebug) {
						print ("Assign input " + i + " to object " + v + " " + a.transform.name);
					}
				}
			}
	}

	public void assignInputGeneral (int i, NetworkViewID v)
	{
		// Empty slots are ignored; clients fall through both branches and do nothing.
		if (instance.players [i] == null) {
			return;
		}
		if (NetworkBase.isServer ()) {
			// If I am the server
			instance.networkView.RPC ("assignInput", RPCMode.All, i, v);
		} else if (NetworkBase.isStandAlone ()) {
			//If I don't I just set it 
			instance.assignInput (i, v);
		}
	}

	public void changeViewGeneral (NetworkPlayer p, NetworkViewID v)
	{

		if (NetworkBase.instance.connectionType == NetworkBase.ConnectionType.Server) {
			if ((NetworkBase.instance.toDebug)) {
				print ("send request changeView to " + NetworkView.Find (v).transform.name + "  player " + p);
			}
			// Sent to all peers, but only the target player acts on it in changeView.
			instance.networkView.RPC ("changeView", RPCMode.All, p, v);
		}
	}

	[RPC]
	public void changeView (NetworkPlayer p, NetworkViewID v)
	{
		if (Network.player != p) {
			return;
		}

		// The target allocates the new ID itself, so the view becomes owned by that player.
		NetworkViewID n = Network.AllocateViewID ();
		if (NetworkBase.instance.toDebug) {
			print ("changeView to " + NetworkView.Find (v).transform.name + "  player " + p + " new view " + n);
		}
		NetworkView netView = NetworkView.Find (v);
		netView.viewID = n;
		// Peers still know the object by its old ID v, so both IDs are sent and buffered for later
		// joiners.
		networkView.RPC ("assignView", RPCMode.OthersBuffered, v, n);
	}

	[RPC]
	public void assignView (NetworkViewID v, NetworkViewID nv)
	{
		if (NetworkBase.instance.toDebug) {
			print ("assign view to " + NetworkView.Find (v).transform.name + "   new view " + nv);
		}
		NetworkView netView = NetworkView.Find (v);
		netView.viewID = nv;
	}



	public void setSendRateGeneral (int sendRate)
	{
		// Unbuffered, so players who join later keep their own send rate.
		if (!NetworkBase.isServer ()) {
			return;
		}
		if (NetworkBase.instance.toDebug) {
			print ("setting send rate to " + sendRate);
		}
		instance.networkView.RPC ("setSendRate", RPCMode.All, sendRate);
	}

	[RPC]
	public void setSendRate (int sendRate)
	{
		Network.sendRate = sendRate;
	}

	public void setValueToNetworkInputDictionaryGeneral (string key, string value)
	{
		if (NetworkBase.isClient ()) {
			return;
		}
		if (NetworkBase.isServer ()) {
			// If I am the server
			networkView.RPC ("setValueToNetworkInputDictionary", RPCMode.AllBuffered, key, value);
		} else {
			//If I don't I just set it 
			setValueToNetworkInputDictionary (key, value);
		}
	}

	[RPC]
	public void setValueToNetworkInputDictionary (string key, string value)
	{
		NetworkMemory.input [key] = value;
	}

	public void setTimeScaleGeneral (float scale)
	{
		if (NetworkBase.isClient ()) {
			return;
		}
		if (NetworkBase.isServer ()) {
			// If I am the server
			networkView.RPC ("setTimeScale", RPCMode.AllBuffered, scale);
		} else {
			//If I don't I just set it 
			setTimeScale (scale);
		}
	}

	[RPC]
	public void setTimeScale (float scale)
	{
		Time.timeScale = scale;
	}

	public void setPressedButtonGeneral (string buttonName)
	{
		if (NetworkBase.isClient ()) {
			return;
		}
		// Only the server broadcasts; both clients and stand-alone stop here.
		if (NetworkBase.isStandAlone ()) {
			return;
		}
		networkView.RPC ("setPressedButton", RPCMode.AllBuffered, buttonName);
	}

	[RPC]
	public void setPressedButton (string buttonName)
	{
		GUIAElement.network_pressedButton = buttonName;
	}

	// Update is called once per frame
	void Update ()
	{
	
	}
}
