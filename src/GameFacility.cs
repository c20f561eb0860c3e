/*
 * Holds scene-wide prefab and texture references in one component, reachable through the static c.
 * Other classes read it for effects such as the spark and explosion prefabs.
 */
using UnityEngine;

public class GameFacility : MonoBehaviour {

	static public GameFacility c;

	public Transform normaleExplosion;
	public Transform contactSparcle;
	public Transform damageSparcle;
	public Transform noDamageSparcle;
	public Transform weaponHoder5;

	public Transform weapon_baseBulletGun;
	public Transform weapon_baseMissilGun;
	public Transform triggerSelector_slowTrigger;

	public Transform targetIndicator;

	public Texture2D normaleResistenceMetal;
	public Texture2D highResistenceMetal;
	public Texture2D veryHighResistenceMetal;

	public Transform aircraft;
	public Transform heavyAircraft;
	public Transform magneticParticleEffect;

	public Transform missileAmmo;
	public Transform hSpeedAmmo;
	public Transform laserAmmo;
	public Transform heavyGunAmmo;

	public Transform eneryRecharge;

	public Texture2D friendPointIndicator;
	public Texture2D enemyPointIndicator;

	void Awake() {
		// A newer instance destroys the earlier one's whole game object, so c points at the latest
		// instance to wake.
		if (c!=null) Destroy(c.gameObject);
		c=this;
	}
}
