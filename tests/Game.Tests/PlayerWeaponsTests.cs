using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The player's weapons, hits and pickups in the fight scene, with play's scripted input.</summary>
	public class PlayerWeaponsTests
	{
		StringWriter log;
		Transform air;
		WeaponHolder holder;

		// The fight scene once the level runs, the player in its arena's widest free region (the one
		// whose smallest side is the longest) with its nose along +x and the camera behind it, settled.
		void Load()
		{
			log = Scene.Load("fightTest");
			Run(60);
			air = GameObject.Find("Player").transform.Find("aircraft");
			holder = air.GetComponentInChildren<WeaponHolder>();
			Bounds open = BoundsGraph.c.nodes.Select(n => n.b).OrderByDescending(b => Mathf.Min(b.size.x, Mathf.Min(b.size.y, b.size.z))).First();
			air.position = open.center - new Vector3(open.extents.x * 0.6f, 0, 0);
			air.rotation = Quaternion.LookRotation(Vector3.right);
			Camera.main.transform.position = air.position - air.forward * 8 + Vector3.up * 2;
			Run(40);
		}

		static void Run(int frames)
		{
			for (int i = 0; i < frames; i++) Engine.RunFrame();
		}

		// play's --at FRAME:EVENT, that many frames from now.
		static void Input(int after, string evt)
		{
			Play.Program.Schedule(Engine.frame + after, evt);
		}

		// An enemy of that prefab at a place, holding still.
		static ObjGameBase Enemy(Transform prefab, Vector3 at)
		{
			Transform t = (Transform)Object.Instantiate(prefab, at, Quaternion.LookRotation(Vector3.right));
			AircraftCustomization c = t.GetComponent<AircraftCustomization>();
			c.isEnemy = true;
			c.customize();
			t.GetComponentInChildren<AirCraftController2>().maxCartSpeed = 0;
			return t.GetComponentInChildren<ObjGameBase>();
		}

		static T[] All<T>() where T : Object { return Object.FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }

		[Fact]
		public void HoldingTheLeftButtonFiresTheGunFromItsMuzzleAtTheEnemyAheadWhichLosesTheBulletsPower()
		{
			Load();
			WeaponBase gun = holder.activeWeapon;
			Vector3 muzzle = gun.getStartingPosition();
			ObjGameBase enemy = Enemy(GameFacility.c.aircraft, muzzle + gun.transform.forward * 12);
			int power = ((WeaponWithBullet)gun)._bullet.GetComponent<ColliderGameBase>().destructivePower;

			Input(1, "button-down:0");
			Input(31, "button-up:0");
			var shots = new Dictionary<BulletGeneral, Vector3>();
			for (int i = 0; i < 60; i++)
			{
				Engine.RunFrame();
				foreach (BulletGeneral b in All<BulletGeneral>())
					if (!shots.ContainsKey(b)) shots[b] = b.transform.position;
			}

			// 0.6 s held, a shot every 0.15 s; each left the muzzle, flew and was spent on the enemy.
			Assert.Equal(4, shots.Count);
			Assert.All(shots.Values, p => Assert.True((p - muzzle).magnitude < 0.1f, "a bullet started at " + p));
			Assert.Empty(All<BulletGeneral>());
			Assert.Equal(40 - 4 * power, enemy.energy);
			Assert.DoesNotContain(" error: ", log.ToString());
		}

		/// <summary>
		/// A hit goes through the hit part's ColliderGameBase as the physics and the laser send it:
		/// the ship loses the bullet's power (the laser's per second), unless its hull is more
		/// resistant than the bullet; either way a bullet is spent.
		/// </summary>
		[Fact]
		public void AHitTakesTheBulletsPowerUnlessTheHullIsMoreResistant()
		{
			Load();
			WeaponBase[] w = holder.weapons;
			Vector3 at = air.position + new Vector3(20, 0, 0);
			void Hit(Transform bulletPrefab, Transform shipPrefab, bool oneShot, float loss)
			{
				ObjGameBase ship = Enemy(shipPrefab, at);
				float before = ship.energy;
				Transform bullet = bulletPrefab.GetComponent<BulletGeneralForPrefabr>() ? bulletPrefab : (Transform)Object.Instantiate(bulletPrefab, at - new Vector3(3, 0, 0), Quaternion.identity);
				// As the weapon does, the bullet's guidance gets the target.
				foreach (TargetMachineI m in bullet.GetComponentsInChildren<MonoBehaviour>().OfType<TargetMachineI>()) m.target = ship;
				var hit = new CollisionTiny(bullet.position, ship.GetComponent<ColliderGameBase>());
				hit.isOneShot = oneShot;
				bullet.GetComponent<ColliderGameBase>().OnCollisionEnter2(hit);
				Engine.RunFrame();
				Assert.True(before - ship.energy == loss, bulletPrefab.name + " on " + shipPrefab.name + ": " + before + " -> " + ship.energy);
				Assert.True(bullet == bulletPrefab || !bullet, bulletPrefab.name + " not spent");
				Object.Destroy(ship.transform.parent.gameObject);
				Engine.RunFrame();
			}
			Transform bulletOf(int i) { return ((WeaponWithBullet)w[i])._bullet; }
			Hit(bulletOf(0), GameFacility.c.aircraft, true, 5);
			Hit(bulletOf(0), GameFacility.c.heavyAircraft, true, 0);
			Hit(bulletOf(1), GameFacility.c.heavyAircraft, true, 20);
			Hit(bulletOf(2), GameFacility.c.heavyAircraft, true, 40);
			Hit(((WeaponLaser)w[4]).laserBullet.transform, GameFacility.c.aircraft, false, 50 * Time.deltaTime);

			// An obstacle stops a bullet.
			Transform down = (Transform)Object.Instantiate(bulletOf(0), air.position + new Vector3(10, 0, 0), Quaternion.LookRotation(Vector3.down));
			Run(80);
			Assert.False(down, "a bullet flew on through the floor");
			Assert.True(!log.ToString().Contains(" error: "), log.ToString());
		}

		[Fact]
		public void AShipAtZeroEnergyOrBelowExplodesAndLeavesItsTeam()
		{
			Load();
			Transform gunBullet = ((WeaponWithBullet)holder.weapons[0])._bullet;
			ObjGameBase Shot(float energy, Vector3 at)
			{
				ObjGameBase ship = Enemy(GameFacility.c.aircraft, at);
				Run(1);
				ship.energy = energy;
				Transform bullet = (Transform)Object.Instantiate(gunBullet, at - new Vector3(3, 0, 0), Quaternion.identity);
				bullet.GetComponent<ColliderGameBase>().OnCollisionEnter2(new CollisionTiny(bullet.position, ship.GetComponent<ColliderGameBase>()));
				Run(1);
				return ship;
			}
			ObjGameBase survivor = Shot(5.5f, air.position + new Vector3(20, 0, 0));
			Vector3 at = air.position + new Vector3(20, 0, 8);
			ObjGameBase downed = Shot(5, at);

			Assert.True(survivor);
			Assert.True(ObjGameBase.playersPerTeam[1].ContainsKey(survivor));
			Assert.False(downed);
			Assert.False(ObjGameBase.playersPerTeam[1].ContainsKey(downed));
			Assert.Contains(All<DestructionPrefabr>(), e => (e.transform.position - at).magnitude < 0.1f);
		}

		/// <summary>
		/// The heavy gun as a pickup leaves it (15 rounds, a clip of 10): key 2 chooses it, then a
		/// shot every 0.5 s while the button is held, 1.5 s to reload when the clip is empty, and
		/// the HUD's ammo text follows.
		/// </summary>
		[Fact]
		public void AWeaponFiresAtItsRateEmptiesItsClipReloadsAndRunsOut()
		{
			Load();
			WeaponWithBullet heavy = (WeaponWithBullet)holder.weapons[1];
			heavy.reload(15);
			heavy.isActive = true;
			GUIAElement hud = Scene.Find<ShootAreaController>().info;
			Input(1, "key:Alpha2");
			Input(3, "button-down:0");

			var seen = new HashSet<BulletGeneral>();
			var shots = new List<int>();
			var hudAt = new Dictionary<int, string>();
			for (int i = 0; i < 500; i++)
			{
				Engine.RunFrame();
				foreach (BulletGeneral b in All<BulletGeneral>())
					if (b.name.StartsWith(heavy._bullet.name) && seen.Add(b)) shots.Add(Engine.frame);
				hudAt[Engine.frame] = hud.text.Substring(hud.text.IndexOf("Ammo: "));
			}
			string[] ammo = shots.Select(f => hudAt[f + 1]).ToArray();

			Assert.Contains("| Heavy Gun active", log.ToString());
			Assert.Equal(15, shots.Count);
			for (int i = 1; i < shots.Count; i++)
				Assert.InRange((shots[i] - shots[i - 1]) * Time.deltaTime, i == 10 ? 1.5f : 0.5f, i == 10 ? 1.53f : 0.53f);
			Assert.Equal("Ammo: 9/5", ammo[0]);
			Assert.Equal("Ammo: 0/5", ammo[9]);
			Assert.Equal("Ammo: 4/0", ammo[10]);
			Assert.EndsWith("Ammo: 0/0", hud.text);
		}

		/// <summary>
		/// A key chooses only an active weapon; the missiles fire only at a target, once it is
		/// locked; the laser shows its beam while it fires, drains its energy per second down to
		/// none, and hides the beam 0.2 s after its last shot.
		/// </summary>
		[Fact]
		public void AWeaponFiresOnlyWhenChosenActiveWithTheTargetAndEnergyItNeeds()
		{
			Load();
			WeaponBase[] w = holder.weapons;
			int Missiles() { return All<MissileGeneral>().Length; }
			void Fire() { Input(1, "button-down:0"); Input(2, "button-up:0"); Run(3); }

			Input(1, "key:Alpha3");
			Run(3);
			Assert.Contains("| Weapon not active", log.ToString());
			Assert.Same(w[0], holder.activeWeapon);

			w[2].reload(10);
			w[2].isActive = true;
			Input(1, "key:Alpha3");
			Run(3);
			Assert.Same(w[2], holder.activeWeapon);
			Fire();
			Assert.Contains("| Missiles need a target", log.ToString());
			ObjGameBase enemy = Enemy(GameFacility.c.aircraft, air.position + air.forward * 20);
			Run(2);
			Fire();
			Assert.Contains("| Missiles taget must be locked", log.ToString());
			Assert.Equal(0, Missiles());
			Run(50);
			Fire();
			Assert.Equal(1, Missiles());

			WeaponLaser laser = (WeaponLaser)w[4];
			laser.reload(1);
			laser.isActive = true;
			LineRenderer beam = laser.laserBeam_instance.GetComponent<LineRenderer>();
			Input(1, "key:Alpha5");
			Input(3, "button-down:0");
			Run(3);
			Assert.True(beam.enabled);
			Assert.Equal(1 - laser.eneryConsumptionPerSecond * Time.deltaTime, laser.energy, 4);
			int shots = 1, shown = 0;
			for (float e = laser.energy; e > 0; e = laser.energy, shots++) Run(1);
			Assert.InRange(shots, 5, 6);
			// Its beam reached the enemy ahead (before the missile did), 50 energy a second.
			Assert.Equal(40 - shots * 50 * Time.deltaTime, enemy.energy, 3);
			while (beam.enabled) { Run(1); shown++; }
			Assert.InRange(shown * Time.deltaTime, 0.2f, 0.24f);
		}

		/// <summary>
		/// A missile's route (MissileGuide) crosses from free region to free region: each of its
		/// points lies on the face it crosses, never on an obstacle beside it.
		/// </summary>
		[Fact]
		public void AMissilesRoutePassesThroughTheFacesBetweenFreeRegions()
		{
			Scene.Load("fightTest");
			BoundsGraph graph = BoundsGraph.c;
			var route = new BoundsGraph.FindRoute(graph);
			BoundsNode from = graph.nodes[0];
			int points = 0;
			foreach (BoundsNode to in graph.nodes.Where(n => n != from))
			{
				if (!graph.linearRouteToPoint(from.b.center, null, to.b.center, null, route)) continue;
				for (int i = 0; i < route.nPathElements; i++, points++)
				{
					Bounds face = route.path[i].intersection;
					face.Expand(0.01f);
					Assert.True(face.Contains(route.pathPoints[i]), "point " + i + " to " + to.b.center + ": " + route.pathPoints[i] + " off " + face);
				}
			}
			Assert.True(points > graph.nodes.Length);
		}

		/// <summary>
		/// Flying into a pickup (LeftShift speeds up) takes it: it goes, the pickup sound plays, and
		/// it adds energy, or reloads its weapon, which it makes active first.
		/// </summary>
		[Fact]
		public void FlyingIntoPickupsAddsEnergyOrReloadsAndActivatesTheirWeapon()
		{
			Load();
			ObjGameBase me = air.GetComponent<ObjGameBase>();
			WeaponWithBullet missiles = (WeaponWithBullet)holder.weapons[2];
			float energy = me.energy;
			Transform Pickup(Transform prefab, float ahead)
			{
				return (Transform)Object.Instantiate(prefab, air.position + air.forward * ahead, Quaternion.identity);
			}
			Transform recharge = Pickup(GameFacility.c.eneryRecharge, 8), ammo = Pickup(GameFacility.c.missileAmmo, 16), more = Pickup(GameFacility.c.missileAmmo, 24);
			Input(1, "key-down:LeftShift");

			int energyAt = 0, ammoAt = 0;
			for (int i = 0; i < 200 && (recharge || ammo || more); i++)
			{
				Engine.RunFrame();
				if (!recharge && energyAt == 0)
				{
					energyAt = Engine.frame;
					Assert.Equal(energy + 30, me.energy);
					AudioSource sound = BaseController.c.audio;
					Assert.True(sound.isPlaying && sound.clip == BaseController.c.soundOperation3);
				}
				if (!ammo && ammoAt == 0)
				{
					ammoAt = Engine.frame;
					Assert.True(missiles.isActive);
					Assert.Equal(10, missiles.remainingAmmo);
				}
			}
			Run(60);

			Assert.False(recharge || ammo || more, "a pickup is still there");
			Assert.Equal(20, missiles.remainingAmmo);
			string text = log.ToString();
			Assert.True(text.IndexOf("| More energy") > 0 && text.IndexOf("| Missiles now active") > 0, text);
			Assert.True(text.IndexOf("| Missiles now active") < text.IndexOf("| Ammo for Missiles"), text);
			int press = PlayRun.Frame(text.Split('\n').First(l => l.Contains("| Press 3 to active")));
			Assert.InRange(press - ammoAt, 50, 52);
		}
	}
}
