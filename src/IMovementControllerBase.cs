using UnityEngine;

/// <summary>
/// Controls the movement of an object.
/// </summary>
public interface IMovementControllerBase {
	void controlMovement(MovementControllerOperation op);
	void controlMovement(MovementControllerOperation op, float seconds);
	void doMove(Vector3 v);
	void doRotate(Vector3 v);
	void doOrientate(Quaternion q);
}
