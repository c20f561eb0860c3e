/*
 * Runs the race scene through Scene.Load and Engine.RunFrame, then steers or places aircraft and
 * checks the Controller's state and the log text that Scene.Load returns. The log is what most
 * checks read: result messages, screen text, the countdown and the switch to the Intro scene are
 * all matched by substring. StartRace steps frames until the race is playing; Cross and Put move
 * an aircraft by calling Place, which also zeroes its velocity. Input queues a GuiHost event for
 * the next frame, so a scripted key only acts after a later RunFrame. The seed check resets
 * Controller.seedExternal in a finally block, so loads after it are not held to the changed seed.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class RaceTests
	{
		/// <summary>
		/// The exact result texts; the checks look for them between "| " and " |" in the log.
		/// </summary>
		const string Won = "Congratulation ! You are the first one.", Lost = "Sorry you loose";

		/// <summary>The race scene of play, from its count down to its result: the player holds the throttle and
		/// keeps the nose on the middle of the next gate's opening, or while an obstacle stands in the way, on the
		/// middle of the space before it (the scene's mouse range turns the aircraft too slowly for a scripted mouse
		/// to fly the course; obstacles stop aircraft), the rivals fly it on their own, then Ok on the message loads
		/// the intro.</summary>
		[Fact]
		public void TheCountDownThenTheRaceThroughTheGatesThenItsResultThenTheIntro()
		{
			StringWriter log = Scene.Load("race");
			Engine.RunFrame();
			Controller c = Controller.c;
			// Gate positions from the first load, used again at the end to compare courses built
			// from the same seed and from another seed.
			Vector3[] course = c.doors.Select(d => d.position).ToArray();
			Transform player = c.aircrafts[0].transform;
			Assert.True(Vector3.Angle(player.forward, course[0] - player.position) < 1, "the player does not face the first gate");
			foreach (AirCraftRouteToDest a in c.aircrafts)
				Assert.True(Vector3.Angle(a.transform.forward, player.forward) < 1, a.name + " does not face the first gate");

			// Each flag guards a one-time step: throttle and released each send their key once,
			// sampled and aimed each run their block of checks once, and ok sends the click once.
			bool throttle = false, released = false, sampled = false, aimed = false, ok = false;
			// at10 is the loop frame when gate 10 was sampled; leg is the route index whose region
			// centre the player has already come near.
			int at10 = 0, leg = -1;
			// After the result, the game waits on the wall clock: as many frames as that takes.
			for (int f = 0; (f < 9000 || ok && f < 60000) && !(ok && f % 20 == 0 && log.ToString().Contains("scene: Intro")); f++)
			{
				// The player's next route index, or -1 while the Controller lacks its route
				// indices or its distance indicator.
				int next = c.old_indexInRoutePath == null || c.distanceIndicator == null ? -1 : c.old_indexInRoutePath[0];
				if (next >= 0 && BaseController.c.status == GameStatusEnum.gamePlaying)
				{
					if (!throttle) Input("key-down:UpArrow");
					throttle = true;
					if (next < c.endIdx)
					{
						BoundsGraph.FindRoute route = c.aircrafts[0].routeToDestActual;
						Vector3 aim = route.path[next].intersection.center, middle = route.path[next].start.b.center;
						// Within 3 units of the middle of the region before the gate, that gate is
						// marked as reached, so the obstacle test below is skipped and the nose
						// goes straight to the opening.
						if (Vector3.Distance(player.position, middle) < 3) leg = next;
						RaycastHit hit;
						// A 1.5-unit sphere swept toward the opening, on the Obstacle layer only;
						// a hit means the straight path is blocked, so the aim falls back to the
						// region's middle.
						if (next != leg && Physics.SphereCast(player.position, 1.5f, aim - player.position, out hit, Vector3.Distance(aim, player.position), 1 << Play.Layers.Obstacle))
							aim = middle;
						player.LookAt(aim);
					}
					else if (!released) { Input("key-up:UpArrow"); released = true; }
				}
				// Reading the whole log is costly, so it is only checked every 20 frames and only
				// after the last gate.
				if (next >= c.endIdx && !ok && f % 20 == 0 && (log.ToString().Contains("| " + Won + " |") || log.ToString().Contains("| " + Lost + " |")))
				{
					Input("click:Ok");
					ok = true;
				}
				// Runs 20 frames after sampling, and only while gate 10 is still the incoming
				// gate; otherwise aimed stays false.
				if (sampled && !aimed && c.incomingDoorIdx == 10 && f == at10 + 20)
				{
					// The arrow turns a tenth of the way a frame: after 20 frames it points at the next gate.
					aimed = true;
					Transform arrow = c.arrowInd.transform;
					Vector3 aim = c.arrowInd.targetPosition;
					Bounds gate = c.aircrafts[0].routeToDestActual.path[10].intersection;
					gate.Expand(0.01f);
					Assert.True(gate.Contains(aim), "the arrow's target is not in the opening of the next gate");
					Assert.True(Vector3.Angle(arrow.forward, aim - arrow.position) < 20, "the arrow does not point at the next gate");
				}
				// The first frame on which the player's next index and the Controller's incoming
				// gate are both 10.
				if (!sampled && next == 10 && c.incomingDoorIdx == 10)
				{
					sampled = true;
					at10 = f;
					Assert.Equal(Color.green, c.doors[10].renderer.material.GetColor("_Emission"));
					Assert.Equal(Color.red, c.doors[11].renderer.material.GetColor("_Emission"));
					Assert.NotEqual(Color.green, c.doors[9].renderer.material.GetColor("_Emission"));
					Assert.Equal(course[10], c.dirIndicator1.destination);
					Assert.Equal(course[11], c.dirIndicator2.destination);
					// With 10 as the next gate, gates 4 and 16 are shown while 3 and 17 are
					// hidden.
					Assert.True(c.doors[4].gameObject.active && c.doors[16].gameObject.active && !c.doors[3].gameObject.active && !c.doors[17].gameObject.active);
					Vector3[] line = c.routeRenderer.lr.m_Points.Select(p => p.position).ToArray();
					Assert.Contains(course[10], line);
					Assert.Contains(course[15], line);
					// Each map point is a gate's offset from gate 10 scaled by 0.05; for example
					// point 2 is (course[12] - course[10]) * 0.05.
					for (int i = 0; i < 5; i++)
						Assert.Equal((course[10 + i] - course[10]) * 0.05f, c.routeIndicator2.m_Points[i].position);
				}
				Engine.RunFrame();
			}
			string text = log.ToString();
			Assert.True(sampled, "the player never reached gate 10: " + Tail(text));
			Assert.True(aimed, "the player passed gate 10 too soon");
			Assert.True(ok, "no result message: " + Tail(text));
			Assert.Contains("scene: Intro", text);
			Assert.DoesNotContain(" error: ", text);

			string[] lines = text.Split('\n');
			// FindIndex gives -1 for a missing line, so a missing countdown step fails the 0 <
			// three check.
			int three = Array.FindIndex(lines, l => l.Contains("| [3] |")), two = Array.FindIndex(lines, l => l.Contains("| [2] |"));
			int one = Array.FindIndex(lines, l => l.Contains("| [1] |")), playing = Array.FindIndex(lines, l => l.Contains("log: playing"));
			Assert.True(0 < three && three < two && two < one && one < playing, "the count down is not 3, 2, 1 then playing");
			Assert.Contains(lines, l => l.Contains("screen: Position: ") && l.Contains("\\nPenality: 0 |"));
			Assert.Contains(lines, l => l.Contains("| Ship n. 1 | Ship n. 2 | Ship n. 3"));
			Assert.Contains(lines, l => l.Contains("| " + (c.firstArrivedAircraft == 0 ? Won : Lost) + " |"));
			// Each rival must have reached at least half the gates by itself.
			for (int i = 1; i < c.aircrafts.Length; i++)
				Assert.True(c.old_indexInRoutePath[i] >= c.endIdx / 2, c.aircrafts[i].name + " crossed " + c.old_indexInRoutePath[i] + " gates");

			// The same seed makes the same course; another seed another.
			Scene.Load("race");
			Engine.RunFrame();
			Assert.Equal(course, Controller.c.doors.Select(d => d.position).ToArray());
			// seedExternal is static and outlives this test, so the finally block puts it back to
			// -1.
			try
			{
				Controller.seedExternal = Controller.c.seed + 1;
				Scene.Load("race");
				Engine.RunFrame();
				Assert.NotEqual(course, Controller.c.doors.Select(d => d.position).ToArray());
			}
			finally { Controller.seedExternal = -1; }
		}

		[Fact]
		public void ThePositionIsTheRankOfTheProgressAlongTheCourse()
		{
			Controller c = StartRace(out StringWriter log);
			// (region of the course, fraction of the way from the gate before it to the next gate)
			Put(c, 1, 3, 0.8f);
			Put(c, 0, 3, 0.3f);
			Put(c, 2, 2, 0.9f);
			Put(c, 3, 4, 0.1f);
			Engine.RunFrame();
			// By (region, fraction): aircraft 3 at (4, 0.1), aircraft 1 at (3, 0.8), the player at
			// (3, 0.3), aircraft 2 at (2, 0.9), so the player ranks 3.
			Assert.Equal("Position: 3\nPenality: 0", c.info.text);

			// At (3, 0.9) the player passes aircraft 1 and ranks 2.
			Put(c, 0, 3, 0.9f);
			Engine.RunFrame();
			Assert.Equal("Position: 2\nPenality: 0", c.info.text);

			// At region 5 the player is ahead of every rival.
			Put(c, 0, 5, 0.5f);
			Put(c, 3, 2, 0.5f);
			Engine.RunFrame();
			Assert.Equal("Position: 1\nPenality: 0", c.info.text);
			Assert.DoesNotContain(" error: ", log.ToString());
		}

		[Fact]
		public void EachAircraftPassesItsGatesByItsOwnMovementAndASkipCostsFiveSlowerSeconds()
		{
			Controller c = StartRace(out StringWriter log);
			AirCraftController2 player = c.aircrafts[0].aircraft.aircraftController;
			float speed = player.maxCartSpeed;

			// A rival crossing gate 0 only advances its own index.
			Cross(c, 2, 0);
			Assert.Equal(1, c.old_indexInRoutePath[2]);
			Assert.Equal(0, c.old_indexInRoutePath[0]);
			Cross(c, 0, 0);
			Assert.Equal(1, c.old_indexInRoutePath[0]);
			Assert.Equal(1, c.old_indexInRoutePath[2]);
			Assert.Equal(speed, player.maxCartSpeed);
			Assert.DoesNotContain("penaltie", log.ToString());

			// Going from gate 0 to gate 2 skips gate 1: the index becomes 3, top speed drops by 8
			// and 5 seconds of penalty start counting down during the crossing's frames.
			Cross(c, 0, 2);
			Assert.Equal(3, c.old_indexInRoutePath[0]);
			Assert.Equal(speed - 8, player.maxCartSpeed);
			Assert.InRange(Penalty(c), 4.8, 5);
			Assert.Contains("| --- 5 secs of penaltie! ---", log.ToString());

			// Skipping gates 3 and 4 adds another 5 seconds to what is left.
			Cross(c, 0, 5);
			Assert.Equal(6, c.old_indexInRoutePath[0]);
			Assert.InRange(Penalty(c), 9.5, 10);

			for (int i = 0; i < 500; i++) Engine.RunFrame();
			Assert.Equal(0, Penalty(c));
			Assert.Equal(speed, player.maxCartSpeed);
			Assert.DoesNotContain(" error: ", log.ToString());
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void ThePlayerWinsOnlyWhenFirstThroughTheLastGate(bool playerFirst)
		{
			Controller c = StartRace(out StringWriter log);
			if (!playerFirst)
			{
				// The rival crosses every gate first, so the player can only come in behind it.
				for (int k = 0; k < c.endIdx; k++) Cross(c, 1, k);
				Assert.True(c.aircrafts[1].indexInRoutePath >= c.endIdx, "the rival has not arrived");
			}
			for (int k = 0; k < c.endIdx; k++) Cross(c, 0, k);
			string message = playerFirst ? Won : Lost;
			// Steps frames in blocks of 50, checking the log between blocks, for up to 20000
			// frames.
			for (int f = 0; f < 20000 && !log.ToString().Contains("| " + message + " |"); f += 50)
				for (int i = 0; i < 50; i++) Engine.RunFrame();
			string text = log.ToString();
			Assert.Contains("| " + message + " |", text);
			Assert.DoesNotContain("| " + (playerFirst ? Lost : Won) + " |", text);
			Assert.DoesNotContain(" error: ", text);
		}

		[Fact]
		public void TheOptionsHideAndShowTheSpeedParticlesTheIndicatorsAndTheMap()
		{
			Controller c = StartRace(out StringWriter log);
			GameObject map = GameObject.Find("RouteIndicator2"), mapBack = c.routeIndicator2_background.gameObject;
			// The options are "0" or "1" strings in PlayerPrefs and take effect on the next frame.
			foreach (string key in new[] { "PARTICLES", "INDICATORS", "MAPPREVIEW" }) PlayerPrefs.SetString(key, "0");
			Engine.RunFrame();
			Assert.False(c.particleSpeed.gameObject.active || c.dirIndicator1.gameObject.active || c.dirIndicator2.gameObject.active || map.active || mapBack.active);
			PlayerPrefs.SetString("INDICATORS", "1");
			Engine.RunFrame();
			Assert.True(c.dirIndicator1.gameObject.active && c.dirIndicator2.gameObject.active);
			Assert.False(c.particleSpeed.gameObject.active || map.active);
			PlayerPrefs.SetString("PARTICLES", "1");
			PlayerPrefs.SetString("MAPPREVIEW", "1");
			Engine.RunFrame();
			Assert.True(c.particleSpeed.gameObject.active && map.active && mapBack.active);
			string[] lines = log.ToString().Split('\n');
			Assert.Contains(lines, l => l.Contains("screen: ") && !l.Contains("[nextGate]"));
			// The last screen line shows both gate markers once the indicators are back on.
			Assert.Contains("[nextGate] | [gateAfter]", lines.Last(l => l.Contains("screen: ")));
		}

		/// <summary>Loads the race and runs it until the Controller has handed out the input and the race is on.</summary>
		static Controller StartRace(out StringWriter log)
		{
			log = Scene.Load("race");
			// Waits up to 400 frames for the Controller, its distance indicator and the playing
			// status, then runs one frame more.
			for (int f = 0; f < 400 && !(Controller.c != null && Controller.c.distanceIndicator != null && BaseController.c.status == GameStatusEnum.gamePlaying); f++)
				Engine.RunFrame();
			Engine.RunFrame();
			Assert.Equal(GameStatusEnum.gamePlaying, BaseController.c.status);
			return Controller.c;
		}

		/// <summary>Moves aircraft i a unit a frame straight through gate k, from 3 units before it to 3 after.</summary>
		static void Cross(Controller c, int i, int k)
		{
			Transform gate = c.doors[k];
			Vector3 n = gate.forward;
			// n is flipped when needed so that it points from the region before the gate toward
			// the gate, the direction of travel.
			if (Vector3.Dot(n, gate.position - c.aircrafts[0].routeToDestActual.path[k].start.b.center) < 0) n = -n;
			// Seven frames, at s = -3 through 3, one unit apart along n.
			for (int s = -3; s <= 3; s++)
			{
				Place(c.aircrafts[i], gate.position + n * s, n);
				Engine.RunFrame();
			}
		}

		/// <summary>Puts aircraft i in the region before gate k, the fraction f of the way there from gate k-1.</summary>
		static void Put(Controller c, int i, int k, float f)
		{
			Vector3 p = Vector3.Lerp(c.doors[k - 1].position, c.doors[k].position, f);
			// The point is then moved a tenth of the way toward the centre of the region before
			// gate k.
			p = Vector3.Lerp(p, c.aircrafts[0].routeToDestActual.path[k].start.b.center, 0.1f);
			Place(c.aircrafts[i], p, c.doors[k].position - p);
		}

		static void Place(AirCraftRouteToDest a, Vector3 p, Vector3 dir)
		{
			a.transform.position = p;
			a.transform.rotation = Quaternion.LookRotation(dir);
			a.rigidbody.velocity = Vector3.zero;
		}

		/// <summary>
		/// The text after "Penality: " is parsed in the invariant culture, so '.' is read as the
		/// decimal point.
		/// </summary>
		static double Penalty(Controller c) { return double.Parse(c.info.text.Split("Penality: ")[1], System.Globalization.CultureInfo.InvariantCulture); }

		static void Input(string evt) { Engine.At(Engine.frame + 1, () => GuiHost.Apply(evt)); }

		/// <summary>
		/// The last ten lines of the log, for failure messages.
		/// </summary>
		static string Tail(string text) { return string.Join("\n", text.Split('\n').Reverse().Take(10).Reverse()); }
	}
}
