// Stand-in for the Unity engine: RenderSettings, the scene's render options (fog only).
namespace UnityEngine
{
    public static class RenderSettings
    {
        public static bool fog { internal get; set; }
    }
}
