using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A line made of a strip that faces the camera, two strip vertices for each point. The race
/// draws its route and its mini map with it. Like a LineRenderer, a point index out of range is
/// ignored.
/// </summary>
public class CustomLineRenderer : MonoBehaviour {
	public List<CustomLineVertex> m_Points = new List<CustomLineVertex>();
	/// <summary>
	/// Two for each point: x runs along the line, y is 0 on one side and 1 on the other.
	/// </summary>
	public Vector2[] m_UVs = new Vector2[0];

	Vector3[] m_Vertices = new Vector3[0];
	Color[] m_Colors = new Color[0];
	int[] m_Triangles = new int[0];

	public void SetVertexCount(int count) {
		if (m_Points.Count > count) {
			m_Points.RemoveRange(count, m_Points.Count - count);
		}
		while (m_Points.Count < count) {
			m_Points.Add(new CustomLineVertex());
		}
		m_Vertices = new Vector3[count * 2];
		m_Colors = new Color[count * 2];
		m_UVs = new Vector2[count * 2];
		for (int i = 0; i < count; i++) {
			float x = (count > 1) ? (float)i / (count - 1) : 0;
			m_UVs[i * 2] = new Vector2(x, 0);
			m_UVs[i * 2 + 1] = new Vector2(x, 1);
		}
		m_Triangles = new int[(count > 1) ? (count - 1) * 6 : 0];
		for (int i = 0; i < count - 1; i++) {
			m_Triangles[i * 6] = i * 2;
			m_Triangles[i * 6 + 1] = i * 2 + 1;
			m_Triangles[i * 6 + 2] = i * 2 + 2;
			m_Triangles[i * 6 + 3] = i * 2 + 2;
			m_Triangles[i * 6 + 4] = i * 2 + 1;
			m_Triangles[i * 6 + 5] = i * 2 + 3;
		}
	}

	public void SetPosition(int index, Vector3 position) {
		if (index < 0 || index >= m_Points.Count) {
			return;
		}
		m_Points[index].position = position;
	}

	public void SetColor(int index, Color color) {
		if (index < 0 || index >= m_Points.Count) {
			return;
		}
		m_Points[index].color = color;
	}

	/// <summary>
	/// The width goes evenly from start, at the first point, to end, at the last one.
	/// </summary>
	public void SetWidth(float start, float end) {
		int count = m_Points.Count;
		for (int i = 0; i < count; i++) {
			float t = (count > 1) ? (float)i / (count - 1) : 0;
			m_Points[i].width = Mathf.Lerp(start, end, t);
		}
	}

	/// <summary>
	/// Places the two strip vertices of each point half its width to either side of the line,
	/// across the line and the direction to the camera. Points are in this object's local space.
	/// </summary>
	public void UpdateMesh(Camera cam) {
		int count = m_Points.Count;
		Vector3 localViewPos = transform.InverseTransformPoint(cam.transform.position);
		for (int i = 0; i < count; i++) {
			Vector3 p = m_Points[i].position;
			Vector3 prev = m_Points[(i > 0) ? i - 1 : i].position;
			Vector3 next = m_Points[(i < count - 1) ? i + 1 : i].position;
			Vector3 side = Vector3.Cross(next - prev, localViewPos - p).normalized * m_Points[i].width * 0.5f;
			m_Vertices[i * 2] = p - side;
			m_Vertices[i * 2 + 1] = p + side;
			m_Colors[i * 2] = m_Colors[i * 2 + 1] = m_Points[i].color;
		}
	}

	void OnWillRenderObject() {
		UpdateMesh(Camera.main);
	}
}
