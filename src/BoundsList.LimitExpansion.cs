using UnityEngine;

public partial class BoundsList {

	/// <summary>
	/// Pulls back a grown box that now overlaps bounds of this list. expandFlags are the growing
	/// faces, in the order of BoundUtils.expandBoundCoordinate: 0 min x, 1 max x, 2 min y, 3 max
	/// y, 4 min z, 5 max z. For each overlapped bound the growing face that went least deep into
	/// it is moved back to touch it, and that face stops growing. Returns false when an overlap
	/// cannot be undone by a growing face, so the box is not an empty region.
	/// </summary>
	public bool checkAndLimitExpantionAgainstOtherBound(ref Bounds r, bool[] expandFlags) {
		int inte = intersectStrict(r);
		while (inte != -1) {
			Bounds o = this[inte];
			Vector3 min = r.min;
			Vector3 max = r.max;
			int face = -1;
			float depth = 0;
			for (int i = 0; i < 3; i++) {
				// The min face can go back to o.max only when o lies on the min side, and the max
				// face to o.min only when o lies on the max side.
				if (expandFlags[i * 2] && o.max[i] < max[i] && (face == -1 || o.max[i] - min[i] < depth)) {
					face = i * 2;
					depth = o.max[i] - min[i];
				}
				if (expandFlags[i * 2 + 1] && min[i] < o.min[i] && (face == -1 || max[i] - o.min[i] < depth)) {
					face = i * 2 + 1;
					depth = max[i] - o.min[i];
				}
			}
			if (face == -1)
				return false;
			int axis = face / 2;
			if (face % 2 == 0)
				min[axis] = o.max[axis];
			else
				max[axis] = o.min[axis];
			expandFlags[face] = false;
			r = BoundUtils.MM(min, max);
			inte = intersectStrict(r);
		}
		return true;
	}
}
