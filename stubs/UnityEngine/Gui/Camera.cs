// Stand-in for the Unity engine: Camera, a plain perspective projection (60 degree vertical field of view).
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		internal const float fieldOfView = 60f;

		public float pixelWidth => Screen.width;
		public float pixelHeight => Screen.height;

		// The enabled camera on an object named "Main Camera", else the first enabled camera, else any.
		public static Camera main
		{
			get {
				Camera firstEnabled = null, first = null;
				foreach (Camera c in Engine.SceneComponents<Camera>()) {
					if (c.enabled && c.gameObject.name == "Main Camera")
						return c;
					if (c.enabled && firstEnabled == null)
						firstEnabled = c;
					if (first == null)
						first = c;
				}
				return firstEnabled != null ? firstEnabled : first;
			}
		}

		public static Camera mainCamera => main;

		// Pixels per unit of view-space offset at distance 1.
		float Focal => pixelHeight / 2 / (float)Math.Tan(fieldOfView / 2 * Math.PI / 180);

		// x right, y up (pixels from the bottom left), z = distance along the view axis.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float z = Math.Abs(v.z) < 1e-6f ? (v.z < 0 ? -1e-6f : 1e-6f) : v.z;
			return new Vector3(pixelWidth / 2 + v.x * Focal / z, pixelHeight / 2 + v.y * Focal / z, v.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 d = new Vector3((position.x - pixelWidth / 2) / Focal, (position.y - pixelHeight / 2) / Focal, 1);
			return new Ray(transform.position, (transform.rotation * d).normalized);
		}
	}
}
