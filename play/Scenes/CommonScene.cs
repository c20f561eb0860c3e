// What every game scene holds: the BaseController (the NetworkBase), the GUI root, the message box,
// the pause menu with its options, and the main camera.
using UnityEngine;

namespace Play
{
	public class Common
	{
		public NetworkBase Base;
		public GUISkin Skin;
		public Camera Camera;
	}

	public static class CommonScene
	{
		public static Common Build()
		{
			var c = new Common();
			c.Skin = Make.Skin();

			// The BaseController object is the scene's NetworkBase, the first to wake.
			GameObject baseGo = Make.Obj("BaseController");
			NetworkBase nb = Make.Add<NetworkBase>(baseGo);
			Make.Add<AudioSource>(baseGo);
			nb.status = GameStatusEnum.gameConfiguration;
			nb.soundActive = true;
			nb.toLockCursor = true;
			nb.connectionType = PlaySettings.Connection;
			nb.ipAddress = PlaySettings.Ip;
			nb.listenPort = PlaySettings.Port;
			nb.maxConnections = 4;
			nb.playerName = "Player";
			Transform keyboard = Prefabs.Keyboard();
			nb.playerKeyboard = new Transform[] { keyboard };
			nb.writingSound = Make.Sound("writing");
			nb.newButtonSound = Make.Sound("newButton");
			nb.soundOperation1 = Make.Sound("operation1");
			nb.soundOperation2 = Make.Sound("operation2");
			nb.soundOperation3 = Make.Sound("operation3");
			nb.font = new Font { name = "GameFont" };
			nb.gameControl = Prefabs.GameControl(keyboard);
			nb.movingUpInfoPrefabr = Prefabs.MovingUpInfo(c.Skin);
			c.Base = nb;

			Make.Add<GUIAlementSK>(Make.Obj("GUIAlementSK"));
			MessageBox(c.Skin);
			ConfirmBox(c.Skin);
			PauseMenu(c.Skin);

			GameObject cam = Make.Obj("Main Camera", null, new Vector3(0, 10, -20));
			c.Camera = Make.Add<Camera>(cam);
			Make.Add<AudioSource>(cam);
			return c;
		}

		/// <summary>The mouse control that steers the player's aircraft, with its crosshair.</summary>
		public static MouseControl Mouse()
		{
			MouseControl mouse = Make.Add<MouseControl>(Make.Obj("MouseControl"));
			mouse.sensitivity = new Vector2(1, 1);
			mouse.maxSpeed = new Vector2(400, 400);
			mouse.range = new Vector2(20, 20);
			mouse.mouseIndicator = Make.Tex("crosshair", 16, 16);
			return mouse;
		}

		/// <summary>Makes the main camera follow target from behind and above.</summary>
		public static SmootheFollow2 Follow(Common c, Transform target)
		{
			SmootheFollow2 follow = Make.Add<SmootheFollow2>(c.Camera.gameObject);
			follow.target = target;
			follow.heightDistance = 2;
			follow.minRadiusDistance = 6;
			follow.maxRadiusDistance = 10;
			follow.heightDamping = 2;
			follow.radiusDamping = 3;
			return follow;
		}

		// The message box: its text and ok button show only while a message is up.
		static void MessageBox(GUISkin skin)
		{
			GameObject box = Make.Obj("MsgBox");
			Make.Add<MsgBox>(box);
			Make.Add<AudioSource>(box);
			Make.Label("Message", box.transform, "", 250, 200, skin).gameObject.active = false;
			Make.Button("okMessageBoxButton", box.transform, "Ok", 380, 260, skin).gameObject.active = false;
		}

		// The confirm dialog: its text and Ok / No buttons show only while a question is up.
		static void ConfirmBox(GUISkin skin)
		{
			GameObject box = Make.Obj("Confirm");
			Make.Add<Confirm>(box);
			Make.Label("Message", box.transform, "", 250, 200, skin).gameObject.active = false;
			Make.Button("okMessageBoxButton", box.transform, "Ok", 340, 260, skin).gameObject.active = false;
			Make.Button("noMessageBoxButton", box.transform, "No", 420, 260, skin).gameObject.active = false;
		}

		// The pause menu (Escape) and the options menu it opens.
		static void PauseMenu(GUISkin skin)
		{
			GameObject options = Make.Obj("OptionMenu");
			Make.Label("OptionsTitle", options.transform, "Options", 350, 100, skin);
			BoolOption(options.transform, "SOUNDS", "Sounds", 140, skin);
			BoolOption(options.transform, "SHOWFOG", "Fog", 170, skin);
			ChoiceOption(options.transform, "PARTICLES", "Particles", 200, skin);
			ChoiceOption(options.transform, "INDICATORS", "Indicators", 230, skin);
			ChoiceOption(options.transform, "MAPPREVIEW", "Map preview", 260, skin);
			Make.Button("okMessageBoxButton", options.transform, "Back", 370, 310, skin);
			options.SetActiveRecursively(false);

			GameObject esc = Make.Obj("EscScreen");
			EscScreen screen = Make.Add<EscScreen>(esc);
			screen.optionMenu = options.transform;
			Make.Button("ContinueButton", esc.transform, "Continue", 360, 150, skin);
			Make.Button("OptionButton", esc.transform, "Options", 360, 190, skin);
			Make.Button("SoundOffButton", esc.transform, "Sound Off", 360, 230, skin);
			Make.Button("ExitButton", esc.transform, "Exit", 360, 270, skin);
		}

		// An On/Off button that keeps a "1"/"0" PlayerPrefs value under its own name.
		static void BoolOption(Transform parent, string key, string title, float y, GUISkin skin)
		{
			Make.Label(key + "_label", parent, title, 250, y, skin);
			GUIAElement b = Make.Button(key, parent, PlayerPrefs.GetString(key, "1") == "0" ? "Off" : "On", 420, y, skin);
			Make.Add<GUIAStandardButton>(b.gameObject).behaviour = GUIAStandardButton.GUIAStandardButton_behaviour.boolOption;
		}

		// A choice between On ("1") and Off ("0") kept in PlayerPrefs under key.
		static void ChoiceOption(Transform parent, string key, string title, float y, GUISkin skin)
		{
			GameObject go = Make.Obj(key, parent);
			Make.Label(key + "_label", go.transform, title, 250, y, skin);
			GUIOptions o = Make.Add<GUIOptions>(go);
			o.preferenceName = key;
			o.initialValue = "1";
			o.values = new GUIOptionValue[] {
				new GUIOptionValue { element = Make.Button(key + "_ON", go.transform, "On", 420, y, skin), val = "1" },
				new GUIOptionValue { element = Make.Button(key + "_OFF", go.transform, "Off", 480, y, skin), val = "0" },
			};
		}
	}
}
