// Stand-in for the Unity engine: the player loop, the scene registry, messages by name and the transcript.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		internal static TextWriter Out = Console.Out;
		internal static int frame;
		internal static int prefabMode;
		internal static bool loading;
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Object> pendingDestroy = new List<Object>();
		static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		static readonly Dictionary<int, List<Action>> scheduled = new Dictionary<int, List<Action>>();
		static readonly Dictionary<string, MethodInfo> messageCache = new Dictionary<string, MethodInfo>();
		static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();
		static readonly Dictionary<Coroutine, int> steppedAt = new Dictionary<Coroutine, int>();
		static string pendingLoad;
		static float fixedTime;

		// One line an entry: line breaks inside the text show as \n.
		internal static void Log(string kind, string text)
		{
			Out.WriteLine(frame + " " + kind + ": " + (text ?? "").Replace("\r", "").Replace("\n", "\\n"));
		}

		static void LogException(Exception e)
		{
			while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			string at = (e.StackTrace ?? "").Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.Length > 0) ?? "";
			Log("error", e.GetType().Name + ": " + e.Message + " " + at);
		}

		// ---- objects ----
		internal static void Register(GameObject go) { objects.Add(go); }

		internal static void Added(Component c)
		{
			var mb = c as MonoBehaviour;
			if (mb == null) return;
			behaviours.Add(mb);
			if (!loading && !c.go.isPrefab && c.go.active) Awake(mb);
		}

		internal static void RegisterBehaviour(MonoBehaviour mb) { behaviours.Add(mb); }

		internal static void Activated(GameObject go)
		{
			if (loading || go.isPrefab) return;
			foreach (var mb in go.components.OfType<MonoBehaviour>().ToList()) Awake(mb);
		}

		internal static void Awake(MonoBehaviour mb)
		{
			if (mb.awoken || mb.destroyed) return;
			mb.awoken = true;
			// Start and the updates follow the order in which behaviours woke.
			behaviours.Remove(mb);
			behaviours.Add(mb);
			// Unity calls OnEnable right after Awake on an enabled behaviour; this stub calls no
			// OnEnable at any point.
			Call(mb, "Awake");
		}

		internal static List<GameObject> SceneObjects()
		{
			return objects.Where(o => !o.destroyed && !o.isPrefab && o.active).ToList();
		}

		internal static List<T> SceneComponents<T>() where T : Component
		{
			return SceneObjects().SelectMany(o => o.components).OfType<T>().Where(c => !c.destroyed).ToList();
		}

		static List<MonoBehaviour> Live()
		{
			behaviours.RemoveAll(b => b.destroyed);
			return behaviours.Where(b => b.go.active && !b.go.isPrefab && b.awoken).ToList();
		}

		internal static Type FindType(string name)
		{
			Type t;
			if (typeCache.TryGetValue(name, out t)) return t;
			var engine = typeof(Object).Assembly;
			t = AppDomain.CurrentDomain.GetAssemblies().OrderBy(a => a == engine ? 1 : 0)
				.SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } })
				.FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x));
			return typeCache[name] = t;
		}

		// A component as Unity makes one: its parameterless constructor, or none when the class has none.
		internal static Component Create(Type type)
		{
			if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
				return (Component)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
			return (Component)Activator.CreateInstance(type, true);
		}

		internal static IDisposable PrefabScope()
		{
			prefabMode++;
			return new Scope(() => prefabMode--);
		}

		sealed class Scope : IDisposable
		{
			readonly Action end;
			public Scope(Action end) { this.end = end; }
			public void Dispose() { end(); }
		}

		// ---- messages ----
		internal static MethodInfo FindMessage(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo m;
			if (messageCache.TryGetValue(key, out m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name);
			return messageCache[key] = m;
		}

		internal static object Call(MonoBehaviour mb, string name, params object[] args)
		{
			MethodInfo m = FindMessage(mb.GetType(), name);
			if (m == null) return null;
			var ps = m.GetParameters();
			var actual = new object[ps.Length];
			for (int i = 0; i < ps.Length; i++)
				actual[i] = i < args.Length ? args[i] : (ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null);
			try
			{
				object result = m.Invoke(mb, actual);
				var routine = result as IEnumerator;
				if (routine != null) StartCoroutine(mb, routine);
				return result;
			}
			catch (Exception e)
			{
				LogException(e);
				return null;
			}
		}

		/// <summary>
		/// An object with no script method of that name just gets nothing here, whereas Unity's
		/// default RequireReceiver option logs an error that the message had no receiver.
		/// </summary>
		internal static void SendMessage(GameObject go, string method, params object[] args)
		{
			if (go == null || go.isPrefab || !go.active) return;
			foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
				if (!mb.destroyed) Call(mb, method, args);
		}

		internal static void Broadcast(string method, params object[] args)
		{
			foreach (GameObject go in SceneObjects()) SendMessage(go, method, args);
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			var co = new Coroutine(owner, routine);
			coroutines.Add(co);
			Step(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			steppedAt[co] = frame;
			while (true)
			{
				if (co.stack.Count == 0) { co.done = true; return; }
				IEnumerator top = co.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { LogException(e); co.done = true; return; }
				if (!moved) { co.stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator) { co.stack.Push((IEnumerator)y); continue; }
				if (y is WaitForSeconds) co.resumeAt = Time.now + ((WaitForSeconds)y).seconds;
				else if (y is WaitForEndOfFrame) co.atEndOfFrame = true;
				else if (y is Coroutine)
				{
					if (((Coroutine)y).done) continue;
					co.waitingFor = (Coroutine)y;
				}
				return;
			}
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToList())
			{
				GameObject g = co.owner == null ? null : co.owner.go;
				if (!co.done && (co.owner.destroyed || g == null || g.destroyed || !g.active)) co.done = true;
				if (co.done) { coroutines.Remove(co); steppedAt.Remove(co); continue; }
				if (co.atEndOfFrame != endOfFrame) continue;
				if (!endOfFrame && steppedAt[co] == frame) continue;
				if (co.resumeAt >= 0 && Time.now + 1e-4f < co.resumeAt) continue;
				if (co.waitingFor != null && !co.waitingFor.done) continue;
				co.resumeAt = -1;
				co.waitingFor = null;
				co.atEndOfFrame = false;
				Step(co);
			}
		}

		// ---- destruction ----
		internal static void Destroy(Object obj, bool immediate)
		{
			if (obj == null) return;
			if (immediate) DoDestroy(obj);
			else pendingDestroy.Add(obj);
		}

		static void DoDestroy(Object obj)
		{
			if (obj.destroyed) return;
			var g = obj as GameObject;
			if (g != null)
			{
				foreach (Transform child in g.transform.children.ToList()) DoDestroy(child.gameObject);
				foreach (var mb in g.components.OfType<MonoBehaviour>().ToList())
					if (mb.awoken && !g.isPrefab) Call(mb, "OnDestroy");
				foreach (Component c in g.components) c.destroyed = true;
				Transform p = g.transform.parentTransform;
				if (p != null) p.children.Remove(g.transform);
				g.destroyed = true;
				objects.Remove(g);
				return;
			}
			var comp = obj as Component;
			if (comp != null)
			{
				// A Transform is left in place without a word here, while Unity refuses the same
				// request but logs an error saying to destroy the game object instead.
				if (comp is Transform) return;
				var mb = comp as MonoBehaviour;
				if (mb != null && mb.awoken && !comp.go.isPrefab) Call(mb, "OnDestroy");
				comp.destroyed = true;
				comp.go.components.Remove(comp);
				return;
			}
			obj.destroyed = true;
		}

		// ---- scenes and the loop ----
		internal static void RegisterScene(string name, Action build) { scenes.Add(new KeyValuePair<string, Action>(name, build)); }

		internal static string SceneName(int index) { return index >= 0 && index < scenes.Count ? scenes[index].Key : "#" + index; }

		internal static void RequestLoad(string name) { pendingLoad = name; }

		internal static bool LoadPending { get { return pendingLoad != null; } }

		// A prefab that the scene's builder made, by name.
		internal static GameObject FindPrefab(string name)
		{
			return objects.FirstOrDefault(o => o.isPrefab && !o.destroyed && o.transform.parentTransform == null && o.name == name);
		}

		internal static void At(int atFrame, Action action)
		{
			List<Action> list;
			if (!scheduled.TryGetValue(atFrame, out list)) scheduled[atFrame] = list = new List<Action>();
			list.Add(action);
		}

		internal static void Load(string name)
		{
			int i = scenes.FindIndex(s => s.Key == name);
			if (i < 0) i = scenes.FindIndex(s => string.Equals(s.Key, name, StringComparison.OrdinalIgnoreCase));
			if (i < 0) { Log("error", "Level '" + name + "' couldn't be loaded because it is not registered"); return; }
			DestroyScene();
			Log("scene", scenes[i].Key);
			loading = true;
			try { scenes[i].Value(); }
			catch (Exception e) { LogException(e); }
			finally { loading = false; }
			Network.NameSceneViews(objects.Where(o => !o.isPrefab).ToList());
			foreach (var mb in behaviours.ToList())
				if (!mb.go.isPrefab && mb.go.active) Awake(mb);
		}

		internal static void RunFrame()
		{
			frame++;
			Time.now += Time.deltaTime;
			GuiHost.BeginFrame();
			List<Action> actions;
			if (scheduled.TryGetValue(frame, out actions))
				foreach (Action a in actions)
					try { a(); } catch (Exception e) { LogException(e); }
			foreach (var mb in Live())
				if (!mb.started && mb.enabled && !mb.destroyed)
				{
					mb.started = true;
					Call(mb, "Start");
				}
			Time.inFixedStep = true;
			while (fixedTime + Time.fixedDeltaTime <= Time.now + 1e-4f)
			{
				fixedTime += Time.fixedDeltaTime;
				Each("FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
			}
			Time.inFixedStep = false;
			Each("Update");
			RunCoroutines(false);
			Network.Tick();
			Each("LateUpdate");
			// OnGUI runs here before OnWillRenderObject, while Unity renders the scene, calling
			// OnWillRenderObject, before the OnGUI pass of the frame.
			foreach (Event e in GuiHost.Events())
			{
				GuiHost.BeginEvent(e);
				Each("OnGUI");
			}
			foreach (var mb in Live())
			{
				Renderer r = mb.go.GetComponent<Renderer>();
				if (r != null && r.enabled && mb.started) Call(mb, "OnWillRenderObject");
			}
			RunCoroutines(true);
			GuiHost.EndFrame();
			while (pendingDestroy.Count > 0)
			{
				var list = pendingDestroy.ToList();
				pendingDestroy.Clear();
				foreach (Object o in list) DoDestroy(o);
			}
			if (pendingLoad != null)
			{
				string name = pendingLoad;
				pendingLoad = null;
				Load(name);
			}
		}

		static void Each(string message)
		{
			foreach (var mb in Live())
				if (mb.started && mb.enabled && !mb.destroyed && mb.go.active) Call(mb, message);
		}

		// Every object goes, as at a scene change: OnDestroy for those that woke.
		static void DestroyScene()
		{
			foreach (GameObject g in objects.ToList())
				if (!g.destroyed && g.transform.parentTransform == null) DoDestroy(g);
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			steppedAt.Clear();
			pendingDestroy.Clear();
		}

		internal static void Reset()
		{
			DestroyScene();
			scenes.Clear();
			scheduled.Clear();
			pendingLoad = null;
			frame = 0;
			fixedTime = 0;
			prefabMode = 0;
			loading = false;
			Time.Reset();
			PlayerPrefs.Reset();
			GuiHost.Reset();
			NetworkHost.Reset();
			Physics.Reset();
			Random.seed = 0;
		}
	}
}
