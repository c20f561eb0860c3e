using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class BoundsGraphTests
	{
		const short None = short.MaxValue;

		[Fact]
		public void TablePassesKeepTheCheapestMiddleNodeAndTheFullPassGoesOnPastDirectEdges()
		{
			Scene.Load("levelTools");
			BoundsGraphPathArc t = Scene.Find<BoundsGraphPathArc>();
			BoundsNode[] nodes = t.bg.nodes;
			int n = nodes.Length;
			System.Func<int, int, int> at = (v, w) => (v << t.bits) + w;

			// One pass over the direct edges: a pair of several middle nodes keeps the cheapest crossing.
			t.prepareMatrix();
			BoundsGraphPathArc.DirInfo[] direct = t.conn;
			t.closeMatrixCycle();
			int several = 0;
			for (int v = 0; v < n; v++)
				for (int w = v + 1; w < n; w++)
				{
					if (direct[at(v, w)].dist != None) continue;
					int[] mids = Enumerable.Range(0, n).Where(k => direct[at(v, k)].dist != None && direct[at(k, w)].dist != None).ToArray();
					if (mids.Length > 1) several++;
					foreach (int k in mids)
						Assert.True(t.conn[at(v, w)].dist <= Crossing(nodes[k], nodes[v], nodes[w]), v + "->" + w + " via " + k);
				}
			Assert.True(several > 0);

			// The pass without crossings, after that one: the least sum of the two table distances wins.
			BoundsGraphPathArc.DirInfo[] before = t.conn;
			t.closeMatrixCycle_ok();
			for (int v = 0; v < n; v++)
				for (int w = v + 1; w < n; w++)
				{
					if (before[at(v, w)].dist != None) continue;
					for (int k = 0; k < n; k++)
						if (before[at(v, k)].dist != None && before[at(k, w)].dist != None)
							Assert.True(t.conn[at(v, w)].dist <= before[at(v, k)].dist + before[at(k, w)].dist, v + "->" + w + " via " + k);
				}

			// The full pass over that table goes on past the direct edges, stored at zero, and keeps
			// for each pair the least sum through a middle node.
			before = t.conn;
			t.closeMatrixCycle2();
			for (int v = 0; v < n; v++)
				for (int w = 0; w < n; w++)
					for (int k = 0; k < n; k++)
						if (v != w && k != v && k != w && before[at(v, k)].dist != None && before[at(w, k)].dist != None)
							Assert.True(t.conn[at(v, w)].dist <= before[at(v, k)].dist + before[at(w, k)].dist, v + "->" + w + " via " + k);
		}

		// The cost closeMatrixCycle adds for passing through k, from its face toward a to its face toward b.
		static int Crossing(BoundsNode k, BoundsNode a, BoundsNode b)
		{
			Bounds fa = k.e[k.getIndexEdge(a)].intersection, fb = k.e[k.getIndexEdge(b)].intersection;
			Vector3 st = BoundUtils.closestPointOnBound(fa, fb);
			return Mathf.RoundToInt((st - BoundUtils.closestPointOnBound(fa, st)).magnitude);
		}

		[Fact]
		public void TheAngleCheckTowardANodeThatIsNoNeighbourIsFalse()
		{
			Scene.Load("levelTools");
			BoundsNode[] nodes = Scene.Find<BoundsGraphPathArc>().bg.nodes;
			BoundsNode start = nodes[0];
			BoundsNode far = nodes.First(x => x != start && start.getIndexEdge(x) < 0);
			Assert.False(start.checkAngleWithEdgeOk(start.b.center, far.b.center - start.b.center, far, 90));
		}

		[Fact]
		public void ASpawnSkipsANodeWithoutEdgesAndASearchLongerThanTheDepthPenaltyTakesTheRealRoute()
		{
			Engine.Reset();
			Engine.Out = new StringWriter();
			var graph = (BoundsGraph)new GameObject("Graph").AddComponent(typeof(BoundsGraph));

			// One open hall: its single node has no edges, and a spawn still finds a place in it.
			var hall = new Bounds(new Vector3(100, 100, 100), Vector3.one * 200);
			graph.buildFromEmptyBounds(new[] { hall });
			graph.env = hall;
			Vector3 p;
			Quaternion q;
			graph.getPositionAndDirectionForEmptyNode(ObjGameBase.BaseObjectLayerMask, 4, out p, out q);
			Assert.True(hall.Contains(p));
			Assert.Equal(Quaternion.identity, q);

			// Four by four rooms of 200: corner to corner is six rooms on (about 1200 units), and the
			// search takes that route, not a dead end at its depth limit.
			var rooms = new List<Bounds>();
			for (int x = 0; x < 4; x++)
				for (int z = 0; z < 4; z++)
					rooms.Add(new Bounds(new Vector3(x * 200 + 100, 100, z * 200 + 100), Vector3.one * 200));
			graph.buildFromEmptyBounds(rooms);
			BoundsNode from = graph.nodes[0], to = graph.nodes[15];
			var route = new BoundsGraph.FindRoute(graph);
			Assert.True((route.findRouteTo(from, from.b.center, to, to.b.center) & 2) > 0);
			Assert.Equal(6, route.nPathElements);
			Assert.Same(to, route.path[5].dest);
		}
	}
}
