/*
 * Loads the levelTools scene and checks its random level in three ways. Every cube under Obs must
 * lie inside the level box with no two overlapping, and the log's tot and missing counts must
 * agree within one percent. A random route over the bounds graph must step only between boxes that
 * share a face. Overlap and SharedFace measure pairs of axis-aligned bounds.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class LevelToolsTests
	{
		[Fact]
		public void RandomCubesLevelThenGraphOfTheEmptySpaceThenARouteAcrossFaces()
		{
			string log = Scene.Load("levelTools").ToString();
			RandomLevel level = Scene.Find<RandomLevel>();

			Bounds box = BoundUtils.MM(level.min.position, level.max.position);
			Bounds[] cubes = level.transform.Find("Obs").Cast<Transform>().Select(t => t.renderer.bounds).ToArray();
			Assert.NotEmpty(cubes);
			foreach (Bounds c in cubes)
				Assert.True(box.Contains(c.min) && box.Contains(c.max), "cube outside the level box: " + c);
			for (int i = 0; i < cubes.Length; i++)
				for (int j = i + 1; j < cubes.Length; j++)
					Assert.False(Overlap(cubes[i], cubes[j]) > 0.01f, "cubes overlap: " + cubes[i] + " " + cubes[j]);

			// missing may be negative, so its absolute value is compared: tot 5000 allows up to
			// 50.
			long total = long.Parse(Regex.Match(log, @"tot:(\d+)").Groups[1].Value);
			long missing = long.Parse(Regex.Match(log, @"missing:(-?\d+)").Groups[1].Value);
			Assert.True(total > 0 && System.Math.Abs(missing) <= total / 100, log);

			BoundsGraph graph = level.bg;
			var route = new BoundsGraph.FindRoute(graph);
			BoundsNode start = graph.nodes[0];
			Assert.True(graph.randomRoute(start.b.center, Vector3.zero, start, route, 5, 1));
			for (int i = 0; i < 4; i++)
			{
				BoundsEdge step = route.path[i];
				Assert.True(SharedFace(step.start.b, step.dest.b), "step " + i + " does not cross a face");
				// Steps must chain, each one starting at the node where the previous one ended.
				if (i > 0) Assert.Same(route.path[i - 1].dest, step.start);
			}
		}

		static float Overlap(Bounds a, Bounds b)
		{
			float v = 1;
			// Multiplies the overlap lengths on the three axes, each clamped at 0, so boxes that
			// are apart on any axis give 0.
			for (int k = 0; k < 3; k++) v *= Mathf.Max(0, Mathf.Min(a.max[k], b.max[k]) - Mathf.Max(a.min[k], b.min[k]));
			return v;
		}

		// Touching on one axis, overlapping with some width on the other two.
		static bool SharedFace(Bounds a, Bounds b)
		{
			int touching = 0, open = 0;
			for (int k = 0; k < 3; k++)
			{
				float lap = Mathf.Min(a.max[k], b.max[k]) - Mathf.Max(a.min[k], b.min[k]);
				// For example, a.max.x equal to b.min.x gives a lap of 0 on x, which counts as
				// touching; positive laps on y and z count as open.
				if (Mathf.Abs(lap) < 0.01f) touching++;
				else if (lap > 0) open++;
			}
			return touching == 1 && open == 2;
		}
	}
}
