using UnityEngine;

/// <summary>
/// How an object is destroyed: normal and doneDamage show the explosion, noDamage shows none,
/// silent removes a bullet or missile that ran out of time.
/// </summary>
public enum DestructionType {
	normal,
	noDamage,
	doneDamage,
	silent,
}
