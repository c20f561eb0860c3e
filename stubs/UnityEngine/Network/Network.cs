// Stand-in for the Unity engine: Network, the legacy network between play processes on this machine (NetworkHost carries it).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;

namespace UnityEngine
{
	public static class Network
	{
		internal static NetworkPeerType peerType;
		// This peer's number: the server (and a game without network) 0, a client the one the server gave it.
		internal static int myId;
		internal static int maxConnections;
		internal static int nextPlayerId = 1;
		internal static int nextViewId;
		internal static readonly Dictionary<int, NetworkView> views = new Dictionary<int, NetworkView>();
		// The server's buffered calls, sent to each client that connects, in the order they were made.
		internal static readonly List<(string name, int group, byte[] message)> buffered = new List<(string, int, byte[])>();
		internal static readonly List<(GameObject go, int owner)> instantiated = new List<(GameObject, int)>();

		public static float sendRate { internal get; set; } = 15f;

		public static NetworkPlayer player { get { return new NetworkPlayer(myId); } }

		static Peer server { get { return NetworkHost.Find(0); } }

		// A second call in the next scene keeps the listener and its clients.
		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
		{
			if (peerType != NetworkPeerType.Server)
			{
				try { NetworkHost.Listen(listenPort); }
				catch (SocketException e)
				{
					Engine.Log("error", $"Network.InitializeServer on port {listenPort} failed: {e.Message}");
					return NetworkConnectionError.CreateSocketOrThreadFailure;
				}
				peerType = NetworkPeerType.Server;
				myId = 0;
			}
			maxConnections = connections;
			Engine.Broadcast("OnServerInitialized");
			return NetworkConnectionError.NoError;
		}

		// The server answers with this client's number (then OnConnectedToServer) at a later network update.
		// A second call in the next scene keeps the connection.
		public static NetworkConnectionError Connect(string IP, int remotePort)
		{
			string ip = (IP ?? "").Trim();
			IPAddress a;
			if (ip.Equals("localhost", StringComparison.OrdinalIgnoreCase)) a = IPAddress.Loopback;
			else if (!IPAddress.TryParse(ip, out a) || !IPAddress.IsLoopback(a)) {
				Engine.Log("error", $"Network.Connect to {ip}:{remotePort} failed: only loopback addresses can be reached here");
				return NetworkConnectionError.ConnectionFailed;
			}
			if (peerType == NetworkPeerType.Client)
				return NetworkConnectionError.NoError;
			try { NetworkHost.Connect(a, remotePort); }
			catch (SocketException e) {
				Engine.Log("error", $"Network.Connect to {ip}:{remotePort} failed: {e.Message}");
				return NetworkConnectionError.ConnectionFailed;
			}
			peerType = NetworkPeerType.Client;
			myId = -1;
			return NetworkConnectionError.NoError;
		}

		// The player leaves at once; the server hears of it (OnPlayerDisconnected) in the network update.
		public static void CloseConnection(NetworkPlayer target, bool sendDisconnectionNotification)
		{
			Peer p = NetworkHost.Find(peerType == NetworkPeerType.Client ? 0 : target.id);
			if (p != null && (peerType == NetworkPeerType.Server || target.id == 0))
				NetworkHost.Close(p);
		}

		// Ids are unique across the peers: each peer counts in a range of its own.
		public static NetworkViewID AllocateViewID() { return new NetworkViewID((myId + 1) * 100000 + ++nextViewId); }

		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
		{
			if (peerType == NetworkPeerType.Disconnected) {
				Engine.Log("error", $"Network.Instantiate of {prefab.name} failed: not connected");
				return null;
			}
			var (clone, ids) = Spawn(prefab, position, rotation, group, myId, null);
			byte[] message = NetworkHost.Instantiate(myId, group, prefab.name, position, rotation, ids);
			if (peerType == NetworkPeerType.Server)
				buffered.Add(("Instantiate " + prefab.name, group, message));
			SendOn(message);
			return clone;
		}

		// The copy of a prefab that Network.Instantiate makes on each peer; its views get the ids
		// given, or new ones on the peer that instantiates it.
		internal static (Object, int[]) Spawn(Object prefab, Vector3 position, Quaternion rotation, int group, int owner, int[] ids)
		{
			Object clone = Object.Instantiate(prefab, position, rotation);
			GameObject go = clone as GameObject;
			if (go == null && clone is Component c)
				go = c.gameObject;
			var given = new List<int>();
			foreach (NetworkView v in go.transform.GetComponentsInChildren(typeof(NetworkView), true)) {
				v.viewID = ids != null && given.Count < ids.Length ? new NetworkViewID(ids[given.Count]) : AllocateViewID();
				v.group = group;
				v.owner = owner;
				given.Add(v.viewID.id);
			}
			instantiated.Add((go, owner));
			return (clone, given.ToArray());
		}

		// The scene's own views get the same ids on every peer (the scenes are built alike); the server owns them.
		internal static void NameSceneViews(IEnumerable<GameObject> sceneObjects)
		{
			int n = 0;
			foreach (GameObject go in sceneObjects)
				foreach (Component c in go.components)
					if (c is NetworkView v) {
						v.viewID = new NetworkViewID(--n);
						v.owner = 0;
					}
		}

		public static void Destroy(GameObject gameObject)
		{
			NetworkView v = gameObject.GetComponent<NetworkView>();
			if (v != null && peerType != NetworkPeerType.Disconnected)
				SendOn(NetworkHost.Destroy(v.viewID.id));
			DestroyHere(gameObject);
		}

		internal static void DestroyHere(GameObject gameObject)
		{
			instantiated.RemoveAll(i => ReferenceEquals(i.go, gameObject));
			Object.Destroy(gameObject);
		}

		public static void DestroyPlayerObjects(NetworkPlayer playerID)
		{
			if (peerType != NetworkPeerType.Disconnected)
				SendOn(NetworkHost.DestroyPlayerObjects(playerID.id));
			DestroyPlayerObjectsHere(playerID.id);
		}

		internal static void DestroyPlayerObjectsHere(int owner)
		{
			foreach (var (go, o) in instantiated.ToArray())
				if (o == owner)
					DestroyHere(go);
		}

		public static void RemoveRPCsInGroup(int group)
		{
			if (peerType == NetworkPeerType.Client)
				NetworkHost.Send(server, NetworkHost.RemoveRPCsInGroup(group));
			buffered.RemoveAll(b => b.group == group);
		}

		// To the server from a client (it passes it on), to every client from the server.
		internal static void SendOn(byte[] message)
		{
			if (peerType == NetworkPeerType.Client) NetworkHost.Send(server, message);
			else NetworkHost.SendAll(message);
		}

		// The network update, after Update and before LateUpdate: messages that arrived, then
		// OnSerializeNetworkView on the observed component of every view owned here, writing.
		internal static void Tick()
		{
			NetworkHost.Deliver();
			if (sendRate <= 0f || peerType == NetworkPeerType.Disconnected)
				return;
			foreach (NetworkView v in Engine.SceneComponents<NetworkView>()) {
				Component target = v.observed;
				if (v == null || !v.enabled || !v.isMine || target == null)
					continue;
				MethodInfo m = FindMethod(target.GetType(), "OnSerializeNetworkView", false);
				if (m != null)
					Call(target, m, new object[] { new BitStream(true) }, new NetworkMessageInfo { sender = player, networkView = v });
			}
		}

		internal static void ResetState()
		{
			peerType = NetworkPeerType.Disconnected;
			myId = 0;
			maxConnections = 0;
			nextPlayerId = 1;
			nextViewId = 0;
			views.Clear();
			buffered.Clear();
			instantiated.Clear();
			sendRate = 15f;
		}

		// The method of that name, any visibility, the most derived declaration first.
		internal static MethodInfo FindMethod(Type t, string name, bool rpcOnly)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (; t != null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(flags))
					if (m.Name == name && (!rpcOnly || m.IsDefined(typeof(RPC), true)))
						return m;
			return null;
		}

		// Calls m with args converted to its parameters; a trailing NetworkMessageInfo parameter gets info.
		internal static void Call(Component target, MethodInfo m, object[] args, NetworkMessageInfo info)
		{
			ParameterInfo[] ps = m.GetParameters();
			int n = ps.Length;
			bool withInfo = n > 0 && ps[n - 1].ParameterType == typeof(NetworkMessageInfo) && args.Length == n - 1;
			if (args.Length != n && !withInfo) {
				Engine.Log("error", $"RPC {m.Name} failed: {args.Length} arguments for {n} parameters");
				return;
			}
			object[] a = new object[n];
			try {
				for (int i = 0; i < n; i++)
					a[i] = i >= args.Length ? info : Convert(args[i], ps[i].ParameterType);
			} catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException) {
				Engine.Log("error", $"RPC {m.Name} failed: {e.Message}");
				return;
			}
			try {
				m.Invoke(target, a);
			} catch (TargetInvocationException t) {
				// Logged as the engine logs an exception in a message; the caller goes on.
				Exception e = t.InnerException ?? t;
				string at = (e.StackTrace ?? "").Split('\n')[0].Trim();
				Engine.Log("error", e.GetType().Name + ": " + e.Message + " " + at);
			}
		}

		static object Convert(object value, Type type)
		{
			if (value == null || type.IsInstanceOfType(value))
				return value;
			return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
