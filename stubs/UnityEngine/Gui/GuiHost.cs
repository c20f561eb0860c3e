// Stand-in for the Unity engine: GuiHost, the scripted input, the OnGUI events and the recorded screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
	internal static class GuiHost
	{
		// Input state read by Input.
		internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
		internal static readonly HashSet<int> buttons = new HashSet<int>(), buttonsDown = new HashSet<int>(), buttonsUp = new HashSet<int>();
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static float mouseX, mouseY;
		internal static Vector2 mouse = Centre;   // GUI coordinates, y down

		static Vector2 Centre => new Vector2(Screen.width / 2f, Screen.height / 2f);

		static readonly List<Event> events = new List<Event>();
		static List<Action> nextFrame = new List<Action>();

		sealed class Drawn
		{
			internal string text, shown;
			internal Rect rect;
			internal bool button;
		}
		static List<Drawn> drawn = new List<Drawn>(), lastDrawn = new List<Drawn>();
		static List<string> lastTexts = new List<string>();

		internal static void BeginFrame()
		{
			keysDown.Clear(); keysUp.Clear(); buttonsDown.Clear(); buttonsUp.Clear();
			mouseX = mouseY = 0;
			events.Clear();
			List<Action> pending = nextFrame;
			nextFrame = new List<Action>();
			foreach (Action a in pending)
				a();
		}

		internal static void Apply(string evt)
		{
			int colon = evt.IndexOf(':');
			string kind = colon < 0 ? evt : evt.Substring(0, colon), arg = colon < 0 ? "" : evt.Substring(colon + 1);
			KeyCode key;
			int button;
			float x, y;
			switch (kind) {
				case "key-down":
					if (ParseKey(arg, out key)) KeyDown(key);
					return;
				case "key-up":
					if (ParseKey(arg, out key)) KeyUp(key);
					return;
				case "key":
					if (ParseKey(arg, out key)) {
						KeyDown(key);
						nextFrame.Add(() => KeyUp(key));
					}
					return;
				case "button-down":
					if (int.TryParse(arg, out button)) { ButtonDown(button); return; }
					break;
				case "button-up":
					if (int.TryParse(arg, out button)) { ButtonUp(button); return; }
					break;
				case "mouse":
					if (ParsePair(arg, out x, out y)) { mouseX += x; mouseY += y; return; }
					break;
				case "axis":
					int eq = arg.LastIndexOf('=');
					if (eq > 0 && float.TryParse(arg.Substring(eq + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out x)) {
						axes[arg.Substring(0, eq)] = x;
						return;
					}
					break;
				case "click":
					Click(arg);
					return;
			}
			Engine.Log("error", "unknown input event: " + evt);
		}

		static bool ParseKey(string name, out KeyCode key)
		{
			if (name.Length > 0 && char.IsLetter(name[0]) && Enum.TryParse(name, true, out key) && Enum.IsDefined(key))
				return true;
			key = default(KeyCode);
			Engine.Log("error", "unknown key: " + name);
			return false;
		}

		static bool ParsePair(string s, out float x, out float y)
		{
			x = y = 0;
			string[] p = s.Split(',');
			return p.Length == 2
				&& float.TryParse(p[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
				&& float.TryParse(p[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y);
		}

		static void KeyDown(KeyCode key)
		{
			if (!keys.Add(key))
				return;
			keysDown.Add(key);
			events.Add(new Event(EventType.KeyDown, mouse, key));
		}

		static void KeyUp(KeyCode key)
		{
			if (!keys.Remove(key))
				return;
			keysUp.Add(key);
			events.Add(new Event(EventType.KeyUp, mouse, key));
		}

		static void ButtonDown(int button)
		{
			if (!buttons.Add(button))
				return;
			buttonsDown.Add(button);
			events.Add(new Event(EventType.MouseDown, mouse, default(KeyCode), button));
		}

		static void ButtonUp(int button)
		{
			if (!buttons.Remove(button))
				return;
			buttonsUp.Add(button);
			events.Add(new Event(EventType.MouseUp, mouse, default(KeyCode), button));
		}

		// Mouse down at the point now, mouse up there on the next frame. A text names the button
		// (or else the label or other control) drawn with that text on the previous frame.
		static void Click(string arg)
		{
			float x, y;
			if (ParsePair(arg, out x, out y))
				mouse = new Vector2(x, y);
			else {
				Drawn d = lastDrawn.FirstOrDefault(i => i.button && (i.shown == arg || i.text == arg))
					?? lastDrawn.FirstOrDefault(i => i.shown == arg || i.text == arg);
				if (d == null) {
					Engine.Log("error", "click:" + arg + ": nothing was drawn with that text");
					return;
				}
				mouse = new Vector2(d.rect.x + d.rect.width / 2, d.rect.y + d.rect.height / 2);
			}
			buttons.Remove(0);
			ButtonDown(0);
			nextFrame.Add(() => ButtonUp(0));
		}

		// Unity sends a Layout event before every other one.
		internal static IEnumerable<Event> Events()
		{
			foreach (Event e in events.ToList()) {
				yield return new Event(EventType.Layout, e.mousePosition);
				yield return e;
			}
			yield return new Event(EventType.Layout, mouse);
			yield return new Event(EventType.Repaint, mouse);
		}

		// Unity resets the GUI colour and matrix before each OnGUI.
		internal static void BeginEvent(Event e)
		{
			Event.current = e;
			GUI.matrix = Matrix4x4.identity;
			GUI.color = Color.white;
		}

		internal static void EndFrame()
		{
			List<string> texts = drawn.Where(d => !string.IsNullOrEmpty(d.shown)).Select(d => d.shown).ToList();
			if (!texts.SequenceEqual(lastTexts))
				Engine.Log("screen", string.Join(" | ", texts));
			lastTexts = texts;
			lastDrawn = drawn;
			drawn = new List<Drawn>();
			Event.current = null;
		}

		internal static void Reset()
		{
			keys.Clear(); keysDown.Clear(); keysUp.Clear();
			buttons.Clear(); buttonsDown.Clear(); buttonsUp.Clear();
			axes.Clear();
			mouseX = mouseY = 0;
			mouse = Centre;
			events.Clear();
			nextFrame = new List<Action>();
			drawn = new List<Drawn>();
			lastDrawn = new List<Drawn>();
			lastTexts = new List<string>();
			Event.current = null;
			GUI.matrix = Matrix4x4.identity;
			GUI.color = Color.white;
			Screen.lockCursor = false;
			Screen.showCursor = true;
		}

		// A control drawn in the Repaint pass. The same text at the same place twice in one frame
		// (a script that draws a list collected over several passes) counts once.
		internal static void Record(string text, string shown, Rect rect, bool button)
		{
			foreach (Drawn d in drawn)
				if (d.shown == shown && d.button == button && SameRect(d.rect, rect))
					return;
			drawn.Add(new Drawn { text = text, shown = shown, rect = rect, button = button });
		}

		static bool SameRect(Rect a, Rect b) => a.x == b.x && a.y == b.y && a.width == b.width && a.height == b.height;

		// The rect as it lands on the screen through GUI.matrix (its bounding box).
		internal static Rect ToScreen(Rect r)
		{
			Matrix4x4 m = GUI.matrix;
			Vector3[] c = {
				m.MultiplyPoint3x4(new Vector3(r.x, r.y, 0)),
				m.MultiplyPoint3x4(new Vector3(r.x + r.width, r.y, 0)),
				m.MultiplyPoint3x4(new Vector3(r.x, r.y + r.height, 0)),
				m.MultiplyPoint3x4(new Vector3(r.x + r.width, r.y + r.height, 0)),
			};
			float x0 = c.Min(p => p.x), y0 = c.Min(p => p.y);
			return new Rect(x0, y0, c.Max(p => p.x) - x0, c.Max(p => p.y) - y0);
		}

		internal static bool Inside(Rect r, Vector2 p) => p.x >= r.x && p.x < r.x + r.width && p.y >= r.y && p.y < r.y + r.height;

		// GUIAElement draws a disabled button by setting its style's text colour to (0.2, 0.2, 0.2).
		internal static bool Disabled(GUIStyle style)
		{
			if (style == null || style.normal == null)
				return false;
			Color c = style.normal.textColor;
			return Math.Abs(c.r - 0.2f) < 0.001f && Math.Abs(c.g - 0.2f) < 0.001f && Math.Abs(c.b - 0.2f) < 0.001f;
		}
	}
}
