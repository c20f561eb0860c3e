using UnityEngine;

/// <summary>
/// Result of a RouteTurnData calculation. RTDNoData means nothing was calculated yet.
/// </summary>
public enum RouteTurnDataMessage {
	RTDNoData,
	RTDMOk,
	RTDMNoNeedToTurn,
	RTDMRadiusTooShort,
	RTDMNextPoint,
}
