// race: the race through gates. The object named Controller (with gameInfo/info, doors and
// CountDown under it), the player's aircraft and three rivals, the route renderers and mini map,
// the direction indicators, the arrow, the prefabs it instantiates, and the arena's BoundsGraph.
using UnityEngine;

namespace Play
{
	public static class RaceScene
	{
		public static void Build()
		{
			Common common = CommonScene.Build();
			GUISkin skin = common.Skin;

			UnityEngine.Random.seed = 21;
			Arena arena = LevelToolsScene.CreateArena("Arena", Vector3.zero, new Vector3(240, 100, 240), 20f);
			LevelToolsScene.GenerateQuietly(arena, false);

			var p = new FightPrefabs();
			p.EnemyMat = Make.Mat("racer", Color.red);
			p.ContactSparcle = Prefabs.Effect("ContactSparcle");
			p.Explosion = Prefabs.Explosion();

			CommonScene.Mouse();

			// The racers come before the Controller, which moves them to the start once their own
			// Start has run; they wait in the first free region.
			var racers = new AirCraftRouteToDest[4];
			Vector3 wait = arena.Graph.nodes[0].b.center;
			for (int i = 0; i < racers.Length; i++)
			{
				GameObject go = Make.Obj(i == 0 ? "Player" : "Rival" + i, null, wait + new Vector3(0, 0, 2 * i));
				racers[i] = Prefabs.Flyer(go, false, p, 38, false);
				// A racer is a player's aircraft on the network: its view sends its position and speed.
				Make.Add<NetworkAllignPos>(go);
				ObjGameBase gb = go.GetComponent<ObjGameBase>();
				gb.teamID = 0;
				gb.energy = 100;
			}

			GameObject ctlGo = Make.Obj("Controller");
			Controller ctl = Make.Add<Controller>(ctlGo);
			ctl.bg = arena.Graph;
			ctl.aircrafts = racers;
			ctl.startPositions = new Vector3[] { new Vector3(0, 0, 0), new Vector3(-10, 0, -6), new Vector3(10, 0, -6), new Vector3(0, 8, -10) };
			ctl.seed = 3;
			ctl.toPrintRoute = false;
			ctl.cubePrefabr = arena.Level.obsPrefabr;
			ctl.trasparentAircraftMat = Make.Mat("transparentAircraft", new Color(1, 1, 1, 0.3f));
			Make.Label("info", Make.Obj("gameInfo", ctlGo.transform).transform, "Position:", 10, 10, skin);
			Make.Obj("doors", ctlGo.transform);

			GameObject cd = Make.Obj("CountDown", ctlGo.transform);
			CountDown count = Make.Add<CountDown>(cd);
			count.images = new Texture2D[] { Make.Tex("3", 16, 16), Make.Tex("2", 16, 16), Make.Tex("1", 16, 16) };
			count.audioSource = Make.Add<AudioSource>(cd);
			count.countDouwnClip = Make.Sound("countDown");
			count.countDouwnLastClip = Make.Sound("countDownLast");

			using (Engine.PrefabScope())
			{
				ctl.doorPrefabr = Door();
				ctl.endIndicator = Make.Box("EndIndicator", null, Vector3.zero, new Vector3(2, 2, 0.5f), Make.Mat("end", Color.yellow)).transform;
				ctl.screenObj2dInfoPrefabr = ScreenInfo(skin);
			}

			GameObject crossing = Make.Obj("DoorCrossingEffect");
			Make.Particles(crossing);
			ctl.doorCrossingEffect = crossing.transform;
			GameObject speed = Make.Obj("ParticleSpeed");
			Make.Particles(speed);
			ctl.particleSpeed = speed.transform;
			ctl.particleSpeedDistance = 6;

			GameObject route = Make.Obj("RouteRenderer");
			Make.Add<CustomLineRenderer>(route);
			Make.Add<MeshRenderer>(route);
			ctl.routeRenderer = Make.Add<RouteRenderer>(route);
			GameObject map = Make.Obj("RouteIndicator2");
			ctl.routeIndicator2 = Make.Add<CustomLineRenderer>(map);
			Make.Add<MeshRenderer>(map);
			ctl.routeIndicator2_background = Make.Box("RouteIndicator2_background", null, Vector3.zero, new Vector3(6, 4, 0.1f), Make.Mat("mapBackground", new Color(0, 0, 0, 0.5f))).transform;

			ctl.dirIndicator1 = Indicator("DirIndicator1", common.Camera.transform, "nextGate");
			ctl.dirIndicator2 = Indicator("DirIndicator2", common.Camera.transform, "gateAfter");
			GameObject arrow = Make.Box("ArrowIndicator", null, Vector3.zero, new Vector3(0.3f, 0.3f, 1.5f), Make.Mat("arrow", Color.green));
			ctl.arrowInd = Make.Add<ArrowIndicator>(arrow);
			ctl.arrowInd.relativePos = new Vector3(0, 2.5f, 8);

			CommonScene.Follow(common, racers[0].transform);
		}

		/// <summary>A gate: a flat square facing its local z, which the Controller stretches to fit
		/// the opening between two regions.</summary>
		static Transform Door()
		{
			GameObject door = Make.Box("Door", null, Vector3.zero, Vector3.one, Make.Mat("door", Color.grey));
			Mesh flat = Mesh.Cube();
			Vector3[] v = flat.vertices;
			for (int i = 0; i < v.Length; i++) v[i].z = 0;
			flat.vertices = v;
			flat.name = "Gate";
			door.GetComponent<MeshFilter>().mesh = flat;
			return door.transform;
		}

		static TargetIndicator Indicator(string name, Transform camera, string texture)
		{
			TargetIndicator t = Make.Add<TargetIndicator>(Make.Obj(name));
			t.mainTransform = camera;
			t.useDestination = true;
			t.indicator = Make.Tex(texture, 24, 24);
			t.maxDegree = 30;
			t.movementSpeed = 10;
			return t;
		}

		/// <summary>The on-screen label that follows a rival ("Ship n. 1").</summary>
		static Transform ScreenInfo(GUISkin skin)
		{
			GameObject go = Make.Obj("ScreenInfo");
			GUIAElement0 gui = Make.Add<GUIAElement0>(go);
			gui.skin = skin;
			gui.color = Color.white;
			gui.width = 100;
			gui.height = 20;
			ObjBoundSceenInfo2d info = Make.Add<ObjBoundSceenInfo2d>(go);
			info.gui = gui;
			info.positionSource = ObjBoundSceenInfo2d.PositionSource.PositionFromTransform;
			info.checkVisibility = ObjBoundSceenInfo2d.VisibilityChecksShow.VisCheckShowAlways;
			info.maxDistance = 300;
			info.maxAngle = 60;
			info.movementSpeed = 20;
			return go.transform;
		}
	}
}
