// Issue #23: aircraft flight, camera and input.
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Play;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class FlightTests
	{
		static void Run(int frames)
		{
			for (int i = 0; i < frames; i++) Engine.RunFrame();
		}

		// play's --at FRAME:EVENT, that many frames from now.
		static void Input(int after, string evt)
		{
			// Schedule takes an absolute frame number, hence the current frame plus the offset.
			Play.Program.Schedule(Engine.frame + after, evt);
		}

		/// <summary>
		/// The ConfigurableJoint or controller added later goes on this same object with its
		/// Rigidbody.
		/// </summary>
		static GameObject Body(string name)
		{
			GameObject go = new GameObject(name);
			go.AddComponent(typeof(Rigidbody));
			return go;
		}

		[Fact]
		public void AirCraftController3SetsTheJointToTheSpeedItWorksOut()
		{
			Scene.Load("levelTools");
			GameObject go = Body("craft");
			AirCraftController3 c = go.AddComponent<AirCraftController3>();
			c.cg = go.AddComponent<ConfigurableJoint>();
			c.maxCartSpeed = 11;
			c.cartAcceleration = 2;

			// The expected targets fit speed + inc * cartAcceleration capped at maxCartSpeed,
			// written negated to z. So 10 + 2 = 12 caps at 11, and 6 - 2 = 4.
			c.handleSpeedInc(10, 1);
			Assert.Equal(new Vector3(0, 0, -11), c.cg.targetVelocity);
			c.handleSpeedInc(6, -1);
			Assert.Equal(new Vector3(0, 0, -4), c.cg.targetVelocity);
		}

		[Fact]
		public void AirCraftControllerOldKeepsTheTurnThatTheJointSteersWithTheHorizontalAxis()
		{
			var log = Scene.Load("levelTools");
			GameObject go = Body("craft");
			ConfigurableJoint cg = go.AddComponent<ConfigurableJoint>();
			// The angular drives as the inspector sets them: the joint turns the craft at the target rate.
			ConfJoint.setAngularDrives(cg, JointDriveMode.Velocity, 0, 10, 100);
			AirCraftControllerOld c = go.AddComponent<AirCraftControllerOld>();
			c.angSpeed = 1;
			c.cartDump = 10;
			c.cartForce = 100;
			// The axis stays at 1 for all 50 frames; at 1 rad/s over one second that would be
			// about 57 degrees, and the test asks for over 30.
			GuiHost.Apply("axis:Horizontal=1");
			Run(50);

			float turned = Vector3.Angle(Vector3.forward, go.transform.forward);
			Assert.True(turned > 30, "turned only " + turned + " degrees in a second at 1 rad/s");
			Assert.DoesNotContain(" error: ", log.ToString());
		}

		[Fact]
		public void APlayerPlaneWhoseIndicatorSitsUnderTheBodyIsSetUpAsThePlayer()
		{
			GameObject player = null;
			Engine.Reset();
			var log = new StringWriter();
			Engine.Out = log;
			Engine.RegisterScene("indicatorUnderBody", () =>
			{
				player = FightScene.Player(Prefabs.Fight(), Vector3.zero, 100);
				player.transform.Find("PointTargetIndicator").parent = player.transform.Find("aircraft/body");
			});
			Engine.Load("indicatorUnderBody");

			Assert.False(player.transform.Find("aircraft/body/PointTargetIndicator").gameObject.active);
			Assert.False(player.transform.Find("aircraft/body/Smoke Trail").gameObject.active);
			Assert.DoesNotContain(" error: ", log.ToString());
		}

		[Fact]
		public void SetCartesianDrivesXZSetsTheXAndZDrivesAndLeavesY()
		{
			Scene.Load("levelTools");
			ConfigurableJoint cg = Body("craft").AddComponent<ConfigurableJoint>();
			// JointDrive is a struct, so y keeps the drive as it was before the call and can be
			// compared afterwards.
			JointDrive y = cg.yDrive;

			ConfJoint.setCartesianDrivesXZ(cg, JointDriveMode.Velocity, 0, 10, 100);

			Assert.Equal(JointDriveMode.Velocity, cg.xDrive.mode);
			Assert.Equal(JointDriveMode.Velocity, cg.zDrive.mode);
			// The 10 passed as the fourth argument shows up as the z drive's positionDamper.
			Assert.Equal(10, cg.zDrive.positionDamper);
			Assert.Equal(y.mode, cg.yDrive.mode);
			Assert.Equal(y.positionDamper, cg.yDrive.positionDamper);
		}

		[Fact]
		public void MovementMotorMovesItsCharacterControllerAtTheTargetVelocityPerSecond()
		{
			Scene.Load("levelTools");
			GameObject go = Body("walker");
			MovementMotor m = go.AddComponent<MovementMotor>();
			m.driveVelocity = 0;
			m.driveRotation = 0;
			m.cController = go.AddComponent<CharacterController>();
			m.targetVelocity = new Vector3(5, 0, 0);
			Run(50);

			// 50 frames make one second, so 5 units a second should move the walker about 5 on x;
			// the range allows 0.3 either way.
			Assert.InRange(go.transform.position.x, 4.7f, 5.3f);
		}

		/// <summary>
		/// A remote player's keyboard, as the server has it, set from what the player's machine sends
		/// at a network tick some frames after the key went down or up: Shift held there speeds up
		/// that player's aircraft here, though no key is down on this machine, and its release stops it.
		/// </summary>
		[Fact]
		public void ARemotePlayersShiftSentAtTheNextTickSpeedsUpItsAircraftUntilReleased()
		{
			var log = Scene.Load("fightTest2");
			Run(60);
			Transform air = GameObject.Find("Player").transform.Find("aircraft");
			// The node whose smallest side is largest gives the most room. The craft starts 60% of
			// its half width left of the centre, facing +x across it.
			Bounds open = BoundsGraph.c.nodes.Select(n => n.b).OrderByDescending(b => Mathf.Min(b.size.x, Mathf.Min(b.size.y, b.size.z))).First();
			air.position = open.center - new Vector3(open.extents.x * 0.6f, 0, 0);
			air.rotation = Quaternion.LookRotation(Vector3.right);
			AirCraftController2 ctl = air.GetComponent<AirCraftController2>();
			ConfigurableJoint cg = air.GetComponent<ConfigurableJoint>();
			NetworkKeyboard sender = ctl.input;
			NetworkKeyboard remote = Prefabs.KeyboardObject("RemoteKeyboard");
			remote.networkView.owner = 1;
			Run(1);
			ctl.input = remote;
			NetworkBase.instance.connectionType = NetworkBase.ConnectionType.Server;

			Input(1, "key-down:LeftShift");
			Run(4);
			// The local keyboard is serialized once while Shift is held and once after release,
			// and each BitStream keeps its snapshot for replay.
			BitStream held = new BitStream(true);
			Engine.Call(sender, "OnSerializeNetworkView", held, default(NetworkMessageInfo));
			Input(1, "key-up:LeftShift");
			Run(4);
			BitStream released = new BitStream(true);
			Engine.Call(sender, "OnSerializeNetworkView", released, default(NetworkMessageInfo));

			// With writing off, the recorded stream is read by the remote keyboard as a received
			// tick would be.
			held.writing = false;
			Engine.Call(remote, "OnSerializeNetworkView", held, default(NetworkMessageInfo));
			float before = cg.targetVelocity.magnitude;
			Run(10);
			Assert.True(cg.targetVelocity.magnitude > before + 1, "target speed " + before + " -> " + cg.targetVelocity.magnitude);

			released.writing = false;
			Engine.Call(remote, "OnSerializeNetworkView", released, default(NetworkMessageInfo));
			Run(1);
			// One frame after the release snapshot is applied, speedInc must be back to zero.
			Assert.Equal(0, ctl.speedInc);
			Assert.DoesNotContain(" error: ", log.ToString());
		}

		[Fact]
		public void TheCameraLeansTheAircraftGentlyOnASlightLeftYaw()
		{
			Scene.Load("levelTools");
			GameObject plane = new GameObject("plane");
			AirCraftController2 ctl = plane.AddComponent<AirCraftController2>();
			ctl.enabled = false;
			ctl.angSpeed = 2;
			// With the controller disabled its own update does not run, and the rotation it holds
			// is a yaw of -0.5 degrees.
			ctl.aircraftUpdateRotation = Quaternion.Euler(0, -0.5f, 0);
			AttachCamera cam = new GameObject("camera").AddComponent<AttachCamera>();
			cam.target = plane.transform;
			cam.relativePosition = new Vector3(0, 2, -8);
			cam.pointToTarget = true;
			Run(1);

			float roll = Vector3.Angle(Vector3.up, plane.transform.up);
			// Roll is the angle between world up and the plane's up after one camera step; under 2
			// degrees passes.
			Assert.True(roll < 2, "rolled " + roll + " degrees in one step");
		}

		[Fact]
		public void FromPointToPointWithNoWaypointsLetsTheFramesRunOn()
		{
			Scene.Load("levelTools");
			FromPointToPoint f = Body("mover").AddComponent<FromPointToPoint>();
			f.ps = new Vector3[0];
			f.speed = 5;

			// The frames run on a task with a five-second wait, so a mover that loops forever on
			// no points fails instead of hanging.
			Assert.True(Task.Run(() => Run(5)).Wait(5000), "the frames do not end");
		}

		[Fact]
		public void TheMousePointerMovesByTheMouseMoveOnceAFrame()
		{
			Scene.Load("fightTest2");
			Run(60);
			// The pointer is zeroed after 60 frames, so the result must equal the single 3,2 move;
			// the two frames deliver the event and apply it once.
			MouseControl.localMousePos = Vector3.zero;
			Input(1, "mouse:3,2");
			Run(2);

			Assert.Equal(new Vector3(3, 2, 0), MouseControl.localMousePos);
		}
	}
}
