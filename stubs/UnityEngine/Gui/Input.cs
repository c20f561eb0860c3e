// Stand-in for the Unity engine: Input, read from the scripted input that GuiHost applies.
namespace UnityEngine
{
	public static class Input
	{
		public static bool GetKey(KeyCode key) => GuiHost.keys.Contains(key);
		public static bool GetKeyDown(KeyCode key) => GuiHost.keysDown.Contains(key);
		public static bool GetKeyUp(KeyCode key) => GuiHost.keysUp.Contains(key);
		public static bool GetMouseButton(int button) => GuiHost.buttons.Contains(button);
		public static bool GetMouseButtonDown(int button) => GuiHost.buttonsDown.Contains(button);

		public static float GetAxis(string axisName)
		{
			float value;
			if (!GuiHost.axes.TryGetValue(axisName, out value))
				value = 0;
			if (axisName == "Mouse X")
				value += GuiHost.mouseX;
			if (axisName == "Mouse Y")
				value += GuiHost.mouseY;
			return value;
		}

		// Screen coordinates: y grows upward.
		public static Vector3 mousePosition => new Vector3(GuiHost.mouse.x, Screen.height - GuiHost.mouse.y, 0);
	}
}
