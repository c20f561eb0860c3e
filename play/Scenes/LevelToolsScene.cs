// levelTools: what the editor's level tools did, and the arena builder the game scenes share:
// a random cube level (RandomLevel), its bounds graph with the volume check, and the next-hop table
// of BoundsGraphPathArc.
using System;
using System.IO;
using UnityEngine;

namespace Play
{
	public class Arena
	{
		public RandomLevel Level;
		public BoundsGraph Graph;
		public BoundsGraphPathArc Table;
	}

	public static class LevelToolsScene
	{
		public static void Build()
		{
			UnityEngine.Random.seed = 1;
			GameObject cam = Make.Obj("Main Camera", null, new Vector3(80, 120, -100));
			Make.Add<Camera>(cam);
			cam.transform.LookAt(new Vector3(80, 40, 80));
			Arena a = CreateArena("RandomLevel", Vector3.zero, new Vector3(160, 80, 160), 30f);
			Generate(a, true);
		}

		/// <summary>
		/// The RandomLevel object: its "Min" and "Max" markers (the box it fills), the six walls under
		/// "Bounds", the empty "Obs" that receives the cubes, its prefabs, and the BoundsGraph and
		/// BoundsGraphPathArc beside it.
		/// </summary>
		public static Arena CreateArena(string name, Vector3 min, Vector3 max, float busyPercent)
		{
			return CreateArena(name, min, max, busyPercent, 20, 20, 60);
		}

		/// <summary>As above, with cubes from minCube to maxCube on a grid of step.</summary>
		public static Arena CreateArena(string name, Vector3 min, Vector3 max, float busyPercent, int step, float minCube, float maxCube)
		{
			var a = new Arena();
			GameObject go = Make.Obj(name);
			a.Level = Make.Add<RandomLevel>(go);
			a.Graph = Make.Add<BoundsGraph>(go);
			a.Table = Make.Add<BoundsGraphPathArc>(go);
			a.Table.bg = a.Graph;
			RandomLevel rl = a.Level;
			rl.bg = a.Graph;
			rl.min = Make.Box("Min", go.transform, min, Vector3.one).transform;
			rl.max = Make.Box("Max", go.transform, max, Vector3.one).transform;
			rl.minObsSize = Vector3.one * minCube;
			rl.maxObsSize = Vector3.one * maxCube;
			rl.busySpaceToReach = busyPercent;
			rl.bigCubes = 0;
			rl.stepPosition = step;
			rl.stepSize = step;
			rl.maxIsleSize = 1;
			rl.numberOfLights = 0;

			using (Engine.PrefabScope())
			{
				rl.obsPrefabr = Make.Cube("Obstacle", null, Vector3.zero, Vector3.one, Layers.Obstacle).transform;
				rl.obsPrefabr.renderer.material = Make.Mat("obstacle", Color.grey);
				rl.nodePrefabr = Make.Box("Node", null, Vector3.zero, Vector3.one, Make.Mat("node", new Color(0, 1, 0, 0.25f))).transform;
				rl.edgePrefabr = Make.Box("Edge", null, Vector3.zero, Vector3.one, Make.Mat("edge", new Color(1, 1, 0, 0.25f))).transform;
				rl.boundPrefabrs = Make.Box("Bound", null, Vector3.zero, Vector3.one, Make.Mat("bound", new Color(0, 0, 1, 0.25f))).transform;
				rl.lightPrefabr = Make.Obj("Light").transform;
				rl.lightPosPref = Make.Obj("LightPosition").transform;
				rl.indicationPref = Make.Box("Indication", null, Vector3.zero, Vector3.one).transform;
			}

			// The walls close the box; createRandomCubesLevel moves each to the middle of its face.
			Vector3 size = max - min;
			const float t = 2f;
			GameObject bounds = Make.Obj("Bounds", go.transform);
			Wall(bounds, "boundXMin_", new Vector3(t, size.y, size.z));
			Wall(bounds, "boundXMax_", new Vector3(t, size.y, size.z));
			Wall(bounds, "boundYMin_", new Vector3(size.x, t, size.z));
			Wall(bounds, "boundYMax_", new Vector3(size.x, t, size.z));
			Wall(bounds, "boundZMin_", new Vector3(size.x, size.y, t));
			Wall(bounds, "boundZMax_", new Vector3(size.x, size.y, t));
			Make.Obj("Obs", go.transform);
			return a;
		}

		static void Wall(GameObject parent, string name, Vector3 size)
		{
			Make.Cube(name, parent.transform, Vector3.zero, size, Layers.Obstacle).renderer.material = Make.Mat("wall", Color.grey);
		}

		/// <summary>
		/// The editor's buttons, in order: the random cubes, the bounds graph (which prints its volume
		/// check), and, when withTable, the next-hop table: prepareMatrix, then closeMatrixCycle until
		/// the table no longer changes. The table's array is made first, as the inspector held it.
		/// </summary>
		public static void Generate(Arena a, bool withTable)
		{
			a.Level.createRandomCubesLevel();
			a.Level.buildBoundsGraph();
			if (!withTable) return;
			int line = Mathf.NextPowerOfTwo(a.Graph.nodes.Length);
			if (line <= a.Graph.nodes.Length) line *= 2;
			a.Table.paths = new int[line * line];
			a.Table.prepareMatrix();
			for (int pass = 0; pass < 200; pass++)
			{
				int[] before = (int[])a.Table.paths.Clone();
				a.Table.closeMatrixCycle();
				if (Same(before, a.Table.paths)) break;
			}
		}

		static bool Same(int[] x, int[] y)
		{
			if (x.Length != y.Length) return false;
			for (int i = 0; i < x.Length; i++)
				if (x[i] != y[i]) return false;
			return true;
		}

		/// <summary>
		/// Generates an arena for a game scene, whose scene file held the result and not the tools'
		/// printout: only error lines of the generation reach the transcript.
		/// </summary>
		public static void GenerateQuietly(Arena a, bool withTable)
		{
			TextWriter old = Engine.Out;
			var captured = new StringWriter();
			Engine.Out = captured;
			try { Generate(a, withTable); }
			finally { Engine.Out = old; }
			foreach (string line in captured.ToString().Split('\n'))
				if (line.Contains(" error: ")) old.WriteLine(line.TrimEnd('\r'));
		}
	}
}
