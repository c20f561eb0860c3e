using UnityEngine;

/// <summary>
/// Tells listeners of a movement operation and how many seconds it lasts (0 when open-ended).
/// </summary>
public delegate void ControlMovemntFeedback(MovementControllerOperation op, float seconds);
