using UnityEngine;

public partial class Controller : MonoBehaviour {

	/// <summary>
	/// Fits the box b of a gate into the opening edge: b takes the centre of edge and its size on
	/// the two axes where edge is not flat, and stays flat, in the plane of the opening, on the
	/// other axis. scale is the stretch that takes the old b to the new one on the two wide axes,
	/// and 1 on the flat axis.
	/// </summary>
	void fitBound(ref Bounds b, out Vector3 scale, Bounds edge) {
		int flatIdx = BoundUtils.getPlainNormalCoordIndex(edge);
		Vector3 size = b.size;
		Vector3 edgeSize = edge.size;
		scale = Vector3.one;
		for (int i = 0; i < 3; i++) {
			if (i != flatIdx) {
				scale[i] = edgeSize[i] / size[i];
			}
			size[i] = edgeSize[i];
		}
		b = new Bounds(edge.center, size);
	}
}
