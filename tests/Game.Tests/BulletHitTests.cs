/*
 * Plays two fights through the engine loop. In the first, a gun's bullet hits a ship whose
 * collider has a damage multiplier, checked through the ship's energy and the log. In the second,
 * the player aircraft is held at full throttle and checked for speed and heading.
 */
using System.IO;
using Play;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class BulletHitTests
	{
		[Fact]
		public void GunFiresItsBulletAtAShipThatLosesPowerTimesMultiplierAndTheBulletIsDestroyed()
		{
			WeaponWithBullet gun = null;
			ObjGameBase ship = null;
			Engine.Reset();
			var log = new StringWriter();
			Engine.Out = log;
			Engine.RegisterScene("bulletHit", () =>
			{
				FightPrefabs p = Prefabs.Fight();
				GameFacility f = Make.Add<GameFacility>(Make.Obj("GameFacility"));
				f.noDamageSparcle = p.NoDamageSparcle;
				f.normaleExplosion = p.Explosion;
				gun = ((Transform)Object.Instantiate(p.Gun, Vector3.zero, Quaternion.identity)).GetComponent<WeaponWithBullet>();
				// A ship with a body, as the aircraft have: its side of the contact is heard first.
				GameObject s = Make.Obj("Ship", null, new Vector3(0, 0, 30));
				Make.Collider(s, new Vector3(4, 4, 4));
				Make.Add<Rigidbody>(s);
				ship = Make.Add<ObjGameBase>(s);
				ship.type = ObjGameBaseType.ship;
				ship.energy = 100;
				Make.Add<ColliderGameBase>(s).damageMultiplier = 3;
			});
			Engine.Load("bulletHit");
			Engine.RunFrame();

			Assert.True(gun.doOperation());
			BulletGeneral bullet = Scene.Find<BulletGeneral>();
			int power = bullet.GetComponent<ColliderGameBase>().destructivePower;
			// A destroyed Unity object tests false, so the loop ends as soon as the bullet is
			// gone; 40 frames bound the wait.
			for (int i = 0; i < 40 && bullet; i++) Engine.RunFrame();

			Assert.False(bullet, "the bullet is still there\n" + log);
			// With a destructive power of 10, for example, the ship ends at 100 - 10 * 3 = 70.
			Assert.Equal(100f - power * 3, ship.energy);
			Assert.DoesNotContain(" error: ", log.ToString());
		}

		[Fact]
		public void PlayerAircraftAtFullThrottleFliesForwardAtItsMaxSpeed()
		{
			Scene.Load("fightTest2");
			Engine.At(1, () => GuiHost.Apply("key-down:UpArrow"));
			Transform air = GameObject.Find("Player").transform.Find("aircraft");
			float max = air.GetComponent<AirCraftController2>().maxCartSpeed;
			for (int i = 0; i < 200; i++) Engine.RunFrame();

			Vector3 from = air.position;
			Engine.RunFrame();
			// After 200 frames the speed is taken from one frame's move divided by deltaTime, and
			// it must match maxCartSpeed to 1 decimal.
			Vector3 speed = (air.position - from) / Time.deltaTime;
			Assert.Equal(max, speed.magnitude, 1);
			Assert.True(Vector3.Angle(speed, air.forward) < 2f, "flies " + speed + ", faces " + air.forward);
		}
	}
}
