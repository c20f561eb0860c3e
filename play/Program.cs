// The program's start: dotnet run --project play -- SCENE [--frames N] [--prefs FILE]
//   [--connection standalone|server|client] [--ip IP] [--port P] [--at FRAME:EVENT ...]
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

namespace Play
{
	/// <summary>
	/// Reads the command line, then runs a named scene for a fixed number of frames. Options set
	/// the player-prefs file and the connection settings that scenes read from PlaySettings, and
	/// each --at entry becomes a GUI event queued for its frame. After the arguments, the scene
	/// list is registered, the events are queued, and the scene is loaded and run. Any bad argument
	/// ends the run through Usage with exit code 2.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			string scene = null;
			int frames = 3000;
			var events = new List<KeyValuePair<int, string>>();
			for (int i = 0; i < args.Length; i++)
			{
				string a = args[i];
				// An option's value is the next argument, or null when none follows; each case
				// that uses it skips it with i++.
				string value = a.StartsWith("--") && i + 1 < args.Length ? args[i + 1] : null;
				switch (a)
				{
					case "--frames":
						if (!int.TryParse(value, out frames) || frames < 0) return Usage("bad --frames: " + value);
						i++;
						break;
					case "--prefs":
						if (value == null) return Usage("--prefs needs a file");
						PlayerPrefs.filePath = value;
						i++;
						break;
					case "--connection":
						switch (value)
						{
							case "standalone": PlaySettings.Connection = NetworkBase.ConnectionType.StandAlone; break;
							case "server": PlaySettings.Connection = NetworkBase.ConnectionType.Server; break;
							case "client": PlaySettings.Connection = NetworkBase.ConnectionType.Client; break;
							default: return Usage("bad --connection: " + value);
						}
						i++;
						break;
					case "--ip":
						if (value == null) return Usage("--ip needs an address");
						PlaySettings.Ip = value;
						i++;
						break;
					case "--port":
						if (!int.TryParse(value, out PlaySettings.Port)) return Usage("bad --port: " + value);
						i++;
						break;
					case "--at":
						int colon = value == null ? -1 : value.IndexOf(':');
						int at;
						// colon < 1 rejects a missing colon and an empty frame number: "120:click"
						// queues "click" at frame 120.
						if (colon < 1 || !int.TryParse(value.Substring(0, colon), out at)) return Usage("bad --at: " + value);
						events.Add(new KeyValuePair<int, string>(at, value.Substring(colon + 1)));
						i++;
						break;
					default:
						// Only one bare argument is taken as the scene; a second one is an error.
						if (a.StartsWith("--") || scene != null) return Usage("unknown argument: " + a);
						scene = a;
						break;
				}
			}
			if (scene == null) return Usage("no scene given");

			Scenes.Register();
			foreach (KeyValuePair<int, string> e in events)
				Schedule(e.Key, e.Value);
			Engine.Load(scene);
			// While a connection is up, a frame takes 0.02 s of wall time, so that two runs started together stay together.
			var clock = Stopwatch.StartNew();
			long due = 0;
			for (int i = 0; i < frames; i++)
			{
				Engine.RunFrame();
				// While connected, each frame's deadline is the previous one plus 20 ms, so a slow
				// frame is followed by shorter sleeps until the run catches up; while
				// disconnected, the deadline is now, so there is no sleep.
				due = Network.peerType == NetworkPeerType.Disconnected ? clock.ElapsedMilliseconds : due + 20;
				long wait = due - clock.ElapsedMilliseconds;
				if (wait > 0) Thread.Sleep((int)wait);
			}
			Engine.Out.WriteLine("end: " + frames + " frames");
			return 0;
		}

		/// <summary>A scripted event at the start of a frame: input for the GUI host.</summary>
		public static void Schedule(int frame, string evt)
		{
			Engine.At(frame, () => GuiHost.Apply(evt));
		}

		static int Usage(string problem)
		{
			Console.Error.WriteLine(problem);
			Console.Error.WriteLine("usage: play SCENE [--frames N] [--prefs FILE] [--connection standalone|server|client] [--ip IP] [--port P] [--at FRAME:EVENT ...]");
			Console.Error.WriteLine("scenes: " + string.Join(", ", Scenes.Names));
			// Exit code 2 marks a usage error; a finished run returns 0.
			return 2;
		}
	}
}
