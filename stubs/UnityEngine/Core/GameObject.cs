// Stand-in for the Unity engine: GameObject, a named holder of components with a Transform (Unity 3 activity: per object).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool isPrefab;
		bool isActive = true;
		int objectLayer;

		public GameObject(string name)
		{
			this.name = name;
			isPrefab = Engine.prefabMode > 0;
			Attach(new Transform());
			Engine.Register(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public bool active
		{
			get { return isActive; }
			set
			{
				if (isActive == value) return;
				isActive = value;
				// Only activation calls back (Awake on scripts not yet woken); Unity also calls
				// OnDisable when an object goes inactive and OnEnable when it comes back.
				if (value) Engine.Activated(this);
			}
		}

		internal void SetActiveSilently(bool value) { isActive = value; }

		public int layer { get { return objectLayer; } set { objectLayer = value; } }

		internal Component Attach(Component c)
		{
			c.go = this;
			components.Add(c);
			return c;
		}

		public Component AddComponent(Type componentType)
		{
			Component c = Attach(Engine.Create(componentType));
			Engine.Added(c);
			return c;
		}

		public Component AddComponent(string className) { return AddComponent(Engine.FindType(className)); }

		internal T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		public T GetComponentInChildren<T>() where T : Component { return transform.GetComponentInChildren<T>(); }

		public T[] GetComponentsInChildren<T>() where T : Component { return transform.GetComponentsInChildren<T>(); }

		public void SetActiveRecursively(bool state)
		{
			foreach (Transform t in transform.Descendants(true)) t.gameObject.active = state;
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			var go = new GameObject(type.ToString());
			go.AddComponent<MeshFilter>().mesh = Mesh.Cube();
			go.AddComponent<MeshRenderer>().materials = new[] { new Material { name = "Default-Diffuse" } };
			go.AddComponent<BoxCollider>();
			return go;
		}

		// An active scene object by name, or by a path of names from a root ("a/b/c").
		public static GameObject Find(string name)
		{
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject root in Engine.SceneObjects())
			{
				if (parts.Length == 1 ? root.name != parts[0] : (root.transform.parent != null || root.name != parts[0])) continue;
				Transform t = root.transform;
				for (int i = 1; i < parts.Length && t != null; i++) t = t.Find(parts[i]);
				if (t != null && t.gameObject.active) return t.gameObject;
			}
			return null;
		}
	}
}
