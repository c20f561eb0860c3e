// Tests of the game flow, the on-screen markers and messages, sound and the lookup helpers.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class GameFlowTests
	{
		static void Frames(int n)
		{
			for (int i = 0; i < n; i++)
				Engine.RunFrame();
		}

		/// <summary>A marker over a box ahead of the camera: hidden out of range, by its visibility rule in
		/// bounds and in transform mode, and shown again once its target is valid.</summary>
		[Fact]
		public void AMarkerHiddenByRangeOrItsVisibilityRuleShowsAgainOnlyWhenItsTargetIsValid()
		{
			Transform box = null, wall = null;
			ObjBoundSceenInfo2d info = null;
			Scene.Build(() =>
			{
				new GameObject("Main Camera").AddComponent<Camera>();
				box = GameObject.CreatePrimitive(PrimitiveType.Cube).transform;
				box.position = new Vector3(0, 0, 20);
				wall = GameObject.CreatePrimitive(PrimitiveType.Cube).transform;
				wall.gameObject.layer = 8;
				wall.position = new Vector3(0, 50, 10);
				GameObject go = new GameObject("marker");
				Play.Make.Add<GetObjBound>(go).target = box;
				info = Play.Make.Add<ObjBoundSceenInfo2d>(go);
				info.gui = Play.Make.Add<GUIAElement0>(go);
				info.gui.width = 100;
				info.gui.height = 20;
				info.positionSource = ObjBoundSceenInfo2d.PositionSource.PositionFromBounds;
				info.targetTransform = box;
			});
			Frames(3);
			Assert.True(info.isVisible && info.gui.enabled);

			box.position = new Vector3(0, 0, 100);
			Frames(2);
			Assert.False(info.isVisible || info.gui.enabled);
			box.position = new Vector3(0, 0, 20);
			Frames(2);
			Assert.True(info.isVisible && info.gui.enabled, "the marker stays hidden once back in range");

			// A wall on the visibility layer between the camera and the box.
			info.checkVisibility = ObjBoundSceenInfo2d.VisibilityChecksShow.VisCheckShowWhenVisible;
			wall.position = new Vector3(0, 0, 10);
			Frames(2);
			Assert.False(info.isVisible || info.gui.enabled, "bounds mode: the occluded marker still shows");

			info.positionSource = ObjBoundSceenInfo2d.PositionSource.PositionFromTransform;
			info.checkVisibility = ObjBoundSceenInfo2d.VisibilityChecksShow.VisCheckShowAlways;
			Frames(2);
			Assert.True(info.isVisible && info.gui.enabled);
			info.checkVisibility = ObjBoundSceenInfo2d.VisibilityChecksShow.VisCheckShowWhenVisible;
			Frames(2);
			Assert.False(info.isVisible || info.gui.enabled, "transform mode: the occluded marker still shows");
			wall.position = new Vector3(0, 50, 10);
			info.checkVisibility = ObjBoundSceenInfo2d.VisibilityChecksShow.VisCheckShowAlways;
			Frames(2);
			info.checkVisibility = ObjBoundSceenInfo2d.VisibilityChecksShow.VisCheckShowWhenHidden;
			Frames(2);
			Assert.False(info.isVisible || info.gui.enabled, "transform mode: the marker of a box in sight still shows");
		}

		/// <summary>Two messages in one frame with the pool used up keep an entry each, in 2d and 3d.</summary>
		[Fact]
		public void TwoMessagesInOneFrameWithThePoolUsedUpKeepAnEntryEach()
		{
			Scene.Build(() =>
			{
				Transform entry2d, entry3d;
				using (Engine.PrefabScope())
				{
					GameObject e = new GameObject("entry2d");
					e.AddComponent<TextMesh>();
					e.AddComponent<ScreenInfo2d>();
					entry2d = e.transform;
					e = new GameObject("entry3d");
					e.AddComponent<TextMesh>();
					e.AddComponent<ScreenInfo3d>();
					entry3d = e.transform;
				}
				new GameObject("info2d").AddComponent<ScreenInfo2d>().info = entry2d;
				new GameObject("info3d").AddComponent<ScreenInfo3d>().info = entry3d;
			});
			ScreenInfo2d.pool.Clear();
			ScreenInfo2d.usedTransform = 0;
			ScreenInfo3d.pool.Clear();
			ScreenInfo3d.usedTransform = 0;
			Frames(1);

			ScreenInfo2d.showMessage(Vector3.zero, "first");
			ScreenInfo2d.showMessage(Vector3.one, "second");
			ScreenInfo3d.showMessage(Vector3.zero, "first");
			ScreenInfo3d.showMessage(Vector3.one, "second");
			Assert.Equal(new[] { "first", "second" }, ScreenInfo2d.pool.Select(t => t.name));
			Assert.Equal(new[] { "first", "second" }, ScreenInfo3d.pool.Select(t => t.name));
		}

		/// <summary>The message box mutes every other sound while it types and brings them back when it closes.</summary>
		[Fact]
		public void TheMessageBoxMutesTheOtherSoundsWhileItTypesAndBringsThemBackWhenClosed()
		{
			Scene.Load("Intro");
			StartStopTime.oldCoroutine = null;
			Frames(3);
			AudioSource own = MsgBox.instance.GetComponent<AudioSource>();
			var others = Engine.SceneComponents<AudioSource>().Where(s => s != own).ToList();
			Assert.NotEmpty(others);

			MsgBox.showStatic("Well done", true, 0, false);
			Frames(1);
			Assert.All(others, s => Assert.False(s.enabled, s.name + " still sounds"));
			Assert.True(own.enabled && own.isPlaying);

			Frames(25);
			GUIAElement ok = GameObject.Find("okMessageBoxButton").GetComponent<GUIAElement>();
			Engine.At(Engine.frame + 1, () => GuiHost.Apply("click:" + (ok.position.x + 5) + "," + (ok.position.y + 5)));
			Frames(30);
			Assert.False(MsgBox.instance.showing);
			Assert.All(others, s => Assert.True(s.enabled, s.name + " stays silent"));
		}

		/// <summary>A stand-alone game in a scene without a count down starts playing at once.</summary>
		[Fact]
		public void AStandAloneCountDownWithoutACountDownObjectStartsPlaying()
		{
			Scene.Load("fightTest");
			Assert.Null(GameObject.Find("CountDown"));
			Assert.NotEqual(GameStatusEnum.gamePlaying, BaseController.c.status);
			NetworkController.instance.startCountDownGeneral();
			Assert.Equal(GameStatusEnum.gamePlaying, BaseController.c.status);

			BaseController.c.status = GameStatusEnum.gameStarting;
			new GameObject("players").AddComponent<NetworkPlayerController>().startCountDownGeneral();
			Assert.Equal(GameStatusEnum.gamePlaying, BaseController.c.status);
		}

		/// <summary>Lookups by name under a parent, and across the scene for a component that is no behaviour.</summary>
		[Fact]
		public void FindObjectReturnsTheMatchesUnderTheParentOrAcrossTheSceneAndEmptyWhenNone()
		{
			Transform parent = null, cube = null;
			Scene.Build(() =>
			{
				parent = new GameObject("Obs").transform;
				foreach (string n in new[] { "wall", "door", "wall" })
					new GameObject(n).transform.parent = parent;
				cube = GameObject.CreatePrimitive(PrimitiveType.Cube).transform;
			});

			Transform[] walls = Utils2<Transform>.findObject("wall", parent, false, false);
			Assert.Equal(new[] { "wall", "wall" }, walls.Select(t => t.name));
			Assert.Empty(Utils2<Transform>.findObject("roof", parent, false, false));
			Assert.Equal(3, Utils2<Transform>.findObject(null, parent, false, false).Length);
			Assert.Empty(Utils2<BoxCollider>.findObject(null, parent, false, false));
			Assert.Equal(new[] { cube.collider }, Utils2<BoxCollider>.findObject("Cube", null, false, false));
		}
	}
}
