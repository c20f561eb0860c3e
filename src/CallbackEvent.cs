using UnityEngine;

/// <summary>
/// Called when a message box button is pressed.
/// </summary>
public delegate void CallbackEvent();
