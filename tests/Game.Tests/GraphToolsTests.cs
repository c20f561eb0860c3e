/*
 * Builds a scene with a Controller_fromObs tool and a BoundsGraph over a 100-unit environment that
 * holds two 20-unit cubes, then loads it and runs one frame. The graph must have more than two
 * nodes, with none of them containing the first cube's centre. The tool must show one node_ child
 * per node and one e_ child per edge under the Env object.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class GraphToolsTests
	{
		[Fact]
		public void ControllerFromObsBuildsNodesAndEdgesFromItsObstacles()
		{
			Engine.Reset();
			Engine.Out = new StringWriter();
			BoundsGraph graph = null;
			Engine.RegisterScene("graph", () =>
			{
				var root = new GameObject("Graph");
				var tool = (Controller_fromObs)root.AddComponent(typeof(Controller_fromObs));
				graph = (BoundsGraph)root.AddComponent(typeof(BoundsGraph));
				graph.env = new Bounds(new Vector3(50, 50, 50), new Vector3(100, 100, 100));
				tool.bg = graph;
				foreach (Vector3 p in new[] { new Vector3(30, 50, 50), new Vector3(70, 30, 60) })
				{
					GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
					cube.transform.parent = root.transform;
					cube.transform.position = p;
					cube.transform.localScale = new Vector3(20, 20, 20);
				}
				new GameObject("Env").transform.parent = root.transform;
				using (Engine.PrefabScope()) tool.showNodePref = GameObject.CreatePrimitive(PrimitiveType.Cube).transform;
			});
			Engine.Load("graph");
			Engine.RunFrame();

			Transform env = GameObject.Find("/Graph/Env").transform;
			string[] shown = env.Cast<Transform>().Select(t => t.name).ToArray();
			Assert.True(graph.nodes.Length > 2);
			Assert.Equal(graph.nodes.Length, shown.Count(n => n.StartsWith("node_")));
			Assert.Equal(graph.edges().Count(), shown.Count(n => n.StartsWith("e_")));
			Assert.True(graph.edges().Any());
			Assert.DoesNotContain(graph.nodes, n => n.b.Contains(new Vector3(30, 50, 50)));
		}
	}
}
