// Stand-in for the Unity engine: NetworkView, which names an object on the network and calls its RPCs here.
using System.Linq;

namespace UnityEngine
{
	public class NetworkView : Behaviour
	{
		internal NetworkViewID id;
		internal Component observedComponent;
		internal bool notMine;
		internal int group;

		// A view gets its id on first use; a copy made by Instantiate keeps its original's id
		// until then, so an id only counts while the registry names this very view.
		public NetworkViewID viewID {
			get {
				if (id.id == 0 || !Network.views.TryGetValue(id.id, out NetworkView owner) || !ReferenceEquals(owner, this))
					Assign(Network.AllocateViewID());
				return id;
			}
			set { Assign(value); }
		}

		void Assign(NetworkViewID value)
		{
			if (Network.views.TryGetValue(id.id, out NetworkView owner) && ReferenceEquals(owner, this))
				Network.views.Remove(id.id);
			id = value;
			Network.views[value.id] = this;
		}

		public bool isMine { get { return !notMine; } }

		public Component observed { internal get { return observedComponent; } set { observedComponent = value; } }

		public static NetworkView Find(NetworkViewID viewID)
		{
			if (Network.views.TryGetValue(viewID.id, out NetworkView v) && v != null)
				return v;
			Engine.Log("error", $"NetworkView.Find: no network view with {viewID}");
			return null;
		}

		public void RPC(string name, RPCMode mode, params object[] args)
		{
			args = args ?? new object[] { null };
			if (Network.peerType == NetworkPeerType.Disconnected) {
				Engine.Log("error", $"RPC {name} not sent: no connection was started");
				return;
			}
			bool server = (int)mode == 0;
			bool local = mode == RPCMode.All || mode == RPCMode.AllBuffered || (server && Network.peerType != NetworkPeerType.Client);
			bool remote = server ? Network.peerType == NetworkPeerType.Client : Network.hasRemote;
			if (mode == RPCMode.AllBuffered || mode == RPCMode.OthersBuffered)
				Network.buffered.Add((name, group));
			if (remote)
				Engine.Log("log", $"RPC {name} to {mode}");
			if (local)
				CallHere(name, args);
		}

		// The first [RPC] method of that name on the MonoBehaviours of this object (only one is called).
		void CallHere(string name, object[] args)
		{
			var info = new NetworkMessageInfo { sender = Network.player, networkView = this };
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
