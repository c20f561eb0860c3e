/*
 * Runs the Intro scene in a separate play process through PlayRun, with scripted clicks at given
 * frames. Each test then checks the screen transcript, the prefs written and the scene the run
 * moves to. Prefs writes a fresh temporary prefs file, so each run starts from stored values the
 * test chooses.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Game.Tests
{
	public class IntroTests
	{
		static string Prefs(string text)
		{
			// A GUID in the name keeps the files of separate runs apart.
			string file = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");
			File.WriteAllText(file, text);
			return file;
		}

		[Fact]
		public void MediumThenAReachedLevelStartsFightTestAtThatLevel()
		{
			// With level=2 stored, levels up to Level 3 are open and Level 4 shows in brackets.
			var run = PlayRun.Start("Intro", 150, Prefs("level=2\n"), PlayRun.At("5:click:Medium", "12:click:Level 3"));
			Assert.True(run.Has("| Level 3 | (Level 4) |"), run.ToString());
			Assert.True(run.Has("| Low | > Medium < | High |"), run.ToString());
			Assert.True(run.Has("prefs: scenario=1"), run.ToString());
			int fight = run.FrameOf("scene: fightTest");
			Assert.True(run.Lines.Contains(fight + " scene: fightTest"), run.ToString());
			// Searching for Level 3 from the frame of the scene switch ties the chosen level to
			// the fight scene.
			Assert.True(run.FrameOf("Level 3", fight) > fight, run.ToString());
			Assert.Contains("scenario=1", File.ReadAllText(run.PrefsFile));
			Assert.Empty(run.Errors);
		}

		[Fact]
		public void TheStoredDifficultyShowsInANewRunAndADisabledLevelChangesNothing()
		{
			var first = PlayRun.Start("Intro", 20, Prefs("level=2\n"), PlayRun.At("5:click:High"));
			Assert.True(first.Has("prefs: scenario=2"), first.ToString());

			// Reusing the first run's prefs file carries the High choice into the new run, where
			// it shows from frame 1.
			var again = PlayRun.Start("Intro", 60, first.PrefsFile, PlayRun.At("5:click:Level 4"));
			Assert.True(again.FrameOf("| Low | Medium | > High < |") == 1, again.ToString());
			Assert.False(again.Has("scene: fight"), again.ToString());
			Assert.False(again.Has("prefs:"), again.ToString());
			Assert.Empty(again.Errors);
			Assert.True(again.Lines.Last(l => l.Contains("screen:")).Contains("> High < | Levels | Level 1 | Level 2 | Level 3 | (Level 4)"), again.ToString());
		}
	}
}
