// fightTest, fightTest2, fightTest3: the shooting levels (medium, low and high difficulty). An arena
// of obstacle boxes with its graph and next-hop table, the player aircraft under the
// ShootAreaController with the HUD, the mouse control, a camera that follows the player, the
// GameFacility with every prefab it names, and the AntiCopy check.
using UnityEngine;

namespace Play
{
	public static class FightScene
	{
		/// <summary>fightTest2 is the low difficulty, fightTest the medium, fightTest3 the high.</summary>
		public static void Build(string scene)
		{
			int difficulty = scene == "fightTest2" ? 0 : scene == "fightTest3" ? 2 : 1;
			Common common = CommonScene.Build();

			UnityEngine.Random.seed = 11 + difficulty;
			Arena arena = LevelToolsScene.CreateArena("Arena", Vector3.zero, new Vector3(160, 80, 160), 25f + 5 * difficulty);
			LevelToolsScene.GenerateQuietly(arena, true);

			FightPrefabs p = Prefabs.Fight();
			Facility(p);

			AntiCopy anti = Make.Add<AntiCopy>(Make.Obj("AntiCopy"));
			anti.legalURL = "example.com";
			anti.redirectURL = "http://www.example.com/aircraft/";

			CommonScene.Mouse();

			GameObject area = Make.Obj("ShootAreaController");
			ShootAreaController sac = Make.Add<ShootAreaController>(area);
			sac.bg = arena.Graph;
			GameObject player = Player(p, arena.Graph.nodes[0].b.center, 200 - 50 * difficulty);
			// The HUD follows the aircraft that flies: once it is shot down the player is gone.
			sac.player = player.transform.Find("aircraft");
			sac.info = Make.Label("info", area.transform, "Energy:", 10, 10, common.Skin);
			Hud(common, player);

			CommonScene.Follow(common, player.transform.Find("aircraft"));
		}

		/// <summary>
		/// The HUD of the player's target: the selection marker with its "distance - energy" text,
		/// the lead marker (where to aim with the active weapon), which the selector hands its
		/// target, and the player's energy, shown for a while after each hit.
		/// </summary>
		static void Hud(Common common, GameObject player)
		{
			TargetSelector ts = player.GetComponentInChildren<TargetSelector>();
			Prefabs.TargetMarkerObject("TargetIndicator", common.Skin).selector = ts;

			TargetAimingHelper lead = Make.Add<TargetAimingHelper>(Make.Obj("TargetAimingHelper"));
			lead.weapon = player.GetComponentInChildren<WeaponHolder>();
			lead.targetIndicator = Make.Tex("lead", 16, 16);
			ts._targetController.controlledForTarget = new TargetMachine[] { lead };

			// Its Start does not run the base one, so the scene sets what that would have found.
			Transform air = player.transform.Find("aircraft");
			SceenObjInfo2d_2 energy = Make.Add<SceenObjInfo2d_2>(Make.Obj("EnergyInfo"));
			energy.obj = air.GetComponent<ObjGameBaseFeedback>();
			energy.positionSource = ObjBoundSceenInfo2d.PositionSource.PositionFromTransform;
			energy.targetTransform = air;
			energy.cameraScreenCalc = common.Camera;
			energy.transformForAngle = common.Camera.transform;
			energy.gui = Make.Add<GUIAElement0>(energy.gameObject);
			energy.gui.skin = common.Skin;
			energy.gui.width = 120;
			energy.gui.height = 30;
			energy.guiDisplacement = new Vector2(0, 40);
		}

		static void Facility(FightPrefabs p)
		{
			GameFacility f = Make.Add<GameFacility>(Make.Obj("GameFacility"));
			f.normaleExplosion = p.Explosion;
			f.contactSparcle = p.ContactSparcle;
			f.damageSparcle = p.DamageSparcle;
			f.noDamageSparcle = p.NoDamageSparcle;
			f.weapon_baseBulletGun = p.Gun;
			f.weapon_baseMissilGun = p.MissileGun;
			f.weaponHoder5 = p.WeaponHolder5;
			f.triggerSelector_slowTrigger = p.SlowSelector;
			f.targetIndicator = p.TargetMarker;
			f.aircraft = p.Aircraft;
			f.heavyAircraft = p.HeavyAircraft;
			f.magneticParticleEffect = p.MagneticEffect;
			f.missileAmmo = p.MissileAmmo;
			f.hSpeedAmmo = p.FastAmmo;
			f.laserAmmo = p.LaserAmmo;
			f.heavyGunAmmo = p.HeavyGunAmmo;
			f.eneryRecharge = p.EnergyRecharge;
			f.friendPointIndicator = p.FriendIndicator;
			f.enemyPointIndicator = p.EnemyIndicator;
			f.normaleResistenceMetal = Make.Tex("normalMetal");
			f.highResistenceMetal = Make.Tex("highMetal");
			f.veryHighResistenceMetal = Make.Tex("veryHighMetal");
		}

		/// <summary>
		/// The player's aircraft: customized with the player's keyboard (in the scene), a weapon
		/// holder with five slots (gun, heavy gun, missiles, high speed gun, laser) and a target
		/// selector with its trigger.
		/// </summary>
		public static GameObject Player(FightPrefabs p, Vector3 pos, float energy)
		{
			GameObject root = Prefabs.Aircraft("Player", false, p, pos, false);
			AircraftCustomization ac = root.GetComponent<AircraftCustomization>();
			// The keyboard on board is the scene's own: the one NetworkController makes gives way to it.
			ac.keyboard = Prefabs.KeyboardObject("PlayerKeyboard");
			ac.isEnemy = false;
			Transform air = root.transform.Find("aircraft");
			ObjGameBase gb = air.GetComponent<ObjGameBase>();
			gb.teamID = 0;
			gb.energy = energy;
			AirCraftController2 ctl = air.GetComponent<AirCraftController2>();
			ctl.maxCartSpeed = 25;
			ctl.cartAcceleration = 0.5f;
			ctl.angSpeed = 2.5f;

			TargetSelector ts = Prefabs.Selector(Make.Obj("TargetSelector", air), 60, 1);
			ts.owner = gb;
			ts.source.mainTransform = air;

			GameObject weapons = Make.Obj("weapons", air);
			WeaponHolder wh = Make.Add<WeaponHolder>(weapons);
			wh.weaponeName = "weapons";
			wh.ctransform = weapons.transform;
			wh.owner = gb;
			wh.attachedTo = air;
			wh.targetSelector = ts;
			wh.weaponsPrefabr = new Transform[] { p.Gun, p.HeavyGun, p.MissileGun, p.FastGun, p.Laser };
			Vector3[] slots = { new Vector3(0, -0.3f, 1), new Vector3(0.8f, -0.3f, 0.5f), new Vector3(-0.8f, -0.3f, 0.5f), new Vector3(0.4f, 0.3f, 0.8f), new Vector3(-0.4f, 0.3f, 0.8f) };
			for (int i = 0; i < slots.Length; i++)
				Make.Obj("w" + i, weapons.transform, slots[i]);
			return root;
		}
	}
}
