// Test helper: builds one of play's scenes in this process, through the stand-in's loop, with the transcript captured.
using System.IO;
using UnityEngine;

namespace Game.Tests
{
	public static class Scene
	{
		public static StringWriter Load(string name, NetworkBase.ConnectionType connection = NetworkBase.ConnectionType.StandAlone)
		{
			Engine.Reset();
			Play.PlaySettings.Reset();
			Play.PlaySettings.Connection = connection;
			var log = new StringWriter();
			Engine.Out = log;
			PlayerPrefs.filePath = Path.Combine(Path.GetTempPath(), "prefs-" + System.Guid.NewGuid().ToString("N") + ".txt");
			Play.Scenes.Register();
			Engine.Load(name);
			return log;
		}

		public static T Find<T>() where T : Object { return (T)Object.FindObjectsOfType(typeof(T))[0]; }
	}
}
