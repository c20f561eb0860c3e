// Stand-in for the Unity engine: NetworkHost, the host's side of the network (scripted remote players join and leave).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	internal static class NetworkHost
	{
		// What the host scripts for a frame (a player joining or leaving) arrives in that frame's network
		// update (Network.Tick), after Start and Update, as Unity handles network messages.
		internal static readonly List<Action> arriving = new List<Action>();

		internal static void Arrive(Action message) { arriving.Add(message); }

		internal static void Deliver()
		{
			Action[] now = arriving.ToArray();
			arriving.Clear();
			foreach (Action a in now)
				a();
		}

		// A remote player connects to this server: buffered calls would be sent to it, then OnPlayerConnected.
		internal static void PeerConnect()
		{
			if (Network.peerType != NetworkPeerType.Server) {
				Engine.Log("error", "peer-connect: this peer is not a server");
				return;
			}
			if (Network.remotes.Count >= Network.maxConnections) {
				Engine.Log("error", "peer-connect: the server is full");
				return;
			}
			var p = new NetworkPlayer(Network.nextPlayerId++);
			Network.remotes.Add(p);
			if (Network.buffered.Count > 0)
				Engine.Log("log", $"buffered to player {p}: " + string.Join(", ", Network.buffered.Select(b => b.name)));
			Engine.Broadcast("OnPlayerConnected", p);
		}

		// The last remote player that connected leaves: OnPlayerDisconnected.
		internal static void PeerDisconnect()
		{
			if (Network.peerType != NetworkPeerType.Server || Network.remotes.Count == 0) {
				Engine.Log("error", "peer-disconnect: no remote player is connected");
				return;
			}
			var p = Network.remotes[Network.remotes.Count - 1];
			Network.remotes.RemoveAt(Network.remotes.Count - 1);
			Engine.Broadcast("OnPlayerDisconnected", p);
		}

		internal static void Reset()
		{
			arriving.Clear();
			Network.ResetState();
		}
	}
}
