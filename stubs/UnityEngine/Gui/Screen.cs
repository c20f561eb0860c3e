// Stand-in for the Unity engine: Screen, a fixed 800 x 500 window.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width => 800;
		public static int height => 500;
		public static bool lockCursor { internal get; set; }
		public static bool showCursor { internal get; set; } = true;
	}
}
