// The game's scenes in build order: LoadLevel by index counts from Intro = 0.
using UnityEngine;

namespace Play
{
	public static class Scenes
	{
		public static readonly string[] Names = { "Intro", "fightTest", "fightTest2", "fightTest3", "race", "levelTools" };

		/// <summary>
		/// Registers the scenes (AntiCopy loads the intro as "intro", so that name is registered too).
		/// </summary>
		public static void Register()
		{
			Engine.RegisterScene("Intro", IntroScene.Build);
			Engine.RegisterScene("fightTest", () => FightScene.Build("fightTest"));
			Engine.RegisterScene("fightTest2", () => FightScene.Build("fightTest2"));
			Engine.RegisterScene("fightTest3", () => FightScene.Build("fightTest3"));
			Engine.RegisterScene("race", RaceScene.Build);
			Engine.RegisterScene("levelTools", LevelToolsScene.Build);
			Engine.RegisterScene("intro", IntroScene.Build);
		}
	}
}
