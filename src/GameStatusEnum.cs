using UnityEngine;

/// <summary>
/// Where the game stands. The order counts: code compares with &lt;, so every state before play
/// comes before gameStarting. The first value is the start, before any player is configured.
/// </summary>
public enum GameStatusEnum {
	gameBeforeStart,
	loadingData,
	gameConfiguration,
	gameLevelLoading,
	gameStarting,
	gamePlaying,
	gameShowingEnd,
}
