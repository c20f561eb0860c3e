// Stand-in for the Unity engine: GUIStyle, GUIStyleState, GUIContent and TextAnchor.
namespace UnityEngine
{
	// No anchor names are used by the scripts; fields of this type keep their value.
	public enum TextAnchor
	{
	}

	public class GUIContent
	{
		public GUIContent()
		{
		}

		public string text { get; set; } = "";
	}

	public class GUIStyleState
	{
		internal GUIStyleState()
		{
		}

		public Color textColor { get; set; } = Color.white;
		public Texture2D background { get; set; }
	}

	public class GUIStyle
	{
		internal GUIStyle()
		{
		}

		public Font font { get; set; }
		public GUIStyleState normal { get; internal set; } = new GUIStyleState();
		public TextAnchor alignment { get; set; }

		// A fixed character size: 10 px wide, 20 px high.
		public Vector2 CalcSize(GUIContent content)
		{
			int length = content == null || content.text == null ? 0 : content.text.Length;
			return new Vector2(10f * length, 20f);
		}
	}
}
