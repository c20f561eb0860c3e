// Stand-in for the Unity engine: NetworkView, which names an object on the network and sends its RPCs.
using System.Linq;

namespace UnityEngine
{
	public class NetworkView : Behaviour
	{
		internal NetworkViewID id;
		internal Component observedComponent;
		// The player whose object it is: the one that Network.Instantiate'd it; the server for the scene's own.
		internal int owner;
		internal int group;

		// A view gets its id on first use; a copy made by Instantiate keeps its original's id
		// until then, so an id only counts while the registry names this very view.
		public NetworkViewID viewID {
			get {
				if (id.id == 0 || !Network.views.TryGetValue(id.id, out NetworkView named) || !ReferenceEquals(named, this)) {
					Assign(Network.AllocateViewID());
					owner = Network.myId;
				}
				return id;
			}
			set { Assign(value); }
		}

		void Assign(NetworkViewID value)
		{
			if (Network.views.TryGetValue(id.id, out NetworkView named) && ReferenceEquals(named, this))
				Network.views.Remove(id.id);
			id = value;
			Network.views[value.id] = this;
		}

		public bool isMine { get { return owner == Network.myId; } }

		public Component observed { internal get { return observedComponent; } set { observedComponent = value; } }

		public static NetworkView Find(NetworkViewID viewID)
		{
			if (Network.views.TryGetValue(viewID.id, out NetworkView v) && v != null)
				return v;
			Engine.Log("error", $"NetworkView.Find: no network view with {viewID}");
			return null;
		}

		// All and AllBuffered run here at once. A client sends every call to the server, which runs it and,
		// but for a Server call, passes it on to the other clients; the server keeps the buffered ones.
		public void RPC(string name, RPCMode mode, params object[] args)
		{
			args = args ?? new object[] { null };
			if (Network.peerType == NetworkPeerType.Disconnected) {
				Engine.Log("error", $"RPC {name} not sent: no connection was started");
				return;
			}
			byte[] message;
			try {
				message = NetworkHost.Rpc(Network.myId, viewID.id, name, mode, args);
			} catch (System.ArgumentException e) {
				Engine.Log("error", $"RPC {name} not sent: {e.Message}");
				return;
			}
			bool toServer = (int)mode == 0;
			bool client = Network.peerType == NetworkPeerType.Client;
			if (!client && (mode == RPCMode.AllBuffered || mode == RPCMode.OthersBuffered))
				Network.buffered.Add((name, group, message));
			if (client || !toServer)
				Network.SendOn(message);
			if (mode == RPCMode.All || mode == RPCMode.AllBuffered || (toServer && !client))
				CallHere(name, args, Network.player);
		}

		// The first [RPC] method of that name on the MonoBehaviours of this object (only one is called).
		internal void CallHere(string name, object[] args, NetworkPlayer sender)
		{
			var info = new NetworkMessageInfo { sender = sender, networkView = this };
			foreach (MonoBehaviour b in gameObject.components.OfType<MonoBehaviour>().ToList()) {
				if (b.destroyed)
					continue;
				var m = Network.FindMethod(b.GetType(), name, true);
				if (m == null)
					continue;
				Network.Call(b, m, args, info);
				return;
			}
			Engine.Log("error", $"RPC call failed because the function '{name}' does not exist in any script attached to '{gameObject.name}'");
		}
	}
}
