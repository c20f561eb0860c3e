using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class RouteTests
	{
		/// <summary>
		/// A destination inside the turning circle, with an arrival heading close to the current one: the turn
		/// ends at that heading's angle, its rate stays in radians per second (one frame's turn), and the faster
		/// route is planned to the same destination, not to the exit point.
		/// </summary>
		[Fact]
		public void ATurnToADestinationInsideTheCircleKeepsItsAngleRateAndDestination()
		{
			Scene.Load("levelTools");
			var turn = new RouteTurnData();
			Vector3 dest = new Vector3(0, 2, 2), destDir = new Vector3(0, 0.01f, 1);
			Assert.Equal(-1, turn.routeToPoint_rotationAtTheStart(Vector3.zero, new Vector3(0, 0, 10), dest, destDir, 3, 10, true));
			float angle = Vector3.Angle(Vector3.forward, destDir);
			Assert.Equal(angle, turn.totalRotationAngleApprox, 3);
			Assert.Equal(angle / Time.deltaTime * Mathf.Deg2Rad, turn.rotationSpeedPerSec, 3);
			Assert.Equal(Time.deltaTime, turn.calculateTimeForRouteTurnData(), 4);

			var faster = new RouteTurnData();
			turn.calculateRouteForSpeedInc(faster, 1);
			Assert.Equal(dest, faster.startDest);
		}

		/// <summary>
		/// A route that arrives at a point with a heading, both turns planned: it ends at the destination, on the
		/// arrival turn the follower turns round that turn's circle, and the curve's points are the start turn
		/// in the first half and its straight leg in the second.
		/// </summary>
		[Fact]
		public void ARouteToAPointAndHeadingFollowsItsArrivalTurnAndSplitsItsPoints()
		{
			Scene.Load("levelTools");
			var route = new Route2PointAndDir();
			route.startPoint = Vector3.zero;
			route.startDir = Vector3.forward;
			route.destPoint = new Vector3(40, 0, 60);
			route.destDir = Vector3.right;
			route.linearSpeed = 5;
			route.rotationSpeed = 0.5f;
			route.calculates();
			Assert.Equal(RouteTurnDataMessage.RTDMOk, route.startRTD.flag);
			Assert.NotEqual(RouteTurnDataMessage.RTDNoData, route.destRTD.flag);
			Assert.Equal(route.destPoint, route.destRTD.finalDest);

			int index = 2;
			Vector3 center;
			float rate;
			route.getCurrentRotationData(ref index, route.destRTD.startPoint, route.destRTD.startDir, out center, out rate);
			Assert.Equal(route.destRTD.center, center);
			Assert.Equal(route.destRTD.rotationSpeedPerSec, rate);

			Vector3[] points = route.returnPointsForCurveTrajectory(20, 0, new Vector3[20], 0);
			float step;
			Vector3[] arc = route.startRTD.returnPointsForCurveTrajectory(out step, 10, 0, new Vector3[10], 0);
			Assert.Equal(arc, points.Take(10));
			Assert.Equal(route.startRTD.exitPoint, points[10]);
		}

		/// <summary>An arc from -30 to 10 degrees is drawn across 0.</summary>
		[Fact]
		public void AnArcFromANegativeAngleIsDrawn()
		{
			Circles.drawCenterAndRadiusZY(Quaternion.identity, Vector3.zero, 5, -30, 10, Color.red);
		}

		/// <summary>
		/// After the scene is loaded again, a route is drawn by the new scene's drawer: the start, each path
		/// point, the end.
		/// </summary>
		[Fact]
		public void ARouteIsDrawnThroughItsPointsByTheDrawerOfTheLoadedScene()
		{
			Scene.Load("levelTools");
			Drawer();
			Scene.Load("levelTools");
			LineRenderer line = Drawer();
			BoundsGraph graph = Scene.Find<RandomLevel>().bg;
			var route = new BoundsGraph.FindRoute(graph);
			BoundsNode start = graph.nodes[0];
			Assert.True(graph.randomRoute(start.b.center, Vector3.zero, start, route, 5, 1));

			DrawRoute.draw(route, Color.red);
			int n = route.nPathElements;
			Assert.Equal(new[] { route.s }.Concat(route.pathPoints.Take(n)).Concat(new[] { route.e }), line.positions);
		}

		/// <summary>An enemy made without a target, then given the player: it plans its route to the player.</summary>
		[Fact]
		public void AnEnemyGivenATargetAfterItsStartPlansItsRoute()
		{
			var log = Scene.Load("fightTest2");
			ShootAreaController sac;
			AirCraftRouteToDest enemy = Enemy(out sac);
			enemy.target = sac.player.GetComponent<ObjGameBase>();
			for (int i = 0; i < 50; i++) Engine.RunFrame();
			Assert.DoesNotContain("error:", log.ToString());
			Assert.True(enemy.destNode != null && enemy.routeToDestActual.e == sac.player.position);
		}

		/// <summary>
		/// A curve that leaves the last node of the three through its side, where no exit face is: the
		/// crossing of the node's wall is a contact, with the radius from the turn's centre to that wall.
		/// </summary>
		[Fact]
		public void ACurveLeavingTheLastNodeThroughItsWallIsAContact()
		{
			Scene.Load("levelTools");
			AirCraftRoute route = new GameObject("route").AddComponent<AirCraftRoute>();
			Bounds node = new Bounds(new Vector3(5, 5, 5), new Vector3(10, 10, 10));
			Bounds entry = new Bounds(new Vector3(5, 5, 0), new Vector3(10, 10, 0));
			Vector3[] cp = { new Vector3(5, 5, 5), new Vector3(7, 5, 5), new Vector3(9, 5, 5), new Vector3(11, 5, 5), new Vector3(13, 5, 5) };
			typeof(AirCraftRoute).GetMethod("checkIfPointsInsideNode", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(route, new object[] { node, new Bounds(), entry, new Bounds(), true, false, cp, new Vector3(0, 5, 5), 10f, 2f, false });
			Assert.Equal(1, Field<int>(route, "n_curveContactInfo"));
			AirCraftRoute.CurveContactInfo contact = Field<AirCraftRoute.CurveContactInfo[]>(route, "curveContactInfo")[0];
			Assert.Equal(new Vector3(10, 5, 5), contact.outPoint);
			Assert.Equal(10, contact.requiredRadius, 3);
			Assert.Equal(3, contact.pointOutsideIdx);
		}

		/// <summary>
		/// An enemy in the middle of a wide space, flying slowly, its way out through a face ahead and to the
		/// side: the faster turn fits in the space, so the enemy steers along it.
		/// </summary>
		[Fact]
		public void AnEnemyWithRoomToSpareSteersAlongTheFasterTurn()
		{
			Scene.Load("fightTest2");
			ShootAreaController sac;
			AirCraftRouteToDest enemy = Enemy(out sac);
			enemy.enabled = false;
			enemy.GetComponent<AircraftRandomRoute>().enabled = false;
			AirCraftController2 ctl = enemy.GetComponent<AirCraftController2>();
			BoundsNode node = BoundsGraph.c.nodes.OrderByDescending(n => n.b.size.x * n.b.size.y * n.b.size.z).First();
			BoundsEdge edge = node.e[0];
			Vector3 exit = edge.intersection.center;
			enemy.transform.position = node.b.center;
			enemy.transform.rotation = Quaternion.LookRotation(Quaternion.AngleAxis(20, Vector3.up) * (exit - node.b.center));
			enemy.rigidbody.velocity = enemy.transform.forward * 5;

			enemy.GetComponent<AirCraftRoute>().Update_v1(edge, null, null, null, null, exit, exit, exit, exit);
			float speed = enemy.rigidbody.velocity.magnitude;
			var faster = new RouteTurnData();
			faster.routeToPoint_rotationAtTheStart(node.b.center, enemy.transform.forward * speed, exit, Vector3.zero, ctl.angSpeed, speed + ctl.cartAcceleration);
			Vector3 next;
			faster.getNextPosition(out next, Time.deltaTime);
			Assert.True((next - node.b.center - ctl.targetDir).magnitude < 1e-4f, (next - node.b.center) + " " + ctl.targetDir);
		}

		static AirCraftRouteToDest Enemy(out ShootAreaController sac)
		{
			Engine.RunFrame();
			sac = Scene.Find<ShootAreaController>();
			sac.createObject(new EnemyCreationData("", ObjectToCreateType.NormalEnemyAirplan_noTarget, 1, 0));
			Transform player = sac.player;
			AirCraftRouteToDest enemy = null;
			for (int i = 0; i < 300 && enemy == null; i++)
			{
				Engine.RunFrame();
				enemy = UnityEngine.Object.FindObjectsOfType(typeof(AirCraftRouteToDest)).Cast<AirCraftRouteToDest>().FirstOrDefault(a => a.transform != player);
			}
			for (int i = 0; i < 5; i++) Engine.RunFrame();
			return enemy;
		}

		static LineRenderer Drawer()
		{
			GameObject go = new GameObject("route drawer");
			go.AddComponent<DrawRoute>();
			GameObject child = new GameObject("line");
			child.transform.parent = go.transform;
			LineRenderer line = child.AddComponent<LineRenderer>();
			Engine.RunFrame();
			return line;
		}

		static T Field<T>(object o, string name)
		{
			return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}
	}
}
