// Intro, the first scene: the difficulty buttons (ScSimple, ScMedium, ScHigh) and the level buttons
// 0 to 6 under Levels, read by the IntroController.
using UnityEngine;

namespace Play
{
	public static class IntroScene
	{
		public static void Build()
		{
			Common common = CommonScene.Build();
			GUISkin skin = common.Skin;
			GameObject intro = Make.Obj("IntroController");
			Make.Add<IntroController>(intro);
			Make.Label("Title", intro.transform, "Aircraft", 360, 40, skin);
			Make.Label("DifficultyTitle", intro.transform, "Difficulty", 100, 120, skin);
			Make.Button("ScSimple", null, "Low", 100, 160, skin);
			Make.Button("ScMedium", null, "Medium", 100, 200, skin);
			Make.Button("ScHigh", null, "High", 100, 240, skin);
			Make.Label("LevelsTitle", intro.transform, "Levels", 450, 120, skin);
			GameObject levels = Make.Obj("Levels");
			for (int i = 0; i < 7; i++)
				Make.Button(i.ToString(), levels.transform, "Level " + (i + 1), 450, 160 + 35 * i, skin);
		}
	}
}
