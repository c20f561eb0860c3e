// Stand-in for the Unity engine: Network, the legacy network with one peer in this process and no sockets.
using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;

namespace UnityEngine
{
	public static class Network
	{
		internal static NetworkPeerType peerType;
		internal static int maxConnections;
		internal static readonly List<NetworkPlayer> remotes = new List<NetworkPlayer>();
		internal static int nextPlayerId = 1;
		internal static int nextViewId;
		internal static readonly Dictionary<int, NetworkView> views = new Dictionary<int, NetworkView>();
		internal static readonly List<(string name, int group)> buffered = new List<(string, int)>();
		internal static readonly List<(GameObject go, int owner)> instantiated = new List<(GameObject, int)>();

		public static float sendRate { internal get; set; } = 15f;

		public static NetworkPlayer player { get { return new NetworkPlayer(peerType == NetworkPeerType.Client ? 1 : 0); } }

		// True when something sent from here would reach another peer.
		internal static bool hasRemote { get { return peerType == NetworkPeerType.Client || (peerType == NetworkPeerType.Server && remotes.Count > 0); } }

		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
		{
			if (peerType != NetworkPeerType.Server)
				remotes.Clear();
			peerType = NetworkPeerType.Server;
			maxConnections = connections;
			Engine.Broadcast("OnServerInitialized");
			return NetworkConnectionError.NoError;
		}

		public static NetworkConnectionError Connect(string IP, int remotePort)
		{
			string ip = (IP ?? "").Trim();
			bool loopback = ip.Equals("localhost", StringComparison.OrdinalIgnoreCase)
				|| (IPAddress.TryParse(ip, out IPAddress a) && IPAddress.IsLoopback(a));
			if (!loopback) {
				Engine.Log("error", $"Network.Connect to {ip}:{remotePort} failed: only loopback addresses can be reached here");
				return NetworkConnectionError.ConnectionFailed;
			}
			remotes.Clear();
			peerType = NetworkPeerType.Client;
			Engine.Log("log", $"connected to the server at {ip}:{remotePort}");
			Engine.Broadcast("OnConnectedToServer");
			return NetworkConnectionError.NoError;
		}

		// The player leaves at once; the server hears of it (OnPlayerDisconnected) at the start of the next
		// frame, as a network would tell it, so the handlers of a running broadcast are not re-entered.
		public static void CloseConnection(NetworkPlayer target, bool sendDisconnectionNotification)
		{
			if (peerType == NetworkPeerType.Client && target.id == 0)
				peerType = NetworkPeerType.Disconnected;
			else if (peerType == NetworkPeerType.Server && remotes.Remove(target))
				Engine.At(Engine.frame + 1, () => Engine.Broadcast("OnPlayerDisconnected", target));
		}

		public static NetworkViewID AllocateViewID() { return new NetworkViewID(++nextViewId); }

		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
		{
			if (peerType == NetworkPeerType.Disconnected) {
				Engine.Log("error", $"Network.Instantiate of {prefab.name} failed: not connected");
				return null;
			}
			Object clone = Object.Instantiate(prefab, position, rotation);
			GameObject go = clone as GameObject;
			if (go == null && clone is Component c)
				go = c.gameObject;
			if (go != null) {
				foreach (NetworkView v in go.transform.GetComponentsInChildren(typeof(NetworkView), true)) {
					v.viewID = AllocateViewID();
					v.group = group;
				}
				instantiated.Add((go, player.id));
			}
			string name = "Instantiate " + prefab.name;
			buffered.Add((name, group));
			if (hasRemote)
				Engine.Log("log", name + " to OthersBuffered");
			return clone;
		}

		public static void Destroy(GameObject gameObject) { Object.Destroy(gameObject); }

		public static void DestroyPlayerObjects(NetworkPlayer playerID)
		{
			foreach (var (go, owner) in instantiated.ToArray())
				if (owner == playerID.id) {
					instantiated.Remove((go, owner));
					if (go != null)
						Object.Destroy(go);
				}
		}

		public static void RemoveRPCsInGroup(int group) { buffered.RemoveAll(b => b.group == group); }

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
			maxConnections = 0;
			remotes.Clear();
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
