/*
 * Runs a play session. Start refreshes the shared BoundsGraph, applies the fog setting, and waits
 * for loading to finish and for the first network player's keyboard. It then places the player at
 * an empty node, marks the game as playing and starts the level sequence from startingLevel, with
 * createObject as the spawn callback. Each spawn request runs as a coroutine that shows a particle
 * effect at a free position, waits on it, then creates and configures the aircraft or pickup
 * there. Update fills the player's missing target from team 1 and writes energy and weapon info to
 * the HUD.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShootAreaController : MonoBehaviour
{
	public BoundsGraph bg;
    AircraftRandomRoute rr;
    public Transform player;
    public GUIAElement info;
    public static int startingLevel;
    ObjGameBase playerBase;
    WeaponHolder playerWeaponHolder;
    TargetSelector playerTargetSelector;
    void Awake()
    {

    }
    public void showFog()
    {
        // Fog is on only when the stored string is "1", which is also the default when SHOWFOG has
        // never been saved.
        string showfog = PlayerPrefs.GetString("SHOWFOG", "1");
        if (showfog == "1") RenderSettings.fog = true;
        else RenderSettings.fog = false;
    }
    /// <summary>
    /// Returning IEnumerator makes Unity run Start as a coroutine, so the waits below span frames
    /// without blocking the game.
    /// </summary>
    IEnumerator Start()
    {
        
        // bg has to point at BoundsGraph.c before refreshData and before the later calls to
        // getPositionAndDirectionForEmptyNode.
        bg = BoundsGraph.c;
        bg.refreshData(null);             
        showFog();
        
        while (BaseController.c.status == GameStatusEnum.loadingData) yield return 0;
     
        // The player is placed only after players[0] has a keyboard assigned; until then the
        // coroutine yields every frame.
        while (NetworkController.instance.players[0].keyboard == null)
        {  yield return null; }
        if (player != null)
        {           
            playerBase = player.GetComponentInChildren<ObjGameBase>();
            playerWeaponHolder = player.GetComponentInChildren<WeaponHolder>();
            playerTargetSelector = player.GetComponentInChildren<TargetSelector>();
          

            Quaternion rot = new Quaternion();
            Vector3 pos = new Vector3();
            // The player is placed with the same call, mask and 4 as the spawned objects; the call
            // fills pos and rot through out parameters.
            BoundsGraph.c.getPositionAndDirectionForEmptyNode(ObjGameBase.BaseObjectLayerMask, 4, out pos, out rot);
            playerBase.transform.position = pos;
            playerBase.transform.rotation = rot;
        }
        // Update does nothing past its status check until this assignment, so the HUD and target
        // logic start only after the player is placed.
        BaseController.c.status = GameStatusEnum.gamePlaying;
          
        // startingLevel is the number that IntroController parsed from the pressed level button.
        StartCoroutine(EnemyCreationDataSeq.standardLevelsExecution(LevelData.returnLevelsData(), ShootAreaController.startingLevel, createObject, this));
      
    }

    /// <summary>
    /// The level runner can call this plain method, and each request runs in its own coroutine, so
    /// several spawn requests can overlap.
    /// </summary>
    public void createObject(EnemyCreationData data)
    {
        StartCoroutine(CreateObjectCoroutine(data));
    }
    public IEnumerator CreateObjectCoroutine(EnemyCreationData data)
    {       
        // Each unit waits for its own effect before the next unit begins, so a quantity of 3 gives
        // three objects one after another.
        for (int i = 0; i < data.quantity; i++)
        {
            // lastCreatedElements is cleared and one frame passes before each unit; it is set
            // again only when an aircraft is created.
            LevelData.lastCreatedElements = null;
            yield return 0;
            MagneticPartEffect mEffect = null;
            ObjectToCreateType o = data.toCreate.obj;
            Transform t = null;
            Transform pickupPrefab = null;
            Quaternion q = new Quaternion(); Vector3 p = new Vector3();
            bool isAircraft = false;
            bool isAmmo = false;
            if (o == ObjectToCreateType.NormalEnemyAirplan || o == ObjectToCreateType.NormalEnemyAirplan_noTarget ||
                o == ObjectToCreateType.NormalFriendAirplan || o == ObjectToCreateType.NormalFriendAirplan_noTarget ||
                o == ObjectToCreateType.ShildedEnemyAirplane || o == ObjectToCreateType.ShildedFriendAirplane ||
               o == ObjectToCreateType.ShildedEnemyAirplane_noTarget || o == ObjectToCreateType.ShildedFriendAirplane_noTarget
                )
            {
                isAircraft = true;
                // Aircraft and pickups both get a free position first, and the particle effect is
                // shown there before the object itself exists.
                BoundsGraph.c.getPositionAndDirectionForEmptyNode(ObjGameBase.BaseObjectLayerMask, 4, out p, out q);
                t = (Transform)Instantiate(GameFacility.c.magneticParticleEffect);
                t.position = p;
                mEffect = t.GetComponentInChildren<MagneticPartEffect>();
            }
            else if (o == ObjectToCreateType.AmmoForRockets || o == ObjectToCreateType.AmmoForHSpeedBullets ||
                     o == ObjectToCreateType.EnergyRecharge || o == ObjectToCreateType.AmmoForHeavyGun ||
                   o == ObjectToCreateType.AmmoForLaser)
            {
                BoundsGraph.c.getPositionAndDirectionForEmptyNode(ObjGameBase.BaseObjectLayerMask, 4, out p, out q);
                t = (Transform)Instantiate(GameFacility.c.magneticParticleEffect);
                t.position = p;
                mEffect = t.GetComponentInChildren<MagneticPartEffect>();
                if (o == ObjectToCreateType.AmmoForRockets) { pickupPrefab = GameFacility.c.missileAmmo; }
                if (o == ObjectToCreateType.AmmoForHSpeedBullets) { pickupPrefab = GameFacility.c.hSpeedAmmo; }
                if (o == ObjectToCreateType.EnergyRecharge) { pickupPrefab = GameFacility.c.eneryRecharge; }
                if (o == ObjectToCreateType.AmmoForHeavyGun) { pickupPrefab = GameFacility.c.heavyGunAmmo; }
                if (o == ObjectToCreateType.AmmoForLaser) { pickupPrefab = GameFacility.c.laserAmmo; }
                isAmmo = true;

            }
            if (mEffect != null)
            {
                // Waits until Time.time reaches mEffect.tm + destryAfterSecs - 0.5; with tm 10 and
                // destryAfterSecs 3, the object appears at 12.5.
                while (Time.time < mEffect.tm + mEffect.destryAfterSecs - 0.5f)
                {
                    yield return 0;
                }
            }

            if (isAircraft)
            {
                if (o == ObjectToCreateType.ShildedEnemyAirplane || o == ObjectToCreateType.ShildedFriendAirplane ||
               o == ObjectToCreateType.ShildedEnemyAirplane_noTarget || o == ObjectToCreateType.ShildedFriendAirplane_noTarget)
                {
                    t = (Transform)Instantiate(GameFacility.c.heavyAircraft);
                }
                else
                {
                    t = (Transform)Instantiate(GameFacility.c.aircraft);
                }
                t.rotation = q;
                t.position = p;
                AircraftCustomization c = t.GetComponent<AircraftCustomization>();
                if (o == ObjectToCreateType.NormalFriendAirplan || o == ObjectToCreateType.NormalFriendAirplan_noTarget ||
                    o == ObjectToCreateType.ShildedFriendAirplane || o == ObjectToCreateType.ShildedFriendAirplane_noTarget) { c.isEnemy = false; }
                else c.isEnemy = true;
                AirCraftController2 contr = t.GetComponentInChildren<AirCraftController2>();
                // Speed scales with the level index: 0 gives a quarter of maxCartSpeed, 1 half and
                // 2 three quarters. From 3 on it is cut by 3, so 40 becomes 37.
                if (EnemyCreationDataSeq.currentLevel == 0)
                    contr.maxCartSpeed *= 0.25f;
                else if (EnemyCreationDataSeq.currentLevel == 1)
                    contr.maxCartSpeed *= 0.5f;
                else if (EnemyCreationDataSeq.currentLevel == 2)
                    contr.maxCartSpeed *= 0.75f;
                else contr.maxCartSpeed -= 3f;

                LevelData.lastCreatedElements = t;
                // The level hook runs after placement, team choice and speed scaling but before
                // customize, and only for aircraft.
                if (LevelData.afterCreation != null) LevelData.afterCreation(t);
                if (mEffect != null)
                {
                    // Parenting the effect to the aircraft makes it move with the aircraft from
                    // now on.
                    mEffect.transform.parent = t;
                }
            }
            else if (isAmmo)
            {
                // For pickups, pickupPrefab comes from the type chosen in the second branch above.
                t = (Transform)Instantiate(pickupPrefab);
                t.rotation = q;
                t.position = p;
            }
            AircraftCustomization cust = null;
            if (isAircraft)
            {
                // cust is looked up only for aircraft; every type checked below is an aircraft
                // type, so pickups never use it.
                cust = t.GetComponentInChildren<AircraftCustomization>();
            }
            if (o == ObjectToCreateType.ShildedEnemyAirplane || o == ObjectToCreateType.ShildedFriendAirplane ||
                        o == ObjectToCreateType.ShildedEnemyAirplane_noTarget || o == ObjectToCreateType.ShildedFriendAirplane_noTarget)
            {
                cust.isShielded = true;
            }
            // A shielded enemy is given the player as its target.
            if (o == ObjectToCreateType.NormalEnemyAirplan || o == ObjectToCreateType.ShildedEnemyAirplane)
                cust.target = playerBase;
            // For normal enemies this branch sets the same player target again; the _noTarget and
            // friend kinds get a null target. Shielded kinds keep the values from the steps above.
            if (o == ObjectToCreateType.NormalEnemyAirplan)
            {
                cust.isEnemy = true;
                cust.target = playerBase;
            }
            else if (o == ObjectToCreateType.NormalEnemyAirplan_noTarget)
            {
                cust.isEnemy = true;
                cust.target = null;
            }
            else if (o == ObjectToCreateType.NormalFriendAirplan)
            {
                cust.isEnemy = false;
                cust.target = null;
            }
            else if (o == ObjectToCreateType.NormalFriendAirplan_noTarget)
            {
                cust.isEnemy = false;
                cust.target = null;
            }
            if (isAircraft)
            {
                // customize runs last, after the shield, team and target fields have been set.
                cust.customize();
            }
        }
        yield break;
    }
    void OnGUI()
    {

    }

    void Update()
    {
        if (GUIAElement.pressedButton == "SHOWFOG") showFog();
        // The enum comparison skips the rest while status is below gamePlaying, which Start sets.
        if (BaseController.c.status < GameStatusEnum.gamePlaying) return;
        if(playerTargetSelector!=null && playerTargetSelector.target == null&&ObjGameBase.playersPerTeam[1].Count>0)
        {
            // When the player has no target, the first key enumerated from team 1 becomes the
            // target, and its collider is looked up in ColliderGameBase.cache.
            IEnumerator<ObjGameBase> keysE = ObjGameBase.playersPerTeam[1].Keys.GetEnumerator();
            keysE.MoveNext();
            playerTargetSelector.target =keysE.Current;
            playerTargetSelector.cgbTarget = ColliderGameBase.cache[playerTargetSelector.target.ccollider];
        }
        if (player != null)
        {
            // The energy line is always written; the weapon line is added only while a weapon is
            // active.
            info.text = "Energy: " + playerBase.energy + "\n";
            if(playerWeaponHolder.activeWeapon != null)
                info.text += "Weapon: " + playerWeaponHolder.activeWeapon.weaponeName+"\nAmmo: "+playerWeaponHolder.activeWeapon.getAmmoInfo();
        }
        else info.text = "Energy: 0\n";
    }
}
