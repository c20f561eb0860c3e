// Stand-in for the Unity engine: GUISkin (an asset holding the button and label styles) and Font.
namespace UnityEngine
{
	public class GUISkin : ScriptableObject
	{
		internal GUISkin()
		{
		}

		public GUIStyle button { get; internal set; } = new GUIStyle();
		public GUIStyle label { get; internal set; } = new GUIStyle();
	}

	// A placeholder: no glyphs, text is measured by GUIStyle.CalcSize.
	public class Font : Object
	{
		internal Font()
		{
		}
	}
}
