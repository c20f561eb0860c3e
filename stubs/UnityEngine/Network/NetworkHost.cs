// Stand-in for the Unity engine: NetworkHost, the sockets under the legacy network: TCP on the loopback
// address between play processes. What a peer sends in a frame goes out as one batch at the network update,
// and a peer handles at most one batch of each other peer a frame, so that what came in two frames there
// comes in two frames here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace UnityEngine
{
	// The other end of a connection: a client seen from the server, or the server (id 0) seen from a client.
	internal sealed class Peer
	{
		internal int id;
		internal TcpClient tcp;
		internal readonly MemoryStream outgoing = new MemoryStream();
		internal byte[] received = new byte[0];
		internal bool closed;
	}

	internal static class NetworkHost
	{
		enum Kind : byte { Welcome, Instantiate, Rpc, Destroy, DestroyPlayerObjects, RemoveRPCsInGroup }

		static TcpListener listener;
		internal static readonly List<Peer> peers = new List<Peer>();
		// What arrived, in order, with the peer it came from: a message (first: the first of its batch),
		// an empty one when a client joined the server, null when the peer left.
		static readonly Queue<(Peer from, byte[] message, bool first)> inbox = new Queue<(Peer, byte[], bool)>();

		internal static void Listen(int port)
		{
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			listener.Start();
		}

		internal static void Connect(IPAddress ip, int port)
		{
			var tcp = new TcpClient(ip.AddressFamily);
			tcp.Connect(ip, port);
			tcp.NoDelay = true;
			peers.Add(new Peer { id = 0, tcp = tcp });
		}

		internal static Peer Find(int id) { return peers.FirstOrDefault(p => p.id == id && !p.closed); }

		// The peer leaves at once; what it had sent before is still handled, then that it left.
		internal static void Close(Peer p)
		{
			if (p.closed) return;
			p.closed = true;
			p.tcp.Close();
			inbox.Enqueue((p, null, true));
		}

		internal static void Send(Peer to, byte[] message)
		{
			if (to == null || to.closed) return;
			Framed(to.outgoing, message);
		}

		// A length, then the bytes: a message in its batch, and a batch on the wire.
		static void Framed(Stream to, byte[] bytes)
		{
			var w = new BinaryWriter(to);
			w.Write(bytes.Length);
			w.Write(bytes);
		}

		internal static void SendAll(byte[] message, Peer except = null)
		{
			foreach (Peer p in peers)
				if (p != except) Send(p, message);
		}

		// The network update: new clients, what arrived (held while a scene load is pending, so that it
		// reaches the new scene), then this frame's batches out.
		internal static void Deliver()
		{
			Poll();
			var handled = new HashSet<Peer>();
			while (inbox.Count > 0 && !Engine.LoadPending && !(inbox.Peek().first && !handled.Add(inbox.Peek().from)))
			{
				var (from, message, _) = inbox.Dequeue();
				Handle(from, message);
			}
			foreach (Peer p in peers.ToList())
			{
				if (p.closed || p.outgoing.Length == 0) continue;
				byte[] batch = p.outgoing.ToArray();
				p.outgoing.SetLength(0);
				try { Framed(p.tcp.GetStream(), batch); }
				catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException) { Close(p); }
			}
		}

		static void Poll()
		{
			while (listener != null && listener.Pending())
			{
				TcpClient tcp = listener.AcceptTcpClient();
				// InitializeServer's number of connections: one more is let go at once.
				if (peers.Count(p => !p.closed) >= Network.maxConnections) { tcp.Close(); continue; }
				tcp.NoDelay = true;
				var p = new Peer { id = Network.nextPlayerId++, tcp = tcp };
				peers.Add(p);
				inbox.Enqueue((p, new byte[0], true));
			}
			foreach (Peer p in peers.ToList())
			{
				if (p.closed) continue;
				Socket s = p.tcp.Client;
				bool ended = false;
				try
				{
					ended = s.Poll(0, SelectMode.SelectRead) && s.Available == 0;
					if (s.Available > 0)
					{
						byte[] more = new byte[s.Available];
						int n = s.Receive(more);
						p.received = p.received.Concat(more.Take(n)).ToArray();
					}
				}
				catch (SocketException) { ended = true; }
				// Whole batches only: [length][message length][message]...
				while (p.received.Length >= 4 && p.received.Length >= 4 + BitConverter.ToInt32(p.received, 0))
				{
					int length = BitConverter.ToInt32(p.received, 0);
					var r = new BinaryReader(new MemoryStream(p.received, 4, length));
					for (bool first = true; r.BaseStream.Position < length; first = false)
						inbox.Enqueue((p, r.ReadBytes(r.ReadInt32()), first));
					p.received = p.received.Skip(4 + length).ToArray();
				}
				if (ended) Close(p);
			}
		}

		static void Handle(Peer from, byte[] message)
		{
			bool server = Network.peerType == NetworkPeerType.Server;
			if (message == null)
			{
				peers.Remove(from);
				if (server) Engine.Broadcast("OnPlayerDisconnected", new NetworkPlayer(from.id));
				else if (Network.peerType == NetworkPeerType.Client)
				{
					Network.peerType = NetworkPeerType.Disconnected;
					Engine.Log("log", "disconnected from the server");
				}
				return;
			}
			if (message.Length == 0)
			{
				// A new client: its number, the buffered calls in the order they were made, then the server hears of it.
				Send(from, Write(Kind.Welcome, w => w.Write(from.id)));
				foreach (var b in Network.buffered) Send(from, b.message);
				Engine.Broadcast("OnPlayerConnected", new NetworkPlayer(from.id));
				return;
			}
			var r = new BinaryReader(new MemoryStream(message));
			Kind kind = (Kind)r.ReadByte();
			// The server passes on what a client sends to the others.
			if (server && kind != Kind.RemoveRPCsInGroup && kind != Kind.Rpc) SendAll(message, from);
			switch (kind)
			{
				case Kind.Welcome:
					Network.myId = r.ReadInt32();
					IPEndPoint at = (IPEndPoint)from.tcp.Client.RemoteEndPoint;
					Engine.Log("log", $"connected to the server at {at.Address.MapToIPv4()}:{at.Port}");
					Engine.Broadcast("OnConnectedToServer");
					break;
				case Kind.Instantiate:
				{
					int owner = r.ReadInt32(), group = r.ReadInt32();
					string name = r.ReadString();
					Vector3 pos = new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
					Quaternion rot = new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
					int[] ids = new int[r.ReadInt32()];
					for (int i = 0; i < ids.Length; i++) ids[i] = r.ReadInt32();
					if (server) Network.buffered.Add(("Instantiate " + name, group, message));
					GameObject prefab = Engine.FindPrefab(name);
					if (prefab == null) Engine.Log("error", $"Network.Instantiate: no prefab named {name} in this scene");
					else Network.Spawn(prefab, pos, rot, group, owner, ids);
					break;
				}
				case Kind.Rpc:
				{
					int sender = r.ReadInt32(), view = r.ReadInt32();
					string name = r.ReadString();
					RPCMode mode = (RPCMode)r.ReadByte();
					object[] args = new object[r.ReadInt32()];
					for (int i = 0; i < args.Length; i++) args[i] = ReadArg(r);
					NetworkView v;
					Network.views.TryGetValue(view, out v);
					if (server && (int)mode != 0)
					{
						if (mode == RPCMode.AllBuffered || mode == RPCMode.OthersBuffered)
							Network.buffered.Add((name, v != null ? v.group : 0, message));
						SendAll(message, from);
					}
					if (v == null) Engine.Log("error", $"RPC {name}: no network view with ViewID {view} here");
					else v.CallHere(name, args, new NetworkPlayer(sender));
					break;
				}
				case Kind.Destroy:
				{
					NetworkView v;
					if (Network.views.TryGetValue(r.ReadInt32(), out v) && v != null) Network.DestroyHere(v.gameObject);
					break;
				}
				case Kind.DestroyPlayerObjects:
					Network.DestroyPlayerObjectsHere(r.ReadInt32());
					break;
				case Kind.RemoveRPCsInGroup:
					if (server) Network.RemoveRPCsInGroup(r.ReadInt32());
					break;
			}
		}

		// ---- the messages ----
		static byte[] Write(Kind kind, Action<BinaryWriter> body)
		{
			var m = new MemoryStream();
			var w = new BinaryWriter(m);
			w.Write((byte)kind);
			body(w);
			return m.ToArray();
		}

		internal static byte[] Instantiate(int owner, int group, string prefab, Vector3 pos, Quaternion rot, int[] ids)
		{
			return Write(Kind.Instantiate, w =>
			{
				w.Write(owner); w.Write(group); w.Write(prefab);
				w.Write(pos.x); w.Write(pos.y); w.Write(pos.z);
				w.Write(rot.x); w.Write(rot.y); w.Write(rot.z); w.Write(rot.w);
				w.Write(ids.Length);
				foreach (int id in ids) w.Write(id);
			});
		}

		// Throws ArgumentException for an argument of a type the network does not carry.
		internal static byte[] Rpc(int sender, int view, string name, RPCMode mode, object[] args)
		{
			return Write(Kind.Rpc, w =>
			{
				w.Write(sender); w.Write(view); w.Write(name); w.Write((byte)mode);
				w.Write(args.Length);
				foreach (object a in args) WriteArg(w, a);
			});
		}

		internal static byte[] Destroy(int view) { return Write(Kind.Destroy, w => w.Write(view)); }

		internal static byte[] DestroyPlayerObjects(int player) { return Write(Kind.DestroyPlayerObjects, w => w.Write(player)); }

		internal static byte[] RemoveRPCsInGroup(int group) { return Write(Kind.RemoveRPCsInGroup, w => w.Write(group)); }

		static void WriteArg(BinaryWriter w, object a)
		{
			switch (a)
			{
				case null: w.Write('n'); break;
				case int i: w.Write('i'); w.Write(i); break;
				case float f: w.Write('f'); w.Write(f); break;
				case bool b: w.Write('b'); w.Write(b); break;
				case string s: w.Write('s'); w.Write(s); break;
				case NetworkPlayer p: w.Write('p'); w.Write(p.id); break;
				case NetworkViewID v: w.Write('v'); w.Write(v.id); break;
				default: throw new ArgumentException("an RPC does not carry a " + a.GetType().Name);
			}
		}

		static object ReadArg(BinaryReader r)
		{
			switch (r.ReadChar())
			{
				case 'i': return r.ReadInt32();
				case 'f': return r.ReadSingle();
				case 'b': return r.ReadBoolean();
				case 's': return r.ReadString();
				case 'p': return new NetworkPlayer(r.ReadInt32());
				case 'v': return new NetworkViewID(r.ReadInt32());
				default: return null;
			}
		}

		internal static void Reset()
		{
			if (listener != null) listener.Stop();
			listener = null;
			foreach (Peer p in peers) p.tcp.Close();
			peers.Clear();
			inbox.Clear();
			Network.ResetState();
		}
	}
}
