using UnityEngine;

public partial class BoundUtils {

	/// <summary>
	/// Looks for a random box inside env that overlaps none of bs. Each side is between minSize
	/// and maxSize in whole steps of stepSize, and the min corner lies on a grid of stepPosition
	/// from env.min. Gives up after 100 tries and returns false.
	/// </summary>
	public static bool createSingleRandomBounds (out Bounds result, BoundsList bs, Bounds env,
	                                             Vector3 minSize, Vector3 maxSize, int stepPosition, int stepSize) {
		Vector3 envSize = env.size;
		for (int attempt = 0; attempt < 100; attempt++) {
			Vector3 size = minSize;
			Vector3 min = env.min;
			for (int i = 0; i < 3; i++) {
				size[i] += randomSteps(maxSize[i] - minSize[i], stepSize);
				min[i] += randomSteps(envSize[i] - size[i], stepPosition);
			}
			result = PE (min, size);
			if (bs.intersectStrict (result) == -1)
				return true;
		}
		result = new Bounds ();
		return false;
	}

	/// <summary>
	/// A random whole number of steps, from 0 up to range; 0 when range is not positive.
	/// </summary>
	static float randomSteps (float range, int step) {
		if (range <= 0)
			return 0;
		return Mathf.FloorToInt (UnityEngine.Random.value * range / step) * step;
	}
}
