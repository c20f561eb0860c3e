using UnityEngine;

/// <summary>
/// What a level step creates. noObject is the default, so steps that only run an operation are
/// never read as WaitForEnemyNumber.
/// </summary>
public enum ObjectToCreateType {
	noObject,
	NoEnemy,
	WaitForEnemyNumber,
	NormalEnemyAirplan,
	NormalEnemyAirplan_noTarget,
	NormalFriendAirplan,
	NormalFriendAirplan_noTarget,
	ShildedEnemyAirplane,
	ShildedEnemyAirplane_noTarget,
	ShildedFriendAirplane,
	ShildedFriendAirplane_noTarget,
	AmmoForRockets,
	AmmoForHSpeedBullets,
	AmmoForHeavyGun,
	AmmoForLaser,
	EnergyRecharge,
}
