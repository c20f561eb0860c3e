/*
 * Unit tests of the bounds helpers and the components built on them. They cover strict
 * intersection and face contact of boxes, a free position that ignores masked-out colliders, a
 * random level that must end, and the empty space left around a busy box. They also cover routing
 * round obstacle cubes, a bound read from a target's renderers, and the Euler angle helpers. Cube
 * makes each scaled box, and Scene.Build or Scene.Load sets up the engine before each check.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class BoundsTests
	{
		/// <summary>
		/// Size scales the unit primitive, so a size of 10 at the origin gives a box from -5 to 5
		/// on each axis.
		/// </summary>
		static GameObject Cube(Vector3 pos, float size, Transform parent = null)
		{
			GameObject c = GameObject.CreatePrimitive(PrimitiveType.Cube);
			c.transform.parent = parent;
			c.transform.position = pos;
			c.transform.localScale = Vector3.one * size;
			return c;
		}

		[Fact]
		public void TouchingBoundsDoNotIntersectStrictlyAndADetachedBoundIsNotOnTheOther()
		{
			Bounds main = BoundUtils.MM(Vector3.zero, Vector3.one * 10);
			Bounds touching = BoundUtils.MM(new Vector3(10, 0, 0), new Vector3(20, 10, 10));
			// The two boxes meet only on the face x = 10 and share no volume, so the strict test
			// reports no intersection.
			Assert.False(BoundUtils.intersectStrict(main, new[] { touching }));

			// Same x and z as main, far above it; and inside it, away from its faces.
			int axis, direction;
			Bounds above = BoundUtils.MM(new Vector3(0, 50, 0), new Vector3(10, 60, 10));
			// Above spans y from 50 to 60, which is 40 units clear of main's top at y = 10, so it
			// lies on no face of main.
			Assert.False(BoundUtils.isOnBoundTollerance(main, above, out axis, out direction));
			Assert.False(BoundUtils.isOnBoundTollerance(main, BoundUtils.MM(Vector3.one * 2, Vector3.one * 4), out axis, out direction));
			// Touching shares main's face x = 10, so it counts as on the bound; axis and direction
			// are filled but not checked here.
			Assert.True(BoundUtils.isOnBoundTollerance(main, touching, out axis, out direction));
		}

		[Fact]
		public void AFreePositionIgnoresCollidersOutsideTheMask()
		{
			// The cube spans -20 to 20, so it covers the whole search box on every axis; only its
			// layer, 2, lets a free position be found.
			Scene.Build(() => Cube(Vector3.zero, 40).layer = 2);
			Vector3 p;
			bool found;
			BoundUtils.freeRandomPositionInsideBound(out p, out found, BoundUtils.MM(-Vector3.one * 10, Vector3.one * 10), 2, -1);
			Assert.True(found);
		}

		[Fact]
		public void BigCubesThatMayNotTouchAnythingInALowLevelEnd()
		{
			Scene.Load("levelTools");
			RandomLevel level = Scene.Find<RandomLevel>();
			level.max.position = new Vector3(160, 40, 160);
			level.bigCubes = 1;
			level.maxIsleSize = 0;
			// Wait returns false after ten seconds, so a level that never finishes fails the
			// assert instead of hanging the run; the task itself is not stopped.
			Assert.True(Task.Run(() => level.createRandomCubesLevel()).Wait(10000), "the level never ends");
		}

		[Fact]
		public void TheEmptySpaceOfALongLevelIsFound()
		{
			Bounds env = BoundUtils.MM(Vector3.zero, new Vector3(1000, 40, 40));
			Bounds busy = BoundUtils.MM(Vector3.zero, new Vector3(20, 20, 20));
			var finder = new BoundsFinder(new BoundsList(new[] { busy }));
			finder.createEmptyBoundFromBusyBoundsFast(1f, env);
			float empty = finder.emptyBounds.Sum(c => c.b.size.x * c.b.size.y * c.b.size.z);
			// The expected total is 1000 * 40 * 40 = 1,600,000 minus 8,000 for the busy box, so
			// 1,592,000. The empty boxes must cover the rest of env with no gap or overlap, to 0
			// decimal places.
			Assert.Equal(1000 * 40 * 40 - 20 * 20 * 20, empty, 0);
		}

		[Fact]
		public void ObstacleChildrenGoOnTheObstaclesLayerForTheWayRoundThem()
		{
			Scene.Build(() =>
			{
				Transform obstacles = new GameObject("Obstacles").transform;
				Cube(Vector3.zero, 10, obstacles);
				Cube(new Vector3(0, 0, 10), 10, obstacles);
			});
			ObstaclesContour.FindObstacleContours();

			Vector3 target = new Vector3(0, 0, 40);
			Transform hit;
			Rigidbody body;
			// Going from z = -30 toward z = 40, the straight line meets the cubes, which span z -5
			// to 5 and 5 to 15. The call must report a hit on one of them and move target off its
			// straight-line value.
			Assert.True(ObstacleContourDirections.calculateDirectionAroundBox(new Vector3(0, 0, -30), ref target, out hit, out body, BoundUtils.unitaryBound, ObstaclesContour.ObstaclesLayer));
			Assert.Equal("Cube", hit.name);
			Assert.NotEqual(new Vector3(0, 0, 40), target);
		}

		[Fact]
		public void ABoundOfATargetSetBeforeStartHoldsItsRenderers()
		{
			GameObject cube = null;
			GetObjBound bound = null;
			Scene.Build(() =>
			{
				cube = Cube(new Vector3(5, 0, 0), 4);
				bound = (GetObjBound)new GameObject("info").AddComponent(typeof(GetObjBound));
				// The target is set during the build, before the first frame runs Start, so the
				// bound is read from the cube's renderer.
				bound._target = cube.transform;
			});
			Engine.RunFrame();
			Assert.Equal(cube.renderer.bounds, bound.worldBound);
		}

		[Fact]
		public void AnglesOfEulerUtils()
		{
			// The 3-4-5 triangle gives atan(4/3) = 53.13 degrees, compared to 2 decimals.
			Assert.Equal(53.13f, EulerUtils.getAngleY(new Vector3(3, 4, 0)), 2);
			Assert.Equal(170f, EulerUtils.diffAngle(30, 200), 3);

			// A quarter turn at 90 degrees a second takes a second: one frame turns a fiftieth of it.
			Scene.Build(() => new GameObject("turret"));
			Transform turret = GameObject.Find("turret").transform;
			EulerUtils.pointToTarget(turret, null, new Vector3(100, 0, 0), 90, -1);
			Assert.Equal(90 * Time.deltaTime, Quaternion.Angle(Quaternion.identity, turret.rotation), 1);
		}
	}
}
