// Test helper: builds one of play's scenes in this process, through the stand-in's loop, with the transcript captured.
using System;
using System.IO;
using System.Threading;
using UnityEngine;

namespace Game.Tests
{
	public static class Scene
	{
		public static StringWriter Load(string name, NetworkBase.ConnectionType connection = NetworkBase.ConnectionType.StandAlone, int port = 25000)
		{
			Engine.Reset();
			Play.PlaySettings.Reset();
			// As at a program's start: the last floating message would outlive the clock that Reset restarts.
			InPlayMovingUpInfo.lastMsg = null;
			InPlayMovingUpInfo.nextMsgTime = -1;
			Play.PlaySettings.Connection = connection;
			Play.PlaySettings.Port = port;
			var log = new StringWriter();
			Engine.Out = log;
			PlayerPrefs.filePath = Path.Combine(Path.GetTempPath(), "prefs-" + System.Guid.NewGuid().ToString("N") + ".txt");
			Play.Scenes.Register();
			Engine.Load(name);
			return log;
		}

		/// <summary>Loads a scene that the test builds in code from the project's classes; returns its transcript.</summary>
		public static StringWriter Build(Action build)
		{
			Engine.Reset();
			var log = new StringWriter();
			Engine.Out = log;
			Engine.RegisterScene("built", build);
			Engine.Load("built");
			return log;
		}

		/// <summary>A ship as the game's are: rigidbody, collider, game base and its collider link.</summary>
		public static ObjGameBase Ship(string name, Vector3 pos, int team = 2, bool trigger = false)
		{
			var go = new GameObject(name);
			go.transform.position = pos;
			go.layer = 9;
			go.AddComponent(typeof(Rigidbody));
			var box = (BoxCollider)go.AddComponent(typeof(BoxCollider));
			box.size = new Vector3(2, 1, 3);
			box.isTrigger = trigger;
			var gb = (ObjGameBase)go.AddComponent(typeof(ObjGameBase));
			gb.type = ObjGameBaseType.ship;
			gb.teamID = team;
			gb.energy = 40;
			go.AddComponent(typeof(ColliderGameBase));
			return gb;
		}

		/// <summary>A trigger box of that size under its owner, on the triggers' layer.</summary>
		public static T Radar<T>(GameObject owner, float size) where T : Trigger
		{
			GameObject go = Play.Make.Obj("radar", owner.transform);
			go.layer = Play.Layers.Trigger;
			Play.Make.Collider(go, Vector3.one * size, true);
			return Play.Make.Add<T>(go);
		}

		/// <summary>A cube of that size on the obstacles' layer.</summary>
		public static GameObject Wall(Vector3 pos, float size)
		{
			GameObject w = GameObject.CreatePrimitive(PrimitiveType.Cube);
			w.transform.position = pos;
			w.transform.localScale = Vector3.one * size;
			w.layer = 8;
			return w;
		}

		/// <summary>Runs frames at the pace of a play run beside it (0.02 s each) until done, 1500 at most; false if never.</summary>
		public static bool RunUntil(Func<bool> done)
		{
			for (int i = 0; i < 1500 && !done(); i++)
			{
				Engine.RunFrame();
				Thread.Sleep(20);
			}
			return done();
		}

		public static T Find<T>() where T : UnityEngine.Object { return (T)UnityEngine.Object.FindObjectsOfType(typeof(T))[0]; }
	}
}
