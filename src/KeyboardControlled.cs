using UnityEngine;

/// <summary>
/// Objects driven by a player keyboard, which the network controller assigns.
/// </summary>
public interface KeyboardControlled {
	NetworkKeyboard keyboardInput { get; set; }
}
