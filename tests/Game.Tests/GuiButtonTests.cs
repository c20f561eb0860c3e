// Tests of the GUI buttons every menu rests on (play's Intro scene) and of the player loop's scaled-time waits.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class GuiButtonTests
	{
		[Fact]
		public void AClickOnAButtonsTextPressesItForOneFrameAndNotWhenTheButtonIsDisabled()
		{
			StringWriter log = Scene.Load("Intro");
			Engine.RunFrame();
			Engine.RunFrame();

			Assert.Equal(new[] { "ScMedium" }, PressedAfterClick("Medium").Where(p => p != ""));
			// Level 2 is locked (no level stored): its click must not press "1", which would load a level.
			Assert.DoesNotContain(PressedAfterClick("Level 2"), p => p != "");

			string[] lines = log.ToString().Split('\n');
			Assert.DoesNotContain(lines, l => l.Contains(" error: ") || l.Contains(" scene: fight"));
			Assert.Contains("Low | > Medium < | High | Levels | Level 1 | (Level 2)", lines.Last(l => l.Contains(" screen: ")));
		}

		// GUIAElement.pressedButton after each of the 5 frames that follow a click at the start of the first.
		static List<string> PressedAfterClick(string text)
		{
			Engine.At(Engine.frame + 1, () => GuiHost.Apply("click:" + text));
			var pressed = new List<string>();
			for (int i = 0; i < 5; i++)
			{
				Engine.RunFrame();
				pressed.Add(GUIAElement.pressedButton);
			}
			return pressed;
		}

		class PlainStart : MonoBehaviour
		{
			public int woke = -1;
			void Start() { woke = 0; }
		}

		// Hides the base Start, as several of the game's scripts do.
		class WaitingStart : PlainStart
		{
			IEnumerator Start()
			{
				yield return new WaitForSeconds(0.1f);
				woke = Engine.frame;
			}
		}

		[Fact]
		public void TheDerivedIEnumeratorStartWaitsOnScaledGameTimeAndNotWhileTimeScaleIsZero()
		{
			Engine.Reset();
			Engine.Out = new StringWriter();
			Engine.RegisterScene("wait", () => new GameObject("w").AddComponent(typeof(WaitingStart)));
			Engine.Load("wait");
			WaitingStart w = Scene.Find<WaitingStart>();

			Engine.RunFrame();   // frame 1 (game time 0.02): Start begins the 0.1 s wait
			Time.timeScale = 0;
			for (int i = 0; i < 10; i++) Engine.RunFrame();
			Assert.Equal(-1, w.woke);
			Time.timeScale = 0.5f;   // 0.01 s a frame: 10 more frames
			for (int i = 0; i < 12; i++) Engine.RunFrame();
			Assert.Equal(21, w.woke);
		}
	}
}
