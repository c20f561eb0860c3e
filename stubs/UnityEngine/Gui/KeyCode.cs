// Stand-in for the Unity engine: KeyCode, the keys the scripts read (Unity's numbers).
namespace UnityEngine
{
	public enum KeyCode
	{
		Tab = 9,
		Escape = 27,
		Alpha1 = 49,
		Alpha2 = 50,
		Alpha3 = 51,
		Alpha4 = 52,
		Alpha5 = 53,
		Alpha6 = 54,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		LeftShift = 304,
		LeftControl = 306,
	}
}
