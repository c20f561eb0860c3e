// Stand-in for the Unity engine: PlayerPrefs kept in a plain text file, one "key=value" a line.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		internal static string filePath = "playerprefs.txt";
		static Dictionary<string, string> values;
		static string loadedFrom;

		static Dictionary<string, string> Values()
		{
			if (values != null && loadedFrom == filePath) return values;
			values = new Dictionary<string, string>();
			loadedFrom = filePath;
			if (File.Exists(filePath))
				foreach (string line in File.ReadAllLines(filePath))
				{
					int eq = line.IndexOf('=');
					if (eq > 0) values[line.Substring(0, eq)] = line.Substring(eq + 1);
				}
			return values;
		}

		static void Set(string key, string value)
		{
			string old;
			if (Values().TryGetValue(key, out old) && old == value) return;
			values[key] = value;
			var lines = new List<string>();
			foreach (var kv in values) lines.Add(kv.Key + "=" + kv.Value);
			File.WriteAllLines(filePath, lines);
			Engine.Log("prefs", key + "=" + value);
		}

		public static int GetInt(string key, int defaultValue)
		{
			string v;
			int i;
			// Values are stored untyped here, so a key set with SetString("k", "5") gives 5 from
			// GetInt; Unity keeps the types apart and returns the default.
			return Values().TryGetValue(key, out v) && int.TryParse(v, out i) ? i : defaultValue;
		}

		public static string GetString(string key) { return GetString(key, ""); }

		public static string GetString(string key, string defaultValue)
		{
			string v;
			return Values().TryGetValue(key, out v) ? v : defaultValue;
		}

		public static void SetInt(string key, int value) { Set(key, value.ToString()); }

		public static void SetString(string key, string value) { Set(key, value); }

		internal static void Reset() { values = null; loadedFrom = null; }
	}
}
