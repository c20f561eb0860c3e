// Stand-in for the Unity engine: GUIUtility, the pivot helpers that change GUI.matrix.
namespace UnityEngine
{
	public static class GUIUtility
	{
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
		{
			AroundPivot(pivotPoint, Quaternion.Euler(0, 0, angle), Vector3.one);
		}

		public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint)
		{
			AroundPivot(pivotPoint, Quaternion.identity, new Vector3(scale.x, scale.y, 1));
		}

		static void AroundPivot(Vector2 pivot, Quaternion rotation, Vector3 scale)
		{
			Vector3 p = new Vector3(pivot.x, pivot.y, 0);
			GUI.matrix = Matrix4x4.TRS(p, rotation, scale) * Matrix4x4.TRS(-p, Quaternion.identity, Vector3.one) * GUI.matrix;
		}
	}
}
