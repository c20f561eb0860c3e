using UnityEngine;
/// <summary>
/// Laser beam.
/// </summary>
/// 
[RequireComponent (typeof(LineRenderer))]
public class LaserBeam : MonoBehaviour 
{
	/// <summary>
	/// The width laser.
	/// </summary>
	public float laserWidth  = 1f;
	/// <summary>
	/// The laser noise.
	/// </summary>
	public float noise = 1f;
	/// <summary>
	/// The maximum length.
	/// </summary>
	public float maxLength = 50f;
	/// <summary>
	/// The color.
	/// </summary>
	public Color color = Color.red;
	/// <summary>
	/// The distance between points.
	/// </summary>
	public int distanceBetweenPoints = 10;

	/// <summary>
	/// The end effect.
	/// </summary>
	public SwitchMachine endEffect;
	/// <summary>
	/// The laser renderer.
	/// </summary>
	private LineRenderer lineRenderer;

	/// <summary>
	/// The length.
	/// </summary>
	private int length;
	/// <summary>
	/// My transform.
	/// </summary>
	private Transform myTransform;
	/// <summary>
	/// The end effect transform.
	/// </summary>
	private Transform endEffectTransform;
	/// <summary>
	/// The distance.
	/// </summary>
	private float distance;
	/// <summary>
	/// The position.
	/// </summary>
	private Vector3[] position = new Vector3[1];
	void Awake () 
	{
		lineRenderer = GetComponent<LineRenderer> ();
		// Width is applied once here, so changing laserWidth later has no effect on the renderer.
		lineRenderer.SetWidth (laserWidth,laserWidth);
		myTransform = transform;
		// With no end effect assigned, the first SwitchMachine on this object or its children is
		// used.
		if ( endEffect == null)
		{
			endEffect = gameObject.GetComponentInChildren<SwitchMachine>();
		}
		// endEffectTransform stays unset without an end effect; UpdateLength checks endEffect
		// before touching it.
		if ( endEffect != null)
		{
			endEffectTransform = endEffect.transform;
		}
	}
	
	void Update () 
	{
		RenderLaser();
	}
	/// <summary>
	/// Renders the laser.
	/// </summary>
	private void RenderLaser()
	{
		lineRenderer.SetColors(color, color);

		// The beam runs along z from the origin to the current distance.
		lineRenderer.SetPosition(0, Vector3.zero);
		lineRenderer.SetPosition(1, new Vector3(0f, 0f, distance));
	}
	/// <summary>
	/// Updates the length.
	/// </summary>
	/// <param name="hit">Hit flag</param>
	/// <param name="point">Point if hit.</param>
	public void UpdateLength(bool hit, Vector3 point)
	{
		// No hit: the beam takes full length and the end effect is switched off.
		if (!hit)
		{
			 
			if ( endEffect) {
				endEffect.stopOperation();
			}
			distance = maxLength;
			
			// The cast applies to maxLength before dividing; 50.7 and 10 give 50 / 10 = 5.
			// distanceBetweenPoints must not be zero, as integer division throws.
			length = (int)maxLength / distanceBetweenPoints;
			
			// The point array only grows and is never shrunk.
			if (position.Length < length)
				position = new Vector3[length];
			
			lineRenderer.SetVertexCount(length);
		}
		else
		{
			distance = (myTransform.position - point).magnitude;
			
			// Example: distance 23.6 rounds to 24, 24 / 10 = 2, plus 2 gives 4.
			length = (int)Mathf.Round(distance) / distanceBetweenPoints + 2;
			
			if (position.Length < length)
				position = new Vector3[length];

			// The end effect is moved to the hit point before it is switched on, on every call.
			if ( endEffect) {
				endEffectTransform.position = point;
				endEffect.doOperation();
			}
			// A hit beam is drawn with two vertices, whatever length was computed.
			lineRenderer.SetVertexCount(2);

		}
	}
	/// <summary>
	/// Starts the render.
	/// </summary>
	/// <param name="start">If set to <c>true</c> start.</param>
	public void startRender (bool start)
	{
		lineRenderer.enabled = start;
	}
}
