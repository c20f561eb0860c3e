// Stand-in for the Unity engine: GUI, immediate-mode controls that GuiHost records and hit-tests.
namespace UnityEngine
{
	public static class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static Color contentColor { get; internal set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		public static bool Button(Rect position, GUIContent content, GUIStyle style)
		{
			Event e = Event.current;
			if (e == null)
				return false;
			Rect r = GuiHost.ToScreen(position);
			string text = content == null ? null : content.text;
			// Any mouse-up inside the rect counts as a click here; Unity's button also needs the
			// press to have started on it, and draws with the style.
			if (e.type == EventType.Repaint)
				GuiHost.Record(text, GuiHost.Disabled(style) && !string.IsNullOrEmpty(text) ? "(" + text + ")" : text, r, true);
			else if (e.type == EventType.MouseUp && !e.used && GuiHost.Inside(r, e.mousePosition)) {
				e.used = true;
				return true;
			}
			return false;
		}

		public static void Label(Rect position, string text) => Draw(position, text);
		public static void Label(Rect position, string text, GUIStyle style) => Draw(position, text);
		public static void Label(Rect position, GUIContent content, GUIStyle style) => Draw(position, content == null ? null : content.text);
		public static void Label(Rect position, Texture image) => Draw(position, Image(image));
		public static void DrawTexture(Rect position, Texture image) => Draw(position, Image(image));

		// An image shows on the screen line by its name, in brackets.
		static string Image(Texture image) => image == null || string.IsNullOrEmpty(image.name) ? null : "[" + image.name + "]";

		// Typing is not scripted: the text comes back unchanged.
		public static string TextField(Rect position, string text, GUIStyle style)
		{
			Draw(position, text);
			return text;
		}

		static void Draw(Rect position, string text)
		{
			if (Event.current != null && Event.current.type == EventType.Repaint)
				GuiHost.Record(text, text, GuiHost.ToScreen(position), false);
		}
	}
}
