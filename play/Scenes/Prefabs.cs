// The prefabs the scenes' scripts instantiate: network control, messages, aircraft, weapons,
// bullets, missiles, the laser, pickups and effects. Each is built outside the scene.
using UnityEngine;

namespace Play
{
	public static class Layers
	{
		public const int Obstacle = 8, BaseObj = 9, Bullet = 10, Trigger = 12, Ammo = 13;
	}

	/// <summary>The prefabs a fight scene's GameFacility and player weapons refer to.</summary>
	public class FightPrefabs
	{
		public Transform Aircraft, HeavyAircraft, Bullet, HeavyBullet, Missile, LaserBeam, LaserBullet;
		public Transform Gun, HeavyGun, MissileGun, FastGun, Laser;
		public Transform Explosion, ContactSparcle, DamageSparcle, NoDamageSparcle, MagneticEffect;
		public Transform MissileAmmo, FastAmmo, LaserAmmo, HeavyGunAmmo, EnergyRecharge;
		public Transform SlowSelector, WeaponHolder5, TargetMarker;
		public Material PlayerMat, EnemyMat, FriendMat;
		public Texture2D FriendIndicator, EnemyIndicator;
	}

	public static class Prefabs
	{
		// ---- every scene ----

		/// <summary>What NetworkBase instantiates (the server's or a stand-alone game's): the network
		/// controller with its NetworkView, which instantiates the player's keyboard.</summary>
		public static Transform GameControl(Transform keyboard)
		{
			using (Engine.PrefabScope())
			{
				GameObject go = Make.Obj("GameControl");
				Make.Add<NetworkController>(go).playerKeyboard = keyboard;
				Make.Add<NetworkView>(go);
				return go.transform;
			}
		}

		/// <summary>A player's keyboard: the input a network player sends, with its NetworkView.</summary>
		public static NetworkKeyboard KeyboardObject(string name)
		{
			GameObject go = Make.Obj(name);
			Make.Add<NetworkView>(go);
			return Make.Add<NetworkKeyboard>(go);
		}

		public static Transform Keyboard()
		{
			using (Engine.PrefabScope())
				return KeyboardObject("PlayerKeyboard").transform;
		}

		public static Transform MovingUpInfo(GUISkin skin)
		{
			using (Engine.PrefabScope())
			{
				GameObject go = Make.Obj("MovingUpInfo");
				InPlayMovingUpInfo m = Make.Add<InPlayMovingUpInfo>(go);
				m.upSpeed = 40;
				m.s = skin;
				return go.transform;
			}
		}

		// ---- effects ----

		/// <summary>A particle effect with its sound, muted while sound is off.</summary>
		public static Transform Effect(string name)
		{
			using (Engine.PrefabScope())
			{
				GameObject go = Make.Obj(name);
				Make.Particles(go);
				Make.Add<AudioSource>(go).clip = Make.Sound(name);
				Make.Add<SimpleSoundController>(go);
				return go.transform;
			}
		}

		public static Transform Explosion()
		{
			using (Engine.PrefabScope())
			{
				Transform t = Effect("Explosion");
				Make.Add<DestructionPrefabr>(t.gameObject);
				return t;
			}
		}

		/// <summary>The particles drawn to a spawn point before an aircraft or pickup appears there.</summary>
		public static Transform MagneticEffect()
		{
			using (Engine.PrefabScope())
			{
				Transform t = Effect("MagneticEffect");
				MagneticPartEffect m = Make.Add<MagneticPartEffect>(t.gameObject);
				m.destryAfterSecs = 3f;
				m.velocityInc = 10f;
				m.boxSize = 0.2f;
				return t;
			}
		}

		// ---- bullets and weapons ----

		/// <summary>A bullet: its ObjGameBase, body, collider and damage.</summary>
		public static Transform Bullet(string name, float speed, float life, int power, int resistence, Transform sparcle)
		{
			using (Engine.PrefabScope())
			{
				GameObject go = Make.Obj(name);
				go.layer = Layers.Bullet;
				BulletGeneral b = Make.Add<BulletGeneral>(go);
				b.type = ObjGameBaseType.bullet;
				b.teamID = -1;
				b.speed = speed;
				b.timeToLive = life;
				b.energy = 1;
				b.pushPower = 1f;
				b.destructionPrefabr = sparcle;
				Make.Add<Rigidbody>(go);
				Make.Collider(go, new Vector3(0.3f, 0.3f, 1f));
				Damage(go, power, resistence);
				Make.Box("body", go.transform, Vector3.zero, new Vector3(0.2f, 0.2f, 0.8f));
				return go.transform;
			}
		}

		static ColliderGameBase Damage(GameObject go, int power, int resistence)
		{
			ColliderGameBase c = Make.Add<ColliderGameBase>(go);
			c.destructivePower = power;
			c.resistence = resistence;
			c.collisionDestructPower = power;
			c.collisionResistence = resistence;
			c.damageMultiplier = 1;
			return c;
		}

		/// <summary>An aircraft's "guns": a gun slot 2 ahead that fires bursts of up to 3 at a target in range.</summary>
		public static ShootToTargetSlot Guns(Transform aircraft, ObjGameBase owner, Transform bullet)
		{
			GameObject guns = Make.Obj("guns", aircraft, new Vector3(0, 0, 2));
			ShootToTargetSlot slot = Make.Add<ShootToTargetSlot>(guns);
			slot.projectile = bullet;
			slot.owner = owner;
			slot.maxDistance = 30;
			slot.angleTollerance = 10;
			slot.nearDistanceValue = 3;
			slot.maxNumberOfShots = 3;
			slot.timeToWaitForNextShootShort = 0.3f;
			slot.timeToWaitForNextShootLong = 2.5f;
			slot.randomStartAngle = 2;
			return slot;
		}

		public static Transform Missile(Transform explosion)
		{
			using (Engine.PrefabScope())
			{
				GameObject go = Make.Obj("Missile");
				go.layer = Layers.Bullet;
				MissileGeneral m = Make.Add<MissileGeneral>(go);
				m.type = ObjGameBaseType.missile;
				m.teamID = -1;
				m.speed = 30;
				m.timeToLive = 6;
				m.energy = 1;
				m.pushPower = 5;
				m.explosion = explosion;
				Make.Add<Rigidbody>(go);
				Make.Add<ConfigurableJoint>(go);
				Make.Collider(go, new Vector3(0.5f, 0.5f, 1.5f));
				Damage(go, 40, 2);
				// It flies as an aircraft does, along a route through the free space to its target.
				AirCraftController2 ctl = Make.Add<AirCraftController2>(go);
				ctl.cartDump = 40;
				ctl.cartForce = 200;
				ctl.angDump = 10;
				ctl.angForce = 100;
				ctl.maxCartSpeed = 30;
				ctl.cartAcceleration = 2;
				ctl.angSpeed = 4;
				Make.Add<AirCraftRoute>(go).toDrawRoute = false;
				Make.Add<MissileGuide>(go);
				Make.Box("body", go.transform, Vector3.zero, new Vector3(0.3f, 0.3f, 1.2f));
				Transform smoke = Make.Obj("Smoke", go.transform, new Vector3(0, 0, -0.8f)).transform;
				Make.Particles(smoke.gameObject);
				return go.transform;
			}
		}

		/// <summary>The laser's beam: a line that shows while the laser fires.</summary>
		public static LaserBeam LaserBeamObject(string name)
		{
			GameObject go = Make.Obj(name);
			Make.Add<LineRenderer>(go);
			LaserBeam b = Make.Add<LaserBeam>(go);
			b.laserWidth = 0.3f;
			b.maxLength = 60;
			b.distanceBetweenPoints = 10;
			b.color = Color.red;
			// The sparks and sound at the hit point: the SwitchMachine that LaserBeam.Awake finds in its children.
			GameObject end = Make.Obj("EndEffect", go.transform);
			Make.Particles(end);
			Make.Add<AudioSource>(end).clip = Make.Sound("LaserHit");
			Make.Add<ShootEffect>(end).longEmitters = new ParticleEmitter[0];
			return b;
		}

		public static Transform LaserBeam()
		{
			using (Engine.PrefabScope())
				return LaserBeamObject("LaserBeam").transform;
		}

		/// <summary>The prefab bullet whose damage the laser's hits apply.</summary>
		public static Transform LaserBullet()
		{
			using (Engine.PrefabScope())
			{
				GameObject go = Make.Obj("LaserBullet");
				go.layer = Layers.Bullet;
				BulletGeneralForPrefabr b = Make.Add<BulletGeneralForPrefabr>(go);
				b.type = ObjGameBaseType.bullet;
				b.teamID = -1;
				b.energy = 1;
				b.pushPower = 0.5f;
				Make.Add<Rigidbody>(go);
				BoxCollider col = Make.Collider(go, new Vector3(0.2f, 0.2f, 0.2f));
				ColliderGameBase c = Damage(go, 50, 3);
				// A prefab gets no Awake: its references are set as the inspector held them.
				b.ctransform = go.transform;
				b.ccollider = col;
				b.cgb = c;
				c.gBase = b;
				c.ccollider = col;
				c.ctransform = go.transform;
				return go.transform;
			}
		}

		/// <summary>A bullet weapon; a negative currentAmmo is unlimited.</summary>
		public static Transform Gun(string name, Transform bullet, float rate, int ammo, int clip, bool active, WeaponBase.TargetMode mode)
		{
			using (Engine.PrefabScope())
			{
				GameObject go = Make.Obj(name);
				WeaponWithBullet w = Make.Add<WeaponWithBullet>(go);
				w.weaponeName = name;
				w._bullet = bullet;
				w.timeBeforeNextShoot = rate;
				w.currentAmmo = ammo;
				w.remainingAmmo = ammo < 0 ? -1 : 0;
				w.clipSize = clip;
				w.timeToReload = 1.5f;
				w.isActive = active;
				w.targetMode = mode;
				w.startingPosition = new Vector3(0, 0, 2.5f);
				Make.Box("barrel", go.transform, Vector3.zero, new Vector3(0.15f, 0.15f, 1f));
				return go.transform;
			}
		}

		/// <summary>The laser weapon, which instantiates its beam.</summary>
		public static WeaponLaser LaserObject(GameObject go, Transform beam, Transform bullet)
		{
			WeaponLaser w = Make.Add<WeaponLaser>(go);
			w.weaponeName = "Laser";
			w.energy = 0;
			w.eneryConsumptionPerSecond = 10;
			w.maxLen = 60;
			w.laserBeam = beam.GetComponent<LaserBeam>();
			w.laserBullet = bullet.GetComponent<BulletGeneralForPrefabr>();
			w.isActive = false;
			w.targetMode = WeaponBase.TargetMode.NoNeedOfTarget;
			w.startingPosition = new Vector3(0, 0, 2.5f);
			Make.Box("barrel", go.transform, Vector3.zero, new Vector3(0.2f, 0.2f, 1f));
			return w;
		}

		public static Transform Laser(Transform beam, Transform bullet)
		{
			using (Engine.PrefabScope())
				return LaserObject(Make.Obj("Laser"), beam, bullet).transform;
		}

		/// <summary>A pickup: its trigger hands the aircraft that enters it to the Recharge, which
		/// reloads the weapon of that name (or adds energy without a weapon).</summary>
		public static Transform Pickup(string name, Transform weapon, int amount)
		{
			using (Engine.PrefabScope())
			{
				GameObject go = Make.Obj(name);
				go.layer = Layers.Ammo;
				Make.Collider(go, new Vector3(4, 4, 4), true);
				Trigger tr = Make.Add<Trigger>(go);
				tr.teamID_toTrace = 0;
				Recharge r = Make.Add<Recharge>(go);
				r.weaponToReload = weapon == null ? null : weapon.GetComponent<WeaponBase>();
				r.ammountToReload = amount;
				TargetTriggerMachine m = Make.Add<TargetTriggerMachine>(go);
				m.source = tr;
				m.doIfTargetEmpty = true;
				m._targetController.controlledForTarget = new TargetMachine[] { r };
				Make.Box("body", go.transform, Vector3.zero, new Vector3(1.5f, 1.5f, 1.5f));
				return go.transform;
			}
		}

		/// <summary>A target selector that locks slowly, with its trigger.</summary>
		public static TargetSelector Selector(GameObject go, float size, float lockTime)
		{
			go.layer = Layers.Trigger;
			Make.Collider(go, new Vector3(size, size, size), true);
			TriggerPriority trig = Make.Add<TriggerPriority>(go);
			TargetSelector ts = Make.Add<TargetSelector>(go);
			ts.source = trig;
			ts.timeForLock = lockTime;
			ts.maxAngleForTarget = 30;
			return ts;
		}

		public static Transform SlowSelector()
		{
			using (Engine.PrefabScope())
				return Selector(Make.Obj("TargetSelectorSlow"), 60, 2).transform;
		}

		/// <summary>A weapon holder with five slots, w0 to w4, and a slow target selector.</summary>
		public static Transform WeaponHolder5(FightPrefabs p)
		{
			using (Engine.PrefabScope())
			{
				GameObject go = Make.Obj("WeaponHolder5");
				WeaponHolder wh = Make.Add<WeaponHolder>(go);
				wh.weaponeName = "weapons";
				wh.ctransform = go.transform;
				wh.targetSelectorPrefabr = p.SlowSelector;
				wh.weaponsPrefabr = new Transform[] { p.Gun, p.HeavyGun, p.MissileGun, p.FastGun, p.Laser };
				for (int i = 0; i < 5; i++)
					Make.Obj("w" + i, go.transform, new Vector3(0.4f * i - 0.8f, -0.3f, 1));
				return go.transform;
			}
		}

		/// <summary>The marker of the selected target, with the text that follows it.</summary>
		public static TargetSelectionIndicator TargetMarkerObject(string name, GUISkin skin)
		{
			GameObject go = Make.Obj(name);
			TargetSelectionIndicator m = Make.Add<TargetSelectionIndicator>(go);
			m.lockedIndicator = Make.Tex("locked", 24, 24);
			m.targettingIndicator = Make.Tex("targetting", 24, 24);
			m.unlockedIndicator = Make.Tex("unlocked", 24, 24);
			m.targetIndicator = m.unlockedIndicator;
			GameObject text = Make.Obj("info", go.transform);
			Make.Add<GetObjBound>(text);
			ObjBoundSceenInfo2d info = Make.Add<ObjBoundSceenInfo2d>(text);
			info.gui = Make.Add<GUIAElement0>(text);
			info.gui.skin = skin;
			info.gui.width = 120;
			info.gui.height = 40;
			info.posRespectBound = ObjBoundSceenInfo2d.InfoPositionRespectBound.CenterDown;
			m.textInfo = info;
			return m;
		}

		public static Transform TargetMarker()
		{
			using (Engine.PrefabScope())
				return TargetMarkerObject("TargetIndicator", null).transform;
		}

		// ---- aircraft ----

		/// <summary>
		/// What flies: on go, the body, joint, controller, route finders, game base and network
		/// view; the child "body" with its "Smoke Trail"; enemies also carry "guns" aimed by an
		/// AutomaticTargetSelectorM through a "radar" trigger.
		/// </summary>
		public static AirCraftRouteToDest Flyer(GameObject air, bool heavy, FightPrefabs p, float speed, bool withGuns)
		{
			air.layer = Layers.BaseObj;
			Make.Add<Rigidbody>(air).mass = heavy ? 3 : 1;
			Make.Add<ConfigurableJoint>(air);
			Make.Collider(air, heavy ? new Vector3(3, 1.5f, 4.5f) : new Vector3(2, 1, 3));
			AirCraftController2 ctl = Make.Add<AirCraftController2>(air);
			ctl.cartSpring = 0;
			ctl.cartDump = 40;
			ctl.cartForce = heavy ? 600 : 200;
			ctl.angSpring = 0;
			ctl.angDump = 10;
			ctl.angForce = 100;
			ctl.maxCartSpeed = speed;
			ctl.cartAcceleration = 0.4f;
			ctl.angSpeed = heavy ? 1.2f : 1.8f;
			ctl.sparcleEffect = p.ContactSparcle;
			AirCraftRoute route = Make.Add<AirCraftRoute>(air);
			route.toDrawRoute = false;
			AirCraftRouteToDest dest = Make.Add<AirCraftRouteToDest>(air);
			dest.noise = 0.11f;
			dest.seed = 5;
			AircraftRandomRoute random = Make.Add<AircraftRandomRoute>(air);
			random.noise = 0.11f;
			random.seed = 5;
			ObjGameBase gb = Make.Add<ObjGameBaseFeedback>(air);
			gb.type = ObjGameBaseType.ship;
			gb.teamID = 1;
			gb.energy = heavy ? 120 : 40;
			gb.destructionPrefabr = p.Explosion;
			ColliderGameBase cgb = Damage(air, 10, heavy ? 1 : 0);
			cgb.collisionDestructPower = 5;
			Make.Add<NetworkView>(air);
			// The engine: its pitch follows the speed, and it is muted while sound is off.
			Make.Add<AudioSource>(air).clip = Make.Sound("engine");
			Make.Add<SpeedSound>(air).maxSpeed = speed;
			Make.Add<SimpleSoundController>(air);

			GameObject body = Make.Box("body", air.transform, Vector3.zero, heavy ? new Vector3(3, 1.2f, 4.5f) : new Vector3(2, 0.8f, 3), p.EnemyMat);
			GameObject trail = Make.Obj("Smoke Trail", body.transform, new Vector3(0, 0, -0.6f));
			Make.Particles(trail);

			if (withGuns)
			{
				ShootToTargetSlot slot = Guns(air.transform, gb, p.Bullet);

				GameObject radar = Make.Obj("radar", air.transform);
				radar.layer = Layers.Trigger;
				Make.Collider(radar, new Vector3(40, 40, 40), true);
				Trigger trig = Make.Add<Trigger>(radar);

				AutomaticTargetSelectorM sel = Make.Add<AutomaticTargetSelectorM>(air);
				sel.trigger = trig;
				sel.guidedMachines = new TargetMachine[] { slot };
				sel.timeToWait = 15;
			}
			return dest;
		}

		/// <summary>
		/// An aircraft as AircraftCustomization finds it: the root with the customization, the
		/// flyer "aircraft" (with "aircraft/body" and its "Smoke Trail") and "PointTargetIndicator".
		/// </summary>
		public static GameObject Aircraft(string name, bool heavy, FightPrefabs p, Vector3 pos, bool withGuns)
		{
			GameObject root = Make.Obj(name, null, pos);
			AircraftCustomization ac = Make.Add<AircraftCustomization>(root);
			ac.isEnemy = true;
			ac.playerMaterial = p.PlayerMat;
			ac.enemyMaterial = p.EnemyMat;
			ac.friendMaterial = p.FriendMat;

			GameObject air = Make.Obj("aircraft", root.transform);
			Flyer(air, heavy, p, heavy ? 16 : 22, withGuns);

			GameObject ind = Make.Obj("PointTargetIndicator", root.transform);
			ObjBoundSceenInfo2d info = Make.Add<ObjBoundSceenInfo2d>(ind);
			info.positionSource = ObjBoundSceenInfo2d.PositionSource.PositionFromTransform;
			info.checkVisibility = ObjBoundSceenInfo2d.VisibilityChecksShow.VisCheckShowAlways;
			info.maxDistance = 300;
			info.maxAngle = 60;
			info.movementSpeed = 20;
			info._targetController.target = air.GetComponent<ObjGameBase>();
			return root;
		}

		public static Transform AircraftPrefab(string name, bool heavy, FightPrefabs p)
		{
			using (Engine.PrefabScope())
				return Aircraft(name, heavy, p, Vector3.zero, true).transform;
		}

		/// <summary>Every prefab a fight scene names, built in the order they refer to one another.</summary>
		public static FightPrefabs Fight()
		{
			var p = new FightPrefabs();
			p.PlayerMat = Make.Mat("player", Color.blue);
			p.EnemyMat = Make.Mat("enemy", Color.red);
			p.FriendMat = Make.Mat("friend", Color.green);
			p.FriendIndicator = Make.Tex("friendIndicator", 16, 16);
			p.EnemyIndicator = Make.Tex("enemyIndicator", 16, 16);
			p.Explosion = Explosion();
			p.ContactSparcle = Effect("ContactSparcle");
			p.DamageSparcle = Effect("DamageSparcle");
			p.NoDamageSparcle = Effect("NoDamageSparcle");
			p.MagneticEffect = MagneticEffect();
			// The gun's bullet is the softest: the heavy aircraft's hull (resistence 1) stops it unharmed.
			p.Bullet = Bullet("Bullet", 60, 2, 5, 0, p.NoDamageSparcle);
			p.HeavyBullet = Bullet("HeavyBullet", 45, 2.5f, 20, 2, p.NoDamageSparcle);
			p.Missile = Missile(p.Explosion);
			p.LaserBeam = LaserBeam();
			p.LaserBullet = LaserBullet();
			p.Gun = Gun("Gun", p.Bullet, 0.15f, -1, 30, true, WeaponBase.TargetMode.NoNeedOfTarget);
			p.HeavyGun = Gun("Heavy Gun", p.HeavyBullet, 0.5f, 0, 10, false, WeaponBase.TargetMode.NoNeedOfTarget);
			p.MissileGun = Gun("Missiles", p.Missile, 1f, 0, 4, false, WeaponBase.TargetMode.NeedLockedTarget);
			p.FastGun = Gun("High Speed Gun", p.Bullet, 0.05f, 0, 50, false, WeaponBase.TargetMode.NoNeedOfTarget);
			// It fires the gun's bullet, made faster, stronger and harder by its customization.
			WeaponCustomization wc = Make.Add<WeaponCustomization>(p.FastGun.gameObject);
			wc.b_increaseSpeed = 60;
			wc.b_increaseDestructivePower = 3;
			wc.b_increaseResistence = 1;
			p.Laser = Laser(p.LaserBeam, p.LaserBullet);
			p.MissileAmmo = Pickup("MissileAmmo", p.MissileGun, 10);
			p.FastAmmo = Pickup("HighSpeedAmmo", p.FastGun, 100);
			p.LaserAmmo = Pickup("LaserAmmo", p.Laser, 50);
			p.HeavyGunAmmo = Pickup("HeavyGunAmmo", p.HeavyGun, 30);
			p.EnergyRecharge = Pickup("EnergyRecharge", null, 30);
			p.SlowSelector = SlowSelector();
			p.WeaponHolder5 = WeaponHolder5(p);
			p.TargetMarker = TargetMarker();
			p.Aircraft = AircraftPrefab("Aircraft", false, p);
			p.HeavyAircraft = AircraftPrefab("HeavyAircraft", true, p);
			return p;
		}
	}
}
