using UnityEngine;

/// <summary>
/// The object kind of a level step.
/// </summary>
[System.Serializable]
public struct ObjectToCreateData {
	public ObjectToCreateType obj;
}
