using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class ShootingLevelTests : IDisposable
	{
		// The intro sets the starting level for the fight scene that follows; other tests start at the first.
		public void Dispose() { ShootAreaController.startingLevel = 0; }

		[Fact]
		public void FightTest2ShowsTheHudThenLevelOnesNameStepsAndFirstEnemy()
		{
			var run = PlayRun.Start("fightTest2", 260, null, PlayRun.At("100:button-down:0"));
			Assert.True(run.Has("screen: Energy: 200\\nWeapon: Gun\\nAmmo: unlimited |"), run.ToString());
			int name = run.FrameOf("| Level 1");
			int steps = run.FrameOf("| Level 1 | Enemies at 1/4 of full speed | 1 Simple Airplane | 40 Seconds before next one");
			int enemy = run.FrameOf("[enemyIndicator]");
			Assert.True(name > 50 && steps > name && steps - name < 20, run.ToString());
			Assert.True(enemy > steps + 115 && enemy < steps + 135, run.ToString());
			Assert.False(run.Has("| 20 Seconds before next one"), run.ToString());
			Assert.Empty(run.Errors);
		}

		/// <summary>
		/// The player at an empty place of the graph; then what a spawn step makes at each starting level
		/// (the intro sets it): the magnetic effect first, the aircraft 2.5 s later with the effect on it,
		/// heavy when shielded, team 0 for a friend, its speed by level; from the fourth level on the site
		/// lock is checked.
		/// </summary>
		[Theory]
		[InlineData(0, ObjectToCreateType.NormalEnemyAirplan_noTarget, "Aircraft(Clone)", 1, 22 * 0.25f)]
		[InlineData(1, ObjectToCreateType.ShildedEnemyAirplane, "HeavyAircraft(Clone)", 1, 16 * 0.5f)]
		[InlineData(2, ObjectToCreateType.ShildedFriendAirplane_noTarget, "HeavyAircraft(Clone)", 0, 16 * 0.75f * 0.5f)]
		[InlineData(3, ObjectToCreateType.NormalEnemyAirplan, "Aircraft(Clone)", 1, 22 - 3f)]
		public void ASpawnStepMakesItsAircraftAfterTheEffectAtTheLevelsSpeed(int level, ObjectToCreateType type, string prefab, int team, float speed)
		{
			var log = Load(level);
			ShootAreaController sac = Scene.Find<ShootAreaController>();
			Transform air = sac.player;
			Assert.True(BoundsGraph.c.nodes.Any(n => n.b.Contains(air.position)) && air.position != BoundsGraph.c.nodes[0].b.center);

			sac.createObject(new EnemyCreationData("", type, 1, 0));
			Engine.RunFrame();
			MagneticPartEffect effect = Scene.Find<MagneticPartEffect>();
			RunUntil(() => Aircraft().Length > 1, 200);
			Assert.InRange(Time.time - effect.tm, 2.45f, 2.55f);

			AircraftCustomization made = Aircraft().Single(a => a.transform != air.parent);
			Assert.Equal(prefab, made.name);
			Assert.True(effect.transform.parent == made.transform);
			Assert.Equal(type.ToString().StartsWith("Shilded"), made.isShielded);
			Transform flyer = made.transform.Find("aircraft");
			Assert.Equal(team, flyer.GetComponent<ObjGameBase>().teamID);
			Assert.Equal(speed, flyer.GetComponent<AirCraftController2>().maxCartSpeed, 3);
			Assert.True((flyer.GetComponent<AirCraftRouteToDest>().target == air.GetComponent<ObjGameBase>()) == (type == ObjectToCreateType.NormalEnemyAirplan || type == ObjectToCreateType.ShildedEnemyAirplane));
			Assert.Equal(level > 2, log.ToString().Contains("ExternalEval: a script of"));
		}

		/// <summary>
		/// Level 2: its WaitForEnemyNumber step holds while an enemy is left; once none is, the level
		/// ends with "Well done!", "Prepare for next level", stores level 2 and starts it.
		/// </summary>
		[Fact]
		public void TheEnemyCountHoldsTheLevelThenItsEndStoresAndStartsTheNext()
		{
			var log = Load(1);
			RunUntil(() => ObjGameBase.playersPerTeam[1].Count == 2, 1300);
			Kill(1, 1);
			Run(250);
			Assert.DoesNotContain("Some energy", log.ToString());
			Kill(1, 1);
			Run(250);
			Assert.Contains("| Some energy", log.ToString());

			RunUntil(() => EnemyCreationDataSeq.currentLevel == 2, 1200, () => Kill(1, 9));
			string text = log.ToString();
			Assert.True(text.IndexOf("| Well done!") < text.IndexOf("| Prepare for next level"));
			Assert.True(text.IndexOf("| Prepare for next level") < text.IndexOf("prefs: level=2"));
			Assert.Equal(2, PlayerPrefs.GetInt("level", 0));
		}

		/// <summary>
		/// Level 7 after a 2 s pause: "Protect your friend", the friend (team 0), each enemy after it
		/// routed to it; won, the game goes on from level 1 and the stored level stays.
		/// </summary>
		[Fact]
		public void TheFriendsLevelRoutesEnemiesToTheFriendAndIsFollowedByTheFirst()
		{
			var log = Load(6);
			PlayerPrefs.SetInt("level", 6);
			int stored = log.ToString().Length, routed = 0;
			var seen = new System.Collections.Generic.HashSet<ObjGameBase>();
			RunUntil(() => EnemyCreationDataSeq.currentLevel == 0, 4000, delegate
			{
				foreach (ObjGameBase enemy in ObjGameBase.playersPerTeam[1].Keys.ToList())
				{
					if (!seen.Add(enemy)) continue;
					if (LevelData.help_target != null)
					{
						Assert.True(enemy.GetComponent<AirCraftRouteToDest>().target == LevelData.help_target.GetComponent<ObjGameBase>());
						routed++;
					}
					enemy.forceDestruction(DestructionType.normal);
				}
			});
			Assert.Equal(4, routed);
			Assert.True(ObjGameBase.playersPerTeam[0].Keys.Single() == Scene.Find<ShootAreaController>().player.GetComponent<ObjGameBase>());
			string text = log.ToString();
			int name = Frame(text, "| Level 7"), protect = Frame(text, "| Protect your friend");
			Assert.InRange(protect - name, 110, 125);
			Assert.Contains("| [friendIndicator]", text);
			Assert.Equal(6, PlayerPrefs.GetInt("level", 0));
			Assert.DoesNotContain("prefs: level", text.Substring(stored));
		}

		/// <summary>
		/// Defeat: the player shot down on level 1, or the friend destroyed on level 7 (then the player
		/// three seconds later): "Sorry you are dead", the HUD at 0, and the intro.
		/// </summary>
		[Theory]
		[InlineData(0)]
		[InlineData(6)]
		public void WithTeamZeroGoneThePlayerIsToldAndTheIntroLoads(int level)
		{
			var log = Load(level);
			if (level == 0)
			{
				Run(300);
				Kill(0, 1);
			}
			else
			{
				RunUntil(() => LevelData.help_target != null && LevelData.help_target.GetComponent<ObjGameBase>().energy > LevelData.initalEnergy, 2000);
				LevelData.help_target.GetComponent<ObjGameBase>().forceDestruction(DestructionType.normal);
				Run(140);
				Assert.Single(ObjGameBase.playersPerTeam[0]);
				Run(20);
				Assert.Empty(ObjGameBase.playersPerTeam[0]);
				Assert.Contains("| Sorry your fiend has been destryed", log.ToString());
			}
			RunUntil(() => UnityEngine.Object.FindObjectsOfType(typeof(IntroController)).Length > 0, 1200);
			string text = log.ToString();
			Assert.Matches(@"screen: Energy: 0\\n( \||\r?\n)", text);
			Assert.True(Frame(text, "| Sorry you are dead") > 0);
			Assert.DoesNotContain("| Level 2", text);
		}

		static StringWriter Load(int level)
		{
			ShootAreaController.startingLevel = level;
			var log = Scene.Load("fightTest2");
			Engine.RunFrame();
			return log;
		}

		static AircraftCustomization[] Aircraft()
		{
			return UnityEngine.Object.FindObjectsOfType(typeof(AircraftCustomization)).Cast<AircraftCustomization>().ToArray();
		}

		static void Kill(int team, int count)
		{
			foreach (ObjGameBase g in ObjGameBase.playersPerTeam[team].Keys.Take(count).ToList())
				g.forceDestruction(DestructionType.normal);
		}

		static void Run(int frames)
		{
			for (int i = 0; i < frames; i++) Engine.RunFrame();
		}

		static void RunUntil(Func<bool> done, int maxFrames, Action eachFrame = null)
		{
			for (int i = 0; i < maxFrames && !done(); i++)
			{
				Engine.RunFrame();
				if (eachFrame != null) eachFrame();
			}
			Assert.True(done(), "not reached in " + maxFrames + " frames");
		}

		static int Frame(string transcript, string text)
		{
			string line = transcript.Split('\n').FirstOrDefault(l => l.Contains(text));
			return line == null ? -1 : int.Parse(line.Split(' ')[0]);
		}
	}
}
