using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Small helpers shared by the scripts: vector maths, sorting, hierarchy walks and debug
/// drawing. The drawing goes through Debug.DrawLine, so it shows only in the editor's scene view.
/// </summary>
public static class Utils {

	/// <summary>
	/// Turns on the debug drawing and logging of the bound and route helpers.
	/// </summary>
	public static bool toDebug = false;

	public static Vector3 Abs(Vector3 v) {
		return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z));
	}

	/// <summary>
	/// True when no side of size is bigger than the same side of maxSize.
	/// </summary>
	public static bool checkDimLessEqualThan(Vector3 size, Vector3 maxSize) {
		return size.x <= maxSize.x && size.y <= maxSize.y && size.z <= maxSize.z;
	}

	/// <summary>
	/// Returns the indexes of values from the smallest value to the biggest; equal values keep
	/// their order. values is left unchanged.
	/// </summary>
	public static int[] sortArray(float[] values) {
		int[] indexes = new int[values.Length];
		for (int i = 0; i < values.Length; i++) {
			int j = i;
			while (j > 0 && values[indexes[j - 1]] > values[i]) {
				indexes[j] = indexes[j - 1];
				j--;
			}
			indexes[j] = i;
		}
		return indexes;
	}

	/// <summary>
	/// A random vector with each coordinate between 0 and the same coordinate of size.
	/// </summary>
	public static Vector3 randomVector(Vector3 size) {
		return BoundUtils.randomVectorInsideBound(BoundUtils.PE(Vector3.zero, size));
	}

	/// <summary>
	/// Destroys every child of t at once, so new children can be made in the same frame.
	/// </summary>
	public static void removeAllChildren(Transform t) {
		List<Transform> children = new List<Transform>();
		foreach (Transform child in t) {
			children.Add(child);
		}
		foreach (Transform child in children) {
			Object.DestroyImmediate(child.gameObject);
		}
	}

	/// <summary>
	/// The first T found on t or on one of its parents, going up; null when there is none.
	/// </summary>
	public static T getComponentInParent<T>(Transform t) where T : Component {
		while (t != null) {
			T c = t.GetComponent<T>();
			if (c != null) {
				return c;
			}
			t = t.parent;
		}
		return null;
	}

	/// <summary>
	/// Logs message and pauses the editor when a coordinate of v is not a number.
	/// </summary>
	public static void breakOnNaN(Vector3 v, string message) {
		if (float.IsNaN(v.x) || float.IsNaN(v.y) || float.IsNaN(v.z)) {
			Debug.Log(message + v);
			Debug.Break();
		}
	}

	/// <summary>
	/// Three lines of length size through p, one along each axis.
	/// </summary>
	public static void drawCross(Vector3 p, float size, Color c) {
		float h = size * 0.5f;
		Debug.DrawLine(p - Vector3.right * h, p + Vector3.right * h, c);
		Debug.DrawLine(p - Vector3.up * h, p + Vector3.up * h, c);
		Debug.DrawLine(p - Vector3.forward * h, p + Vector3.forward * h, c);
	}

	/// <summary>
	/// The twelve edges of a box whose corners are given in BoundUtils.getBoundVertices order.
	/// </summary>
	static void drawBoxEdges(Vector3[] v, Color c) {
		for (int i = 0; i < 4; i++) {
			Debug.DrawLine(v[i], v[(i + 1) % 4], c);
			Debug.DrawLine(v[i + 4], v[(i + 1) % 4 + 4], c);
			Debug.DrawLine(v[i], v[i + 4], c);
		}
	}

	public static void drawBound(Bounds b, Color c) {
		drawBoxEdges(BoundUtils.getBoundVertices(b), c);
	}

	/// <summary>
	/// A cube of side size centred on p.
	/// </summary>
	public static void drawBound(Vector3 p, float size, Color c) {
		drawBound(new Bounds(p, new Vector3(size, size, size)), c);
	}

	/// <summary>
	/// b is in the local space of t.
	/// </summary>
	public static void drawLocalBound(Transform t, Bounds b, Color c) {
		Vector3[] v = BoundUtils.getBoundVertices(b);
		for (int i = 0; i < v.Length; i++) {
			v[i] = t.TransformPoint(v[i]);
		}
		drawBoxEdges(v, c);
	}

	/// <summary>
	/// Lines from each point to the next one.
	/// </summary>
	public static void drawConnectedPoints(Vector3[] points, Color c) {
		for (int i = 0; i < points.Length - 1; i++) {
			Debug.DrawLine(points[i], points[i + 1], c);
		}
	}

	/// <summary>
	/// The axes of rotation r at p, each of length size: red right, green up, blue forward.
	/// </summary>
	public static void drawAxis(Quaternion r, Vector3 p, float size) {
		Debug.DrawLine(p, p + r * Vector3.right * size, Color.red);
		Debug.DrawLine(p, p + r * Vector3.up * size, Color.green);
		Debug.DrawLine(p, p + r * Vector3.forward * size, Color.blue);
	}
}
