/*
 * Builds small scenes with Scene.Build and the Make helpers, runs engine frames, and checks how
 * ColliderGameBase routes collisions and how the static collider cache fills and empties. It also
 * checks how a turret, the lead marker, a selector and the priority triggers pick and follow
 * targets. Objects are created inside the Build callback and kept in locals declared outside it,
 * so the assertions can reach them afterwards. ObstacleLog records what collisionWithObstacle
 * receives, and Crate makes an ownerless collider box.
 */
using System;
using System.IO;
using Play;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class HitAndTargetTests
	{
		[Fact]
		public void ACrateWithoutOwnerHitsWallsAndCratesAndABulletThatHitsItIsHandedItsOwnCollider()
		{
			// These are declared outside the lambda so the objects made inside Scene.Build stay
			// reachable for the assertions.
			ColliderGameBase crate = null, crate2 = null, bullet = null;
			ObstacleLog bulletBase = null;
			Collider wall = null;
			Scene.Build(() =>
			{
				crate = Crate("crate", new Vector3(0, 0, 0));
				crate2 = Crate("crate2", new Vector3(0, 0, 1.5f));
				// A plain engine cube, whose collider belongs to no ColliderGameBase.
				wall = GameObject.CreatePrimitive(PrimitiveType.Cube).GetComponent<Collider>();
				GameObject b = Make.Obj("bullet", null, new Vector3(0, 0, -1));
				Make.Collider(b, new Vector3(0.3f, 0.3f, 1f));
				// ObstacleLog sits on the bullet's object and is typed as a bullet, so a crate's
				// contact with this bullet reaches ObstacleLog.collisionWithObstacle.
				bulletBase = Make.Add<ObstacleLog>(b);
				bulletBase.type = ObjGameBaseType.bullet;
				bullet = Make.Add<ColliderGameBase>(b);
			});

			// A crate that owns no game object meets a wall and another crate: nothing to do, no throw.
			crate.OnCollisionEnter2(new CollisionTiny { collider = wall });
			crate.OnCollisionEnter2(new CollisionTiny(crate.ctransform.position, crate2));
			// Neither contact involved the bullet, so its log is still empty.
			Assert.Null(bulletBase.mine);

			// Heard on the crate's side, the bullet still gets its own collider and the crate as the obstacle.
			crate.OnCollisionEnter2(new CollisionTiny(crate.ctransform.position, bullet));
			Assert.Same(bullet, bulletBase.mine);
			Assert.Same(crate, bulletBase.obstacle);

			// A bullet's own handler takes its point of energy; the crate, owned by nobody, takes none.
			GameObject b2 = Make.Obj("bullet2", null, new Vector3(0, 0, -1));
			Make.Collider(b2, new Vector3(0.3f, 0.3f, 1f));
			ObjGameBase bullet2 = Make.Add<ObjGameBase>(b2);
			bullet2.type = ObjGameBaseType.bullet;
			bullet2.energy = 5;
			// bullet2 is a plain ObjGameBase, so its own collision handler runs: energy 5 drops to
			// 4 after one contact.
			crate.OnCollisionEnter2(new CollisionTiny(crate.ctransform.position, Make.Add<ColliderGameBase>(b2)));
			Assert.Equal(4, bullet2.energy);
		}

		[Fact]
		public void AMineExplodesWhereItLiesAndADestroyedColliderLeavesTheCache()
		{
			MineController mine = null;
			ObjGameBase ship = null;
			Scene.Build(() =>
			{
				Transform boom;
				// Objects made inside PrefabScope act as a template, so the mine's explosion shows
				// up as the clone "boom(Clone)".
				using (Engine.PrefabScope())
					boom = Make.Obj("boom", null, new Vector3(100, 0, 0)).transform;
				mine = Make.Add<MineController>(Make.Obj("mine", null, new Vector3(10, 2, -5)));
				mine.explosion = boom;
				ship = Scene.Ship("ship", new Vector3(10, 2, 0), 3);
			});
			Engine.RunFrame();

			// Setting the target sets the mine off: the explosion clone sits at the mine's
			// position, not at the template's (100, 0, 0).
			mine.target = ship;
			Assert.Equal(new Vector3(10, 2, -5), GameObject.Find("boom(Clone)").transform.position);

			Collider c = ship.ccollider;
			Assert.True(ColliderGameBase.cache.ContainsKey(c));
			// The destroy takes effect during the next frame, and only then must the ship's
			// collider be gone from the cache.
			UnityEngine.Object.Destroy(ship.gameObject);
			Engine.RunFrame();
			Assert.False(ColliderGameBase.cache.ContainsKey(c));

			// A collider group lets go of its other colliders too.
			ColliderGameBaseM group;
			using (Engine.PrefabScope())
			{
				GameObject g = Make.Obj("group");
				Make.Collider(g, Vector3.one);
				group = Make.Add<ColliderGameBaseM>(g);
				group.otherColliders = new Collider[] { Make.Collider(Make.Obj("wing", g.transform), Vector3.one) };
			}
			// Only the instantiated copy is checked in the cache, so the wing looked up here is
			// the clone's child, not the template's.
			group = (ColliderGameBaseM)UnityEngine.Object.Instantiate(group);
			Collider wing = group.otherColliders[0];
			Assert.Same(group, ColliderGameBase.cache[wing]);
			UnityEngine.Object.Destroy(group.gameObject);
			Engine.RunFrame();
			Assert.False(ColliderGameBase.cache.ContainsKey(wing));
		}

		[Fact]
		public void ATurretTurnedALittleTheOtherWayFromItsStartKeepsFacingItsTarget()
		{
			RotateToTarget turret = null;
			ObjGameBase ship = null;
			// The turret starts at yaw 350, near the 0/360 wrap; the ship is then placed at yaw
			// 350 and at yaw 345.
			Quaternion start = Quaternion.Euler(0, 350, 0);
			Scene.Build(() =>
			{
				GameObject hull = Make.Obj("hull");
				turret = Make.Add<RotateToTarget>(Make.Obj("turret"));
				turret.transform.rotation = start;
				turret.root = hull.transform;
				turret.speedRotation = 10;
				ship = Scene.Ship("ship", start * Vector3.forward * 20, 3);
				// Kinematic, so physics does not move the ship away from the positions the test
				// sets.
				ship.GetComponent<Rigidbody>().isKinematic = true;
				turret.target = ship;
			});
			foreach (float yaw in new[] { 350f, 345f })
			{
				ship.ctransform.position = Quaternion.Euler(0, yaw, 0) * Vector3.forward * 20;
				for (int f = 0; f < 3; f++) Engine.RunFrame();
				// Compares the turret's forward with the ship's position vector, read as a
				// direction from the origin; under 1 degree counts as facing.
				Assert.True(Vector3.Angle(turret.transform.forward, ship.ctransform.position) < 1f, "yaw " + yaw + ": faces " + turret.transform.forward);
			}
		}

		[Fact]
		public void TheLeadMarkerIsWhereABulletFromTheWeaponMeetsTheTarget()
		{
			Scene.Load("fightTest2");
			TargetAimingHelper lead = Scene.Find<TargetAimingHelper>();
			// Runs up to 400 frames, until the helper has picked a target in the loaded scene.
			for (int f = 0; f < 400 && lead.target == null; f++) Engine.RunFrame();
			Assert.NotNull(lead.target);

			Transform t = lead.target.ctransform;
			Vector3 from = lead.weapon.getStartingPosition();
			float s = lead.weapon.bulletGeneral.speed;
			// The target flies away from the weapon, then toward it, at 60 degrees off the line.
			foreach (float turn in new[] { 60f, 120f })
			{
				t.rotation = Quaternion.LookRotation(t.position - from) * Quaternion.Euler(0, turn, 0);
				Vector3 p = t.position;
				bool visible = true;
				lead.customFunction(ref p, ref visible);
				// The marker's lead along the target's heading, divided by 5, gives the flight
				// time: a lead of 10 gives 2.
				float time = Vector3.Dot(p - t.position, t.forward) / 5;
				Assert.True(time > 0, "turn " + turn + ": lead " + (p - t.position));
				// A bullet at speed s must cover the weapon-to-marker distance in that same time,
				// checked to one decimal place.
				Assert.Equal(s * time, (p - from).magnitude, 1);
			}
		}

		[Fact]
		public void ASelectorWithAPlainTriggerSelectsWhatItTraces()
		{
			TargetSelector selector = null;
			ObjGameBase enemy = null;
			Scene.Build(() =>
			{
				ObjGameBase player = Scene.Ship("player", Vector3.zero, 2);
				GameObject go = Make.Obj("selector", player.transform);
				// A 60-unit box on the player reaches the enemy 15 units ahead, and the Trigger
				// traces team 3, the same 3 the enemy is made with.
				Make.Collider(go, new Vector3(60, 60, 60), true);
				Make.Add<Trigger>(go).teamID_toTrace = 3;
				selector = Make.Add<TargetSelector>(go);
				selector.owner = player;
				enemy = Scene.Ship("enemy", new Vector3(0, 0, 15), 3);
			});
			// A few frames let the trigger register the enemy before selectTarget reads it.
			for (int f = 0; f < 3; f++) Engine.RunFrame();

			selector.selectTarget();
			Assert.Same(enemy, selector.target);
		}

		[Fact]
		public void PriorityTriggersHandOutTheBestTargetFirst()
		{
			TriggerPriority facing = null, nearest = null;
			AutomaticTargetSelector auto = null;
			ObjGameBase near = null;
			Scene.Build(() =>
			{
				GameObject hunter = Make.Obj("hunter");
				// All three radars sit on one hunter with the same argument 100.
				facing = Scene.Radar<TriggerPriority>(hunter, 100);
				nearest = Scene.Radar<TriggerPriorityDistance>(hunter, 100);
				auto = Scene.Radar<AutomaticTargetSelector>(hunter, 100);
				auto.target = Make.Add<TargetMachine>(hunter);
				near = Scene.Ship("near", new Vector3(0, 0, 10), 3);
				Scene.Ship("far", new Vector3(0, 0, 25), 3);
				Scene.Ship("behind", new Vector3(0, 0, -30), 3);
			});
			// Long enough for the coroutine to value every entry again.
			for (int f = 0; f < 30; f++) Engine.RunFrame();

			Assert.Equal(3, facing.sortedTargets.Count);
			// near is 10 ahead, far 25 ahead and behind 30 back, so near is first both by facing
			// and by distance.
			Assert.Same(near.cgb, facing.getFirstTarget());
			Assert.Same(near.cgb, nearest.getFirstTarget());
			// The automatic selector passes its choice on to the TargetMachine on the hunter.
			Assert.Same(near, auto.target.target);
		}

		/// <summary>
		/// Records the colliders passed by the last collisionWithObstacle call instead of reacting
		/// to them.
		/// </summary>
		public class ObstacleLog : ObjGameBase
		{
			public ColliderGameBase mine, obstacle;

			public override void collisionWithObstacle(CollisionTiny cInfo, ColliderGameBase myCollider, ColliderGameBase obstcleCollider)
			{
				mine = myCollider;
				obstacle = obstcleCollider;
			}
		}

		/// <summary>
		/// Makes a unit-box collider with a ColliderGameBase and nothing else, the ownerless crate
		/// of the first test.
		/// </summary>
		static ColliderGameBase Crate(string name, Vector3 pos)
		{
			GameObject go = Make.Obj(name, null, pos);
			Make.Collider(go, Vector3.one);
			return Make.Add<ColliderGameBase>(go);
		}
	}
}
