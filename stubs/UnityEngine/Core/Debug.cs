// Stand-in for the Unity engine: Debug writes transcript lines; lines are not drawn.
namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Engine.Log("log", message == null ? "Null" : message.ToString()); }
		public static void LogError(object message) { Engine.Log("error", message == null ? "Null" : message.ToString()); }
		public static void Break() { Engine.Log("log", "Debug.Break"); }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}
}
