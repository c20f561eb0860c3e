// Stand-in for the Unity engine: Instantiate, copying a hierarchy as Unity serialisation would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		static readonly object Skip = new object();
		static readonly Assembly engine = typeof(Object).Assembly;
		static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
		const BindingFlags AllFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (source == null) return (Object)memberwiseClone.Invoke(original, null);
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root = CloneTree(source, null, map);
			root.name = source.name + "(Clone)";
			foreach (var pair in map.ToList())
				if (pair.Key is Component && !(pair.Key is Transform))
					CopyFields(pair.Key, pair.Value, map);
			root.transform.position = position ?? source.transform.position;
			root.transform.rotation = rotation ?? source.transform.rotation;
			root.transform.localScale = source.transform.lossyScale;
			if (!Engine.loading && !root.isPrefab)
				foreach (var mb in map.Values.OfType<MonoBehaviour>().ToList())
					if (mb.go.active) Engine.Awake(mb);
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			var g = new GameObject(source.name);
			map[source] = g;
			map[source.transform] = g.transform;
			g.layer = source.layer;
			g.SetActiveSilently(source.active);
			Transform t = g.transform, st = source.transform;
			if (parent != null) { t.parentTransform = parent; parent.children.Add(t); }
			t.localPos = st.localPos;
			t.localRot = st.localRot;
			t.localScl = st.localScl;
			foreach (Component c in source.components.Skip(1).Where(c => !c.destroyed).ToList())
			{
				var copy = g.Attach(Engine.Create(c.GetType()));
				map[c] = copy;
				if (copy is MonoBehaviour) Engine.RegisterBehaviour((MonoBehaviour)copy);
			}
			foreach (Transform child in st.children.Where(c => !c.destroyed).ToList()) CloneTree(child.gameObject, t, map);
			return g;
		}

		// Engine components keep all their state; scripts keep what Unity serialises: public fields.
		static void CopyFields(object source, object target, Dictionary<object, object> map)
		{
			for (Type t = source.GetType(); t != null && t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(AllFields))
				{
					bool engineField = t.Assembly == engine;
					if (!engineField && !Serialised(f)) continue;
					object v = CopyValue(f.GetValue(source), engineField, map, 0);
					if (v != Skip) f.SetValue(target, v);
				}
		}

		/// <summary>
		/// Only public fields count here; Unity also serialises private fields marked with
		/// SerializeField, which this stub leaves at their constructor values in the copy.
		/// </summary>
		static bool Serialised(FieldInfo f) { return f.IsPublic && !f.IsNotSerialized && !f.IsInitOnly && !f.IsLiteral; }

		static object CopyValue(object v, bool engineField, Dictionary<object, object> map, int depth)
		{
			if (v == null) return null;
			object mapped;
			if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
			if (v is Array)
			{
				var a = (Array)v;
				Array n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					object e = CopyValue(a.GetValue(i), engineField, map, depth + 1);
					if (e == Skip) return Skip;
					n.SetValue(e, i);
				}
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var n = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)v)
				{
					object e = CopyValue(item, engineField, map, depth + 1);
					if (e == Skip) return Skip;
					n.Add(e);
				}
				return n;
			}
			if (t.Assembly == engine && t.IsValueType) return v;
			if (engineField) return v;
			bool serialisable = t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t)
				&& (t.Namespace == null || !t.Namespace.StartsWith("System"));
			if (!serialisable || depth > 7) return Skip;
			object copy = memberwiseClone.Invoke(v, null);
			for (Type b = t; b != null && b != typeof(object) && b != typeof(ValueType); b = b.BaseType)
				foreach (FieldInfo f in b.GetFields(AllFields))
				{
					if (!Serialised(f)) continue;
					object e = CopyValue(f.GetValue(v), false, map, depth + 1);
					f.SetValue(copy, e == Skip ? null : e);
				}
			return copy;
		}
	}
}
