// Tests of the pause menu, its options, sound, the message boxes and the floating messages (play's scenes).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Drives scenes either in a separate play process or in-process with Engine.RunFrame and
	/// scripted GuiHost input. Results are read from GUI element text, PlayerPrefs, Time.timeScale
	/// and the scene log.
	/// </summary>
	public class PauseMenuTests
	{
		[Fact]
		public void EscapePausesTheFightAndContinueResumesIt()
		{
			// Escape comes at frame 60 and a click on Continue at 100; the lines show the pause
			// starting at 60 and ending at 103, three frames after the click.
			var run = PlayRun.Start("fightTest", 130, null, PlayRun.At("60:key:Escape", "100:click:Continue"));
			Assert.Equal(60, run.FrameOf("screen: Continue | Options | Sound Off | Exit | Energy: "));
			Assert.Contains("60 log: True", run.Lines);
			Assert.Contains("103 log: False", run.Lines);
			// Starting the search at 61 skips the pause screen and finds the first unpaused one.
			Assert.Equal(103, run.FrameOf("screen: Energy: ", 61));
			Assert.Empty(run.Errors);
		}

		[Fact]
		public void WhilePausedNothingMovesEscapeAgainResumesAndExitLoadsTheIntro()
		{
			StringWriter log = Scene.Load("fightTest");
			// This is a static, so it is cleared to keep state from an earlier test in the same
			// process out of this one.
			StartStopTime.oldCoroutine = null;
			Frames(250);
			Input("key:Escape");
			Frames(30);
			Assert.True(EscScreen.instance.showing);
			Assert.Equal(0f, Time.timeScale);
			Dictionary<Rigidbody, Vector3> at = Bodies();
			Assert.Contains(at.Keys, b => b.name == "aircraft" && b.transform.parent.name != "Player");
			float time = Time.time;
			Frames(20);
			// With timeScale at 0, the game clock stands still over 20 frames and every body stays
			// where it was.
			Assert.Equal(time, Time.time);
			Assert.All(at, p => Assert.Equal(p.Value, p.Key.transform.position));

			Thread.Sleep(350);
			Input("key:Escape");
			Frames(30);
			Assert.False(EscScreen.instance.showing);
			Assert.False(BaseController.c.inPause);
			Assert.Equal(1f, Time.timeScale);
			// The p.Key check skips bodies destroyed in the meantime; at least one of the
			// remaining bodies has moved since the pause.
			Assert.Contains(at, p => p.Key && p.Value != p.Key.transform.position);

			Thread.Sleep(350);
			Input("key:Escape");
			Frames(25);
			Click("ExitButton");
			// Exit puts timeScale back to 1 as the Intro loads.
			Assert.Equal(1f, Time.timeScale);
			Assert.Contains(" scene: Intro", log.ToString());
		}

		[Fact]
		public void OptionTogglesStoreTheirValuesAndTheirReadersFollow()
		{
			Scene.Load("fightTest");
			StartStopTime.oldCoroutine = null;
			Frames(5);
			Input("key:Escape");
			Frames(3);
			Click("OptionButton");
			Assert.True(EscScreen.instance.showingOption);

			// No stored SHOWFOG: the fog is on, and the first click turns it off.
			Assert.True(RenderSettings.fog);
			Assert.Equal("On", Text("SHOWFOG"));
			Click("SHOWFOG");
			Assert.Equal("0", PlayerPrefs.GetString("SHOWFOG"));
			Assert.Equal("Off", Text("SHOWFOG"));
			Assert.False(RenderSettings.fog);
			Click("SHOWFOG");
			Assert.Equal("1", PlayerPrefs.GetString("SHOWFOG"));
			Assert.Equal("On", Text("SHOWFOG"));
			Assert.True(RenderSettings.fog);

			// The particle option is a pair of buttons, and the active one is wrapped in > and <.
			Assert.Equal(">On<", Text("PARTICLES_ON"));
			Click("PARTICLES_OFF");
			Assert.Equal("0", PlayerPrefs.GetString("PARTICLES"));
			// The stored value also lands in GUIOptions.storedValues under the same key.
			Assert.Equal("0", GUIOptions.storedValues["PARTICLES"]);
			Assert.Equal("On", Text("PARTICLES_ON"));
			Assert.Equal(">Off<", Text("PARTICLES_OFF"));

			// SOUNDS is read when the options close.
			Click("SOUNDS");
			Assert.Equal("0", PlayerPrefs.GetString("SOUNDS"));
			// The stored 0 does not switch sound off yet; that happens when OK closes the options.
			Assert.True(BaseController.c.soundActive);
			Click("okMessageBoxButton");
			Assert.False(EscScreen.instance.showingOption);
			Assert.True(EscScreen.instance.showing);
			Assert.False(EscScreen.instance.optionMenu.gameObject.active);
			Assert.False(BaseController.c.soundActive);
			// The pause menu's sound button now offers to turn sound back on.
			Assert.Equal("Sound On", Text("SoundOffButton"));
		}

		[Fact]
		public void SoundOffSilencesEverySourceAndSoundOnBringsThemBackWithThePitchFollowingSpeed()
		{
			Scene.Load("fightTest");
			StartStopTime.oldCoroutine = null;
			Frames(250);
			// Picks the first SpeedSound whose parent is not named Player.
			SpeedSound engine = Engine.SceneComponents<SpeedSound>().First(s => s.transform.parent.name != "Player");
			float speed = engine.GetComponent<Rigidbody>().velocity.magnitude;
			Assert.True(speed > 0);
			// Pitch runs from 0.5 at rest to 3 at maxSpeed and above; half of maxSpeed gives 0.5 +
			// 1.25 = 1.75.
			Assert.Equal(0.5f + 2.5f * Mathf.Clamp01(speed / engine.maxSpeed), engine.audio.pitch, 3);

			Input("key:Escape");
			Frames(3);
			Click("SoundOffButton");
			Assert.Equal("0", PlayerPrefs.GetString("SOUNDS"));
			Assert.False(EscScreen.instance.showing);
			List<AudioSource> sources = Engine.SceneComponents<AudioSource>();
			// Each source is either disabled or muted.
			Assert.All(sources, s => Assert.True(!s.enabled || s.mute));
			Assert.True(engine.audio.mute);
			// With sound off, doSound leaves the controller's clip unchanged.
			BaseController.doSound(BaseController.c.soundOperation2);
			Assert.NotEqual(BaseController.c.soundOperation2, BaseController.c.audio.clip);

			Thread.Sleep(350);
			Input("key:Escape");
			Frames(3);
			Assert.Equal("Sound On", Text("SoundOffButton"));
			Click("SoundOffButton");
			Assert.Equal("1", PlayerPrefs.GetString("SOUNDS"));
			// !s skips sources destroyed in the meantime; every remaining one is enabled again.
			Assert.All(sources, s => Assert.True(!s || s.enabled));
			Assert.False(engine.audio.mute);
			BaseController.doSound(BaseController.c.soundOperation2);
			Assert.Equal(BaseController.c.soundOperation2, BaseController.c.audio.clip);
			Assert.True(BaseController.c.audio.isPlaying);
		}

		[Fact]
		public void AMessageBoxPausesUntilOkOrEscapeClosesItAndIsTypedInWithItsSound()
		{
			Scene.Load("Intro");
			StartStopTime.oldCoroutine = null;
			Frames(3);
			MsgBox.showStatic("Ready", false, 0, false);
			Frames(25);
			// A shown message box stops game time.
			Assert.Equal(0f, Time.timeScale);
			Assert.Equal("Ready", Text("MsgBox/Message"));
			Click("okMessageBoxButton");
			Frames(25);
			Assert.False(MsgBox.instance.showing);
			Assert.False(MsgBox.instance.transform.Find("Message").gameObject.active);
			Assert.Equal(1f, Time.timeScale);
			Assert.False(BaseController.c.inPause);

			// With true as the second argument, the text is typed in with the writing clip, so
			// right after showing it is not yet complete.
			MsgBox.showStatic("Well done", true, 0, false);
			AudioSource sound = MsgBox.instance.GetComponent<AudioSource>();
			Frames(1);
			Assert.True(sound.isPlaying);
			Assert.Equal("writing", sound.clip.name);
			Assert.NotEqual("Well done", Text("MsgBox/Message"));
			// Runs up to 300 frames, each after 10 ms of real time, until the whole text shows.
			for (int i = 0; i < 300 && Text("MsgBox/Message") != "Well done"; i++)
			{
				Thread.Sleep(10);
				Frames(1);
			}
			Assert.Equal("Well done", Text("MsgBox/Message"));
			Input("key:Escape");
			Frames(25);
			Assert.False(MsgBox.instance.showing);
			// Escape closes the box without opening the pause menu.
			Assert.False(EscScreen.instance.showing);
			Assert.Equal(1f, Time.timeScale);
		}

		[Fact]
		public void ConfirmOkAndNoCallTheirOwnCallbacks()
		{
			Scene.Load("Intro");
			StartStopTime.oldCoroutine = null;
			Frames(3);
			int ok = 0, no = 0;
			// ok and no count the calls to each callback.
			Confirm.showStatic("Play the original?", () => ok++, () => no++);
			Frames(25);
			Assert.Equal(0f, Time.timeScale);
			Click("noMessageBoxButton");
			Frames(25);
			Assert.True(no > 0);
			Assert.Equal(0, ok);
			Assert.False(Confirm.instance.showing);

			no = 0;
			Confirm.showStatic("Play the original?", () => ok++, () => no++);
			Frames(25);
			// The path under Confirm picks this dialog's OK button by name.
			Click("Confirm/okMessageBoxButton");
			Frames(25);
			Assert.True(ok > 0);
			Assert.Equal(0, no);
			Assert.Equal(1f, Time.timeScale);
		}

		[Fact]
		public void TheSameFloatingMessageWithinASecondShowsOnceAndEachRisesOffTheScreen()
		{
			StringWriter log = Scene.Load("Intro");
			// Reset so that a message from an earlier test does not count as a repeat.
			InPlayMovingUpInfo.lastMsg = null;
			Frames(3);
			InPlayMovingUpInfo.showMovingUpInfo("Weapon not active", false);
			Frames(40);
			InPlayMovingUpInfo.showMovingUpInfo("Weapon not active", false);
			Frames(40);
			InPlayMovingUpInfo.showMovingUpInfo("Weapon not active", false);
			// Calls at frames 0, 40 and 80 count as repeats, so only one message exists.
			Assert.Single(Messages("Weapon not active"));
			Frames(60);
			InPlayMovingUpInfo.showMovingUpInfo("Weapon not active", false);
			// After 60 more frames the same text counts as new and a second message appears; a
			// different text is handled on its own.
			Assert.Equal(2, Messages("Weapon not active").Count());
			InPlayMovingUpInfo.showMovingUpInfo("Laser active", false);
			Assert.Single(Messages("Laser active"));

			// After 700 frames both messages have risen away, and the last screen line no longer
			// lists them.
			Frames(700);
			Assert.Empty(Messages("Weapon not active"));
			Assert.Empty(Messages("Laser active"));
			string[] screens = log.ToString().Split('\n').Where(l => l.Contains(" screen: ")).ToArray();
			Assert.Contains(screens, l => l.Contains("| Weapon not active"));
			Assert.DoesNotContain("Weapon not active", screens.Last());
		}

		static void Frames(int n)
		{
			for (int i = 0; i < n; i++)
				Engine.RunFrame();
		}

		// One scripted input at the start of the next frame, which runs.
		static void Input(string evt)
		{
			Engine.At(Engine.frame + 1, () => GuiHost.Apply(evt));
			Engine.RunFrame();
		}

		// A click on the centre of the named GUI element, then the frames that it takes to act.
		static void Click(string name)
		{
			GUIAElement e = GameObject.Find(name).GetComponent<GUIAElement>();
			Input("click:" + (e.position.x + 5) + "," + (e.position.y + 5));
			Frames(3);
		}

		static string Text(string name)
		{
			return GameObject.Find(name).GetComponent<GUIAElement>().text;
		}

		static Dictionary<Rigidbody, Vector3> Bodies()
		{
			// Takes a snapshot of every rigidbody's position, keyed by the body, to compare with
			// after more frames run.
			return Engine.SceneComponents<Rigidbody>().ToDictionary(b => b, b => b.transform.position);
		}

		static IEnumerable<InPlayMovingUpInfo> Messages(string text)
		{
			// Returns the live floating messages whose text matches exactly.
			return Engine.SceneComponents<InPlayMovingUpInfo>().Where(m => m.text == text);
		}
	}
}
