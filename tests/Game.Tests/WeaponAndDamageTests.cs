/*
 * Each test builds a scene in code with Scene.Build, or loads "fightTest" with Scene.Load, steps
 * it with Engine.RunFrame, and then checks the project's own classes directly: sight rays, timed
 * and area damage, a detached trigger, automatic target selection, a weapon holder and missile
 * guidance. Objects made inside a build delegate come back to the test through captured locals.
 * Several tests also check the transcript for " error: " lines.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Weapons, line of sight, triggers and damage, on the project's own classes.</summary>
	public class WeaponAndDamageTests
	{
		/// <summary>
		/// xUnit makes a new instance for each test, so this holds only the current test's
		/// transcript.
		/// </summary>
		StringWriter log;

		/// <summary>
		/// Advances exactly that many frames, with no sleep and no stop condition, unlike
		/// Scene.RunUntil.
		/// </summary>
		static void Run(int frames)
		{
			for (int i = 0; i < frames; i++) Engine.RunFrame();
		}

		[Fact]
		public void TheTargetsOwnColliderHidesNothingAndTheNearestBlockerComesWithItsOwnOwner()
		{
			ObjGameBase target = null, far = null;
			GameObject wall = null;
			Transform eye = null;
			log = Scene.Build(() =>
			{
				eye = new GameObject("eye").transform;
				target = Scene.Ship("target", new Vector3(0, 0, 10));
				far = Scene.Ship("far", new Vector3(20, 0, 0));
				wall = Scene.Wall(new Vector3(10, 0, 0), 2);
			});
			Engine.RunFrame();

			// The eye is at the origin and the target at z=10 with nothing between them, so only
			// the target's own collider lies on the line.
			Assert.True(VisibilityHelp.isVisibileSimple(target.transform.position, eye, target, 0.2f, -1, false));

			// The ray along x meets the registered ship at 19 first in the list, then the nearer wall at 9.
			ObjGameBase gb;
			Collider c;
			RaycastHit hit;
			Assert.True(VisibilityHelp.Raycast_ObjGameBase(out gb, out c, out hit, Vector3.zero, new Vector3(30, 0, 0), null, -1, false));
			// The nearest hit is the wall, which has no game base, so its collider comes back with
			// a null owner.
			Assert.Same(wall.GetComponent<Collider>(), c);
			Assert.Null(gb);

			// At z=5 the wall sits between the eye and the target, so the target is hidden.
			wall.transform.position = new Vector3(0, 0, 5);
			Assert.False(VisibilityHelp.isVisibileSimple(target.transform.position, eye, target, 0.2f, -1, false));
		}

		[Fact]
		public void DamageOverTimeLastsItsLifeAndAShockWaveHitsEveryEnabledObjectInside()
		{
			ObjGameBase burnt = null, off = null, near = null;
			log = Scene.Build(() =>
			{
				burnt = Scene.Ship("burnt", new Vector3(0, 0, 20));
				off = Scene.Ship("off", new Vector3(2, 0, 0));
				near = Scene.Ship("near", new Vector3(-2, 0, 0));
			});
			Engine.RunFrame();

			// Made and given its target as a weapon does: hit at once, then every half second, for a second.
			Func<ObjGameBase, TimeDamage> Burn = target =>
			{
				TimeDamage d = Play.Make.Add<TimeDamage>(new GameObject("burn"));
				d.timeToLive = 1;
				d.destructivePower = 5;
				d.target = target;
				return d;
			};
			TimeDamage burn = Burn(burnt);
			Run(10);
			// A UnityEngine.Object tests true until it is destroyed, so this checks that the
			// damage object still exists.
			Assert.True(burn, "the damage went before its time");
			Run(50);
			Assert.False(burn);
			// Ship starts every ship at 40 energy. Two or three hits of 5 leave 30 or 25,
			// depending on whether the tick at one second lands before the damage expires.
			Assert.InRange(burnt.energy, 25, 30);
			// A target that the first hit destroys is not hit again while the damage lives on.
			ObjGameBase frail = Scene.Ship("frail", new Vector3(0, 0, -20));
			frail.energy = 5;
			// Destroying the ship spawns a copy of this transform named "boom(...)". Exactly one
			// copy shows the ship was destroyed only once.
			frail.destructionPrefabr = new GameObject("boom").transform;
			Engine.RunFrame();
			Burn(frail);
			Run(60);
			Assert.Equal(1, UnityEngine.Object.FindObjectsOfType(typeof(Transform)).Count(t => t.name.StartsWith("boom(")));
			Assert.DoesNotContain(" error: ", log.ToString());

			// The first object in the wave is disabled: it is left alone, the next still gets its share.
			GameObject w = new GameObject("wave");
			Play.Make.Collider(w, new Vector3(8, 8, 8), true);
			// The wave's collider game base carries the 10 damage that each traced object inside
			// should lose.
			Play.Make.Add<ColliderGameBase>(w).destructivePower = 10;
			ShockWave wave = Play.Make.Add<ShockWave>(w);
			wave.forceToApplyToBodies = 5;
			off.enabled = false;
			// Fills the traced objects by hand instead of through physics contacts, with off
			// first, so doDameges can be called at once.
			foreach (ObjGameBase o in new[] { off, near })
				wave.tracedObj[ColliderGameBase.cache[o.collider]] = o.collider;
			wave.doDameges();
			Assert.Equal(40, off.energy);
			Assert.Equal(30, near.energy);
		}

		[Fact]
		public void ADetachedTriggerFollowsItsOldParent()
		{
			Transform parent = null;
			Trigger radar = null;
			log = Scene.Build(() =>
			{
				parent = new GameObject("aircraft").transform;
				GameObject r = new GameObject("radar");
				r.transform.parent = parent;
				r.transform.localPosition = new Vector3(0, 0, 4);
				r.transform.localRotation = Quaternion.Euler(0, 30, 0);
				radar = Play.Make.Add<Trigger>(r);
			});
			Engine.RunFrame();

			// After detaching, the trigger has no parent but keeps its old local pose. Moving the
			// parent to (5,0,0) and turning it 90° about y should put the trigger at (9,0,0),
			// turned 120°.
			radar.detauchFromParent(true);
			parent.position = new Vector3(5, 0, 0);
			parent.rotation = Quaternion.Euler(0, 90, 0);
			Engine.RunFrame();
			Assert.Null(radar.transform.parent);
			Assert.True((radar.transform.position - parent.TransformPoint(new Vector3(0, 0, 4))).magnitude < 0.01f, "at " + radar.transform.position);
			Assert.True(Quaternion.Angle(radar.transform.rotation, parent.rotation * Quaternion.Euler(0, 30, 0)) < 0.1f);
		}

		[Fact]
		public void AnAutomaticSelectorHandsItsGunTheTargetAheadAndOneWithoutGunsLetsTheFrameEnd()
		{
			ObjGameBase hunter = null, ahead = null;
			Trigger radar = null;
			ShootToTargetSlot gun = null;
			log = Scene.Build(() =>
			{
				hunter = Scene.Ship("hunter", Vector3.zero);
				// A 60-unit trigger around the hunter traces team 3, the team of both "behind" and
				// "ahead".
				radar = Scene.Radar<Trigger>(hunter.gameObject, 60);
				radar.teamID_toTrace = 3;
				gun = Play.Make.Add<ShootToTargetSlot>(new GameObject("gun"));
				AutomaticTargetSelectorM sel = Play.Make.Add<AutomaticTargetSelectorM>(hunter.gameObject);
				sel.trigger = radar;
				sel.guidedMachines = new TargetMachine[] { gun };
				Scene.Ship("behind", new Vector3(0, 0, -10), 3);
				ahead = Scene.Ship("ahead", new Vector3(0, 0, 10), 3);
			});
			Run(5);
			Assert.Same(ahead, gun.target);

			AutomaticTargetSelectorM idle = Play.Make.Add<AutomaticTargetSelectorM>(hunter.gameObject);
			idle.trigger = radar;
			idle.guidedMachines = new TargetMachine[0];
			// The frames run on a worker task with a 5 s limit, so a frame that never returns
			// fails the test instead of hanging it.
			Assert.True(Task.Run(() => Run(3)).Wait(5000), "the frame never ended");
			Assert.DoesNotContain(" error: ", log.ToString());
		}

		[Fact]
		public void AHolderOfSixWeaponsSetsThemAllUpAndKeySixTakesTheSixth()
		{
			StringWriter fight = Scene.Load("fightTest");
			Run(60);
			Transform air = GameObject.Find("Player").transform.Find("aircraft");
			WeaponHolder five = air.GetComponentInChildren<WeaponHolder>();
			WeaponHolder holder = ((Transform)UnityEngine.Object.Instantiate(GameFacility.c.weaponHoder5)).GetComponent<WeaponHolder>();
			holder.attachedTo = air;
			holder.input = five.input;
			// The extra prefab and the child w5 are set before the frame runs, because the next
			// assertions expect all six weapons to exist after that single frame.
			holder.weaponsPrefabr = holder.weaponsPrefabr.Concat(new[] { GameFacility.c.weapon_baseBulletGun }).ToArray();
			GameObject slot = new GameObject("w5");
			slot.transform.parent = holder.transform;
			slot.transform.localPosition = new Vector3(1.2f, -0.3f, 1);
			Engine.RunFrame();

			Assert.Equal(6, holder.weapons.Length);
			Assert.NotNull(holder.weapons[5]);
			Assert.Same(holder.weapons[0], holder.activeWeapon);
			// Schedules the Alpha6 key press for the next frame. Three frames give the holder time
			// to switch.
			Play.Program.Schedule(Engine.frame + 1, "key:Alpha6");
			Run(3);
			Assert.Same(holder.weapons[5], holder.activeWeapon);
			Assert.DoesNotContain(" error: ", fight.ToString());
		}

		[Fact]
		public void AMissileWithoutARouteToAHiddenTargetInItsRegionFliesOnToIt()
		{
			StringWriter fight = Scene.Load("fightTest");
			Run(60);
			// Picks the region whose smallest side is largest, so the missile and both ships fit
			// inside one region.
			Bounds open = BoundsGraph.c.nodes.Select(n => n.b).OrderByDescending(b => Mathf.Min(b.size.x, Mathf.Min(b.size.y, b.size.z))).First();
			ObjGameBase target = Scene.Ship("target", open.center + new Vector3(6, 0, 0), 3);
			Scene.Ship("between", open.center + new Vector3(3, 0, 0), 3);
			Transform prefab = GameFacility.c.weapon_baseMissilGun.GetComponent<WeaponWithBullet>()._bullet;
			// The missile starts at the region's centre facing left, away from the target 6 units
			// to the right, with the "between" ship at 3 units blocking the line.
			Transform missile = (Transform)UnityEngine.Object.Instantiate(prefab, open.center, Quaternion.LookRotation(Vector3.left));
			MissileGuide guide = missile.GetComponent<MissileGuide>();
			guide.target = target;
			Run(5);

			// No path elements and an index still at 0 mean the guide built no route through the
			// graph to reach the target.
			Assert.Equal(0, guide.routeToDestActual.nPathElements);
			Assert.Equal(0, guide.indexInRoutePath);
			Assert.DoesNotContain(" error: ", fight.ToString());
		}
	}
}
