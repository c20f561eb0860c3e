/*
 * Checks the game's enemy and targeting behaviour from end to end: a scripted play run from the
 * intro into a fight, the node graph's direction table and route search, a gun's range, cone,
 * sight and burst timing, the triggers and selectors that pick and cycle targets, and the lock
 * time with its marker. The play-run test reads only the text lines the run logged per frame. The
 * other tests build small scenes with Scene.Build or Scene.Load, move objects between frames, step
 * the scene with Engine.RunFrame and read component state directly. Frame counts stand for time,
 * so each asserted window is a number of frames.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class AiTests
	{
		[Fact]
		public void AnEnemyWithThePlayerAsTargetClosesInAndShootsWhileTheHudShowsIt()
		{
			// A fresh, uniquely named preferences file is written before the run and passed to it,
			// so no other run's file is read.
			string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");
			File.WriteAllText(prefs, "level=1\n");
			var run = PlayRun.Start("Intro", 1600, prefs, PlayRun.At("12:click:Level 2"));
			int fight = run.FrameOf("scene: fightTest2");
			// FrameOf gives a frame above 0 only when the text was logged, searching from the
			// given frame in the later calls; the run's text is the failure message.
			Assert.True(fight > 0, run.ToString());
			// The first enemy is the player's target as soon as it is there: its marker, and the lead marker.
			int marked = run.FrameOf("| [targetting] |", fight);
			// The lead marker must show in the very frame where the targetting marker first
			// appears.
			Assert.True(marked > 0 && run.Lines.Any(l => PlayRun.Frame(l) == marked && l.Contains("| [lead] |")), run.ToString());
			// Its gun gets the player; the player's energy shows for five seconds after the last hit.
			Assert.True(run.FrameOf("log: assign aircraft to guns", marked) > 0, run.ToString());
			// lastHit is the frame where the energy readout last changed, and hidden is the first
			// later screen line without a readout; -1 means not found.
			int lastHit = -1, hidden = -1;
			string shown = null;
			foreach (string l in run.Lines.Where(l => PlayRun.Frame(l) > marked && l.Contains(" screen: ")))
			{
				Match m = Regex.Match(l, @"\| Energy: (\d+) \|");
				// A changed readout counts as a hit, and so does the first one: lines showing 200,
				// 200, 180, 180 set lastHit at the first line and again at the third.
				if (m.Success && m.Value != shown) { shown = m.Value; lastHit = PlayRun.Frame(l); }
				if (!m.Success && shown != null) { hidden = PlayRun.Frame(l); break; }
			}
			// The number is the third space-separated token: "| Energy: 180 |" splits into "|",
			// "Energy:", "180" and "|".
			Assert.True(lastHit > 0 && int.Parse(shown.Split(' ')[2]) < 200, run.ToString());
			// Five seconds is taken as about 250 frames; if the readout never hides, hidden stays
			// -1 and this fails.
			Assert.InRange(hidden - lastHit, 245, 255);
			// "distance - energy" under the marker: the enemy comes within a few units of the player.
			int[] dist = run.Lines.Select(l => Regex.Match(l, @"\| (\d+) - \d+ \|")).Where(m => m.Success).Select(m => int.Parse(m.Groups[1].Value)).ToArray();
			// The first distance must be above the smallest one, so the enemy came closer, and the
			// closest must be at most 5 units.
			Assert.True(dist.Length > 3 && dist[0] > dist.Min() && dist.Min() <= 5, run.ToString());
			Assert.Empty(run.Errors);
		}

		[Fact]
		public void RoutesJoinThePlanesNodeToTheTargetsNodeByTheTableAndWanderingRoutesSetOffAhead()
		{
			Scene.Load("levelTools");
			Engine.RunFrame();
			BoundsGraph g = BoundsGraph.c;
			int n = g.nodes.Length;
			// For every ordered pair, following getDirection hop by hop from v must reach w. Each
			// hop must go to a node joined to the current one by an edge, which is when
			// getIndexEdge is not negative.
			for (int v = 0; v < n; v++)
				for (int w = 0; w < n; w++)
				{
					int cur = v, steps = 0;
					// steps++ <= n allows at most n+1 hops, more than any simple path needs, so a
					// table that loops stops here and the Equal below fails instead of hanging.
					while (cur != w && steps++ <= n)
					{
						int next = BoundsGraphPathArc.c.getDirection(cur, w);
						Assert.True(next < n && g.nodes[cur].getIndexEdge(g.nodes[next]) >= 0, "table " + v + "->" + w + " steps from " + cur + " to " + next);
						cur = next;
					}
					Assert.Equal(w, cur);
				}

			// With a heading limit the first hop may be another neighbour; the rest still joins up.
			var rnd = new System.Random(3);
			int turnedAside = 0;
			for (int i = 0; i < 400; i++)
			{
				BoundsNode s = g.nodes[rnd.Next(n)], d = g.nodes[rnd.Next(n)];
				Vector3 dir = new Vector3((float)rnd.NextDouble() - 0.5f, (float)rnd.NextDouble() - 0.5f, (float)rnd.NextDouble() - 0.5f);
				var route = new BoundsGraph.FindRoute(g);
				// Trials where routeToDestPathArc fails or gives a negative path length are
				// skipped.
				if (!g.routeToDestPathArc(route, s.b.center, dir, s, d.b.center, d, 80) || route.nPathElements < 0) continue;
				// This counts routes whose first hop differs from the table's hop; more than 10
				// must do so, which shows the heading changes routes.
				if (route.path[0].dest.id != BoundsGraphPathArc.c.getDirection(s.id, d.id)) turnedAside++;
				Assert.Same(s, route.path[0].start);
				// Each element must start where the previous one ended, so the path is an unbroken
				// chain from s to d.
				for (int k = 0; k + 1 < route.nPathElements; k++)
					Assert.Same(route.path[k].dest, route.path[k + 1].start);
				Assert.Same(d, route.path[route.nPathElements - 1].dest);
			}
			Assert.True(turnedAside > 10, "turned aside " + turnedAside);

			// A wandering route for a heading sets off ahead, not behind the plane.
			int wanders = 0;
			for (int i = 0; i < 400; i++)
			{
				BoundsNode s = g.nodes[rnd.Next(n)];
				// The point lies inside s's box, at most 80 percent of its half-size from the
				// centre on each axis.
				Vector3 p = s.b.center + Vector3.Scale(s.b.extents * 0.8f, new Vector3((float)rnd.NextDouble() * 2 - 1, (float)rnd.NextDouble() * 2 - 1, (float)rnd.NextDouble() * 2 - 1));
				Vector3 dir = new Vector3((float)rnd.NextDouble() - 0.5f, (float)rnd.NextDouble() - 0.5f, (float)rnd.NextDouble() - 0.5f);
				var route = new BoundsGraph.FindRoute(g);
				if (!g.randomRoute(p, dir, s, route, 12, -1)) continue;
				wanders++;
				// An angle of at most 90 degrees, between the heading and the way to the first
				// crossing's nearest point, means the route sets off ahead of the plane.
				Assert.InRange(Vector3.Angle(dir, BoundUtils.closestPointOnBound(route.path[0].intersection, p) - p), 0f, 90f);
			}
			Assert.True(wanders > 20, "wandering routes " + wanders);
		}

		[Fact]
		public void AGunFiresBurstsWithItsSpreadOnlyAtATargetInRangeInItsConeAndInSight()
		{
			ObjGameBase hunter = null, target = null;
			ShootToTargetSlot gun = null;
			Scene.Build(() =>
			{
				hunter = Scene.Ship("hunter", Vector3.zero, 2);
				gun = Play.Prefabs.Guns(hunter.transform, hunter, Play.Prefabs.Bullet("Bullet", 60, 2, 5, 1, null));
				// A trigger collider: the bullets fly through it, so they only show where they were aimed.
				target = Scene.Ship("target", new Vector3(0, 0, 40), 3, true);
				gun.target = target;
			});
			Engine.RunFrame();
			// Moves the target and asks the gun whether it would shoot now, without running a
			// frame.
			Func<Vector3, bool> shoots = p =>
			{
				target.transform.position = p;
				bool toShot, forceHit;
				gun.checkShoot(out toShot, out forceHit);
				return toShot;
			};
			// It is out of range at z 40, yet at z 20 straight ahead only the wall decides, so the
			// range lies between 20 and 40 units.
			Assert.False(shoots(new Vector3(0, 0, 40)));        // out of range
			// (10, 0, 20) is about 22 units away but about 27 degrees off the forward axis.
			Assert.False(shoots(new Vector3(10, 0, 20)));       // out of its cone
			GameObject wall = Scene.Wall(new Vector3(0, 0, 12), 4);
			Assert.False(shoots(new Vector3(0, 0, 20)));        // out of sight
			Assert.False(AircraftRouteDataBase.linearVisbility(hunter.transform.position, target.transform.position, hunter, target));
			// The blocking wall goes 50 units up, out of the line of sight, and the layer-12 wall
			// then takes its old place.
			wall.transform.position = new Vector3(0, 50, 12);
			GameObject radar = Scene.Wall(new Vector3(0, 0, 12), 4);
			radar.layer = 12;                                   // triggers and bullets do not hide it
			Assert.True(AircraftRouteDataBase.linearVisbility(hunter.transform.position, target.transform.position, hunter, target));
			Assert.True(shoots(new Vector3(0, 0, 20)));

			Func<BulletGeneral[]> bullets = () => UnityEngine.Object.FindObjectsOfType(typeof(BulletGeneral)).Cast<BulletGeneral>().ToArray();
			// Within 60 frames of the allowed shot, 1 to 3 bullets must exist, each between 0.01
			// and 3 degrees off straight ahead, so every one shows some spread.
			for (int f = 0; f < 60; f++) Engine.RunFrame();
			BulletGeneral[] burst = bullets();
			Assert.InRange(burst.Length, 1, 3);
			foreach (BulletGeneral b in burst)
				Assert.InRange(Vector3.Angle(Vector3.forward, b.transform.forward), 0.01f, 3f);
			// The long wait: no new shot before it ends, even with the target still in sight.
			for (int f = 0; f < 60; f++) Engine.RunFrame();
			// Only bullets outside the first burst are counted, so old bullets still flying don't
			// fail the check.
			Assert.Equal(0, bullets().Count(b => !burst.Contains(b)));
			target.transform.position = new Vector3(0, 0, 40);
			for (int f = 0; f < 150; f++) Engine.RunFrame();
			// With the target out of range again, no bullet may be left after 150 frames: no new
			// shot came, and the burst is gone.
			Assert.Empty(bullets());
		}

		[Fact]
		public void TriggersTraceTheirTeamRankTargetsAndHandThemOutAndTabCyclesThem()
		{
			ObjGameBase near = null, far = null, mate = null, away = null;
			Trigger radar = null;
			ShootToTargetSlot gun1 = null, gun2 = null;
			TargetSelector selector = null;
			Scene.Build(() =>
			{
				ObjGameBase hunter = Scene.Ship("hunter", Vector3.zero, 2);
				radar = Scene.Radar<Trigger>(hunter.gameObject, 60);
				radar.teamID_toTrace = 3;
				gun1 = Play.Make.Add<ShootToTargetSlot>(new GameObject("gun1"));
				gun2 = Play.Make.Add<ShootToTargetSlot>(new GameObject("gun2"));
				AutomaticTargetSelectorM sel = Play.Make.Add<AutomaticTargetSelectorM>(hunter.gameObject);
				sel.trigger = radar;
				sel.guidedMachines = new TargetMachine[] { gun1, gun2 };
				// The player's kind of selector, on a ship of team 3: it sees the two of team 2.
				ObjGameBase player = Scene.Ship("player", new Vector3(0, 0, -40), 3);
				selector = Play.Prefabs.Selector(new GameObject("selector"), 200, 1);
				selector.transform.parent = player.transform;
				selector.transform.localPosition = Vector3.zero;
				selector.owner = player;
				selector.source.teamID_toExclude = 3;
				near = Scene.Ship("near", new Vector3(0, 0, 10), 3);
				far = Scene.Ship("far", new Vector3(0, 0, 25), 3);
				mate = Scene.Ship("mate", new Vector3(5, 0, 5), 2);
				away = Scene.Ship("away", new Vector3(0, 0, 100), 3);
			});
			// Five frames give the radar time to trace ships and the selector time to hand them
			// out.
			for (int f = 0; f < 5; f++) Engine.RunFrame();

			// away (100 units off) and mate (team 2) must be left out of the traced ships.
			Assert.Equal(new[] { "far", "near" }, radar.tracedObj.Keys.Select(c => c.name).OrderBy(x => x).ToArray());
			// Each gun gets a different traced ship.
			Assert.Equal(new[] { "far", "near" }, new[] { gun1.target.name, gun2.target.name }.OrderBy(x => x).ToArray());

			Transform eye = radar.transform;
			// Seen from the radar, the nearer ship scores higher; seen from away's own transform,
			// near scores -1.
			Assert.True(TriggerPriority.calculateTargetValue(near.cgb, eye) > TriggerPriority.calculateTargetValue(far.cgb, eye));
			Assert.Equal(-1, TriggerPriority.calculateTargetValue(near.cgb, away.transform));
			var byDistance = new TargetList { sortFunction = TriggerPriorityDistance.calculateTargetValueDistance };
			byDistance.Add(new System.Collections.Generic.KeyValuePair<ColliderGameBase, float>(away.cgb, 0));
			byDistance.Add(new System.Collections.Generic.KeyValuePair<ColliderGameBase, float>(near.cgb, 0));
			byDistance.calculateAndSort(eye);
			// Sorting by distance from the radar puts near (10 units) ahead of away (100 units).
			Assert.Same(near.cgb, byDistance[0].Key);

			// Tab: each press takes the next ship of the trigger, then starts again.
			var picked = new System.Collections.Generic.List<string>();
			for (int i = 0; i < 4; i++)
			{
				// The selector excludes team 3, so only the team-2 ships, hunter and mate, can be
				// picked: the first two presses give both in some order, and the next two repeat
				// that order.
				selector.selectTarget();
				picked.Add(selector.target.name);
			}
			Assert.Equal(new[] { "hunter", "mate" }, picked.Take(2).OrderBy(x => x).ToArray());
			Assert.Equal(picked.Take(2), picked.Skip(2));
		}

		[Fact]
		public void ATargetInSightAndInTheConeLocksAfterTheLockTimeAndItsMarkerShowsIt()
		{
			ObjGameBase enemy = null;
			TargetSelector selector = null;
			TargetSelectionIndicator marker = null;
			GameObject wall = null;
			Scene.Build(() =>
			{
				GameObject cam = new GameObject("Main Camera");
				cam.transform.position = new Vector3(0, 3, -10);
				cam.AddComponent(typeof(Camera));
				ObjGameBase player = Scene.Ship("player", Vector3.zero, 3);
				selector = Play.Prefabs.Selector(new GameObject("selector"), 60, 1);
				selector.transform.parent = player.transform;
				selector.transform.localPosition = Vector3.zero;
				selector.owner = player;
				marker = Play.Prefabs.TargetMarkerObject("marker", Play.Make.Skin());
				marker.selector = selector;
				enemy = Scene.Ship("enemy", new Vector3(0, 0, 20), 2);
				wall = Scene.Wall(new Vector3(0, 50, 10), 4);
			});
			Engine.RunFrame();
			// The target is set by hand after the first frame, so the lock time counts from here.
			selector.cgbTarget = enemy.cgb;
			Func<int, string> after = frames =>
			{
				for (int f = 0; f < frames; f++) Engine.RunFrame();
				return (selector.isTargetLocked ? "locked" : "free") + " " + marker.targetIndicator.name;
			};
			// Not locked after 20 frames but locked after 60, so the lock time lies between 20 and
			// 60 frames.
			Assert.Equal("free targetting", after(20));
			// The marker text is distance, then energy: the enemy is 20 units ahead.
			Assert.Equal("20 - 40", marker.textInfo.gui.text);
			Assert.Equal("locked locked", after(40));
			enemy.transform.position = new Vector3(20, 0, 10);   // out of the cone: the lock time starts again
			Assert.Equal("free targetting", after(5));
			enemy.transform.position = new Vector3(0, 0, 20);
			// 40 frames back in the cone are not enough but 55 are, so the lock time restarted
			// when the target left the cone.
			Assert.Equal("free targetting", after(40));
			Assert.Equal("locked locked", after(15));
			wall.transform.position = new Vector3(0, 0, 10);      // out of sight
			// A wall between the two drops the lock within 2 frames.
			Assert.Equal("free targetting", after(2));
		}
	}
}
