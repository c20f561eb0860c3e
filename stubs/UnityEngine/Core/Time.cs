// Stand-in for the Unity engine: game time, 0.02 s a frame times timeScale.
namespace UnityEngine
{
	public static class Time
	{
		internal const float frameStep = 0.02f;
		static float scale = 1;
		internal static float now;
		// Inside FixedUpdate, as in Unity, deltaTime is the fixed step.
		internal static bool inFixedStep;

		public static float time { get { return now; } }
		public static float deltaTime { get { return inFixedStep ? frameStep : frameStep * scale; } }
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float fixedDeltaTime { get { return frameStep; } }
		public static float timeScale { get { return scale; } set { scale = value < 0 ? 0 : value; } }

		internal static void Reset() { scale = 1; now = 0; inFixedStep = false; }
	}
}
