// Stand-in for the Unity engine: the small value types of the legacy network (players, view ids, message info, errors, RPC modes, the RPC attribute).
using System;

namespace UnityEngine
{
	public struct NetworkPlayer
	{
		internal int id;
		internal NetworkPlayer(int id) { this.id = id; }
		public string ipAddress { get { return "127.0.0.1"; } }
		public static bool operator ==(NetworkPlayer lhs, NetworkPlayer rhs) { return lhs.id == rhs.id; }
		public static bool operator !=(NetworkPlayer lhs, NetworkPlayer rhs) { return lhs.id != rhs.id; }
		public override bool Equals(object other) { return other is NetworkPlayer p && p.id == id; }
		public override int GetHashCode() { return id; }
		public override string ToString() { return id.ToString(); }
	}

	public struct NetworkViewID
	{
		internal int id;
		internal NetworkViewID(int id) { this.id = id; }
		public override bool Equals(object other) { return other is NetworkViewID v && v.id == id; }
		public override int GetHashCode() { return id; }
		public override string ToString() { return "ViewID " + id; }
	}

	public struct NetworkMessageInfo
	{
		internal NetworkPlayer sender;
		internal NetworkView networkView;
	}

	public enum NetworkConnectionError { CreateSocketOrThreadFailure = -2, NoError = 0, ConnectionFailed = 15 }

	// Only the modes the scripts use are public; Unity's Server (0) and Others (1) are understood if cast.
	public enum RPCMode { All = 2, OthersBuffered = 5, AllBuffered = 6 }

	[AttributeUsage(AttributeTargets.Method, Inherited = true)]
	public sealed class RPC : Attribute
	{
		public RPC() { }
	}

	internal enum NetworkPeerType { Disconnected, Server, Client }
}
