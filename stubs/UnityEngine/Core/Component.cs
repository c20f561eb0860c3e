// Stand-in for the Unity engine: Component, Behaviour and their shortcuts to the sibling components.
using System;
using System.Linq;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;

		internal override string GetName() { return go == null ? base.GetName() : go.name; }
		internal override void SetName(string value) { if (go == null) base.SetName(value); else go.name = value; }

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public NetworkView networkView { get { return GetComponent<NetworkView>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

		public Component GetComponent(Type type) { return go.GetComponent(type); }

		public Component GetComponent(string type)
		{
			return go.components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type);
		}

		public T GetComponent<T>() where T : Component { return (T)go.GetComponent(typeof(T)); }

		public Component[] GetComponents(Type type)
		{
			return go.components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
		}

		public Component GetComponentInChildren(Type t) { return GetComponentsInChildren(t, false).FirstOrDefault(); }

		public T GetComponentInChildren<T>() where T : Component { return (T)GetComponentInChildren(typeof(T)); }

		public Component[] GetComponentsInChildren(Type t) { return GetComponentsInChildren(t, false); }

		// Self first, then the children depth first; inactive objects only when asked.
		public Component[] GetComponentsInChildren(Type t, bool includeInactive)
		{
			return transform.Descendants(includeInactive)
				.SelectMany(d => d.go.components)
				.Where(c => !c.destroyed && t.IsInstanceOfType(c)).ToArray();
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return GetComponentsInChildren(typeof(T), false).Cast<T>().ToArray();
		}
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;

		/// <summary>
		/// Only a flag in this stub: changing it calls no OnEnable or OnDisable, whereas Unity
		/// calls those when a behaviour is enabled or disabled.
		/// </summary>
		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
	}
}
