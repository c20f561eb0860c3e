/*
 * Holds one line point's position, colour and width, with defaults.
 */
using UnityEngine;
public class CustomLineVertex {
	public Vector3 position = Vector3.zero;
	public Color color = Color.white;
	public float width = 1;
}
