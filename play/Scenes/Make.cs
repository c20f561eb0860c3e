// Helpers for building scene objects in code, the way a scene file would hold them.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Play
{
	public static class Make
	{
		/// <summary>A new object, under parent when given, at a local position.</summary>
		public static GameObject Obj(string name, Transform parent = null, Vector3 pos = default(Vector3))
		{
			var go = new GameObject(name);
			if (parent != null) go.transform.parent = parent;
			go.transform.localPosition = pos;
			return go;
		}

		/// <summary>
		/// Adds a component and, as Unity's serialiser does for a scene or prefab, gives its public
		/// fields of serialisable types a value: "" for strings, empty arrays and lists, new objects
		/// of [Serializable] classes.
		/// </summary>
		public static T Add<T>(GameObject go) where T : Component
		{
			var c = (T)go.AddComponent(typeof(T));
			if (c is MonoBehaviour) Defaults(c, typeof(MonoBehaviour), 0);
			return c;
		}

		static void Defaults(object o, Type stop, int depth)
		{
			if (depth > 7) return;
			for (Type t = o.GetType(); t != null && t != stop && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly || f.GetValue(o) != null) continue;
					object v = DefaultOf(f.FieldType, depth);
					if (v != null) f.SetValue(o, v);
				}
		}

		static object DefaultOf(Type t, int depth)
		{
			if (t == typeof(string)) return "";
			if (t.IsArray && t.GetArrayRank() == 1 && Serialisable(t.GetElementType())) return Array.CreateInstance(t.GetElementType(), 0);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Serialisable(t.GetGenericArguments()[0])) return Activator.CreateInstance(t);
			if (t.IsClass && IsSerialisableClass(t) && t.GetConstructor(Type.EmptyTypes) != null)
			{
				object v = Activator.CreateInstance(t);
				Defaults(v, typeof(object), depth + 1);
				return v;
			}
			return null;
		}

		static bool IsSerialisableClass(Type t)
		{
			return t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t)
				&& !typeof(UnityEngine.Object).IsAssignableFrom(t) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
		}

		static bool Serialisable(Type t)
		{
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(UnityEngine.Object).IsAssignableFrom(t)
				|| (t.IsValueType && t.Namespace == "UnityEngine") || IsSerialisableClass(t)
				|| (t.IsValueType && t.IsDefined(typeof(SerializableAttribute), false));
		}

		/// <summary>A cube (mesh, renderer, box collider) with a world size, under parent.</summary>
		public static GameObject Cube(string name, Transform parent, Vector3 pos, Vector3 size, int layer = 0)
		{
			GameObject go = GameObject.CreatePrimitive(PrimitiveType.Cube);
			go.name = name;
			if (parent != null) go.transform.parent = parent;
			go.transform.localPosition = pos;
			go.transform.localScale = size;
			go.layer = layer;
			return go;
		}

		/// <summary>A visible box (mesh and renderer, no collider) with a local size, under parent.</summary>
		public static GameObject Box(string name, Transform parent, Vector3 pos, Vector3 size, Material mat = null)
		{
			GameObject go = Obj(name, parent, pos);
			go.transform.localScale = size;
			Add<MeshFilter>(go).mesh = Mesh.Cube();
			MeshRenderer r = Add<MeshRenderer>(go);
			if (mat != null) r.material = mat;
			return go;
		}

		/// <summary>A box collider of a local size.</summary>
		public static BoxCollider Collider(GameObject go, Vector3 size, bool trigger = false)
		{
			BoxCollider b = Add<BoxCollider>(go);
			b.size = size;
			b.isTrigger = trigger;
			return b;
		}

		/// <summary>A blank placeholder texture; its name stands for the picture.</summary>
		public static Texture2D Tex(string name, int w = 32, int h = 32)
		{
			return new Texture2D(w, h) { name = name };
		}

		/// <summary>A blank placeholder sound.</summary>
		public static AudioClip Sound(string name)
		{
			return new AudioClip { name = name };
		}

		/// <summary>A material of one colour.</summary>
		public static Material Mat(string name, Color color)
		{
			var m = new Material { name = name };
			m.color = color;
			return m;
		}

		/// <summary>An empty particle effect (emitter and renderer), as the effects are in this headless run.</summary>
		public static ParticleEmitter Particles(GameObject go)
		{
			var e = Add<ParticleEmitter>(go);
			Add<ParticleRenderer>(go);
			return e;
		}

		/// <summary>A GUI text (label or button) drawn through GUIAlementSK.</summary>
		public static GUIAElement Gui(string name, Transform parent, string text, float x, float y, bool button, GUISkin skin)
		{
			GameObject go = Obj(name, parent);
			var e = Add<GUIAElement>(go);
			e.skin = skin;
			e.text = text;
			e.isButton = button;
			e.position = new Vector3(x, y, 0);
			return e;
		}

		public static GUIAElement Button(string name, Transform parent, string text, float x, float y, GUISkin skin)
		{
			return Gui(name, parent, text, x, y, true, skin);
		}

		public static GUIAElement Label(string name, Transform parent, string text, float x, float y, GUISkin skin)
		{
			return Gui(name, parent, text, x, y, false, skin);
		}

		/// <summary>The skin every GUI element of the game uses.</summary>
		public static GUISkin Skin()
		{
			var s = new GUISkin { name = "GameSkin" };
			s.label.normal.textColor = Color.white;
			s.button.normal.textColor = Color.white;
			s.button.normal.background = Tex("button");
			return s;
		}
	}
}
