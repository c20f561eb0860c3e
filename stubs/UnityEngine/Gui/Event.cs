// Stand-in for the Unity engine: Event (the event of the current OnGUI pass) and EventType.
namespace UnityEngine
{
	public enum EventType
	{
		MouseDown = 0,
		MouseUp = 1,
		KeyDown = 4,
		KeyUp = 5,
		Repaint = 7,
		Layout = 8,
	}

	public sealed class Event
	{
		internal Event(EventType type, Vector2 mousePosition, KeyCode keyCode = default(KeyCode), int button = 0)
		{
			this.type = type;
			this.mousePosition = mousePosition;
			this.keyCode = keyCode;
			this.button = button;
		}

		public static Event current { get; internal set; }

		public EventType type { get; }
		public KeyCode keyCode { get; }
		public Vector2 mousePosition { get; }
		public bool isKey => type == EventType.KeyDown || type == EventType.KeyUp;

		internal int button;
		// Set once a button has taken this mouse-up, so one click presses one button.
		internal bool used;
	}
}
