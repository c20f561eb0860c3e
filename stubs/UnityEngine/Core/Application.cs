// Stand-in for the Unity engine: scene loading over the scenes the host registers, the page URL and browser calls.
using System;

namespace UnityEngine
{
	public static class Application
	{
		public static bool isPlaying { get { return true; } }

		public static string absoluteURL { get { return new Uri(AppContext.BaseDirectory).AbsoluteUri; } }

		public static void LoadLevel(int index) { Engine.RequestLoad(Engine.SceneName(index)); }

		public static void LoadLevel(string name) { Engine.RequestLoad(name); }

		// No browser here: the script is not run, only its length is logged.
		public static void ExternalEval(string script)
		{
			Engine.Log("log", "ExternalEval: a script of " + (script == null ? 0 : script.Length) + " characters, no browser to run it");
		}
	}
}
