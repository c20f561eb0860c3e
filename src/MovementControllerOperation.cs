using UnityEngine;

/// <summary>
/// Requests sent to a movement controller, and reported back through ControlMovemntFeedback.
/// </summary>
public enum MovementControllerOperation {
	startMoving,
	stopMoving,
	startAiming,
	stopAiming,
	startShooting,
}
