// Issues #13 and #18: network play, a server run and a client run of play, and the rules it rests on: no
// server to connect to, a full server, a client leaving, the race's input assignment and the state written
// while the send rate is above 0.
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class NetworkPlayTests
	{
		[Fact]
		public void AServerRunAndAClientRunRegisterEachOtherAndOnlyTheServersButtonsAct()
		{
			var server = PlayRun.Begin("Intro", 450, null, "--connection", "server", "--port", "25102",
				"--at", "150:click:Medium", "--at", "300:click:Level 1");
			Thread.Sleep(1000);
			PlayRun c = PlayRun.Start("Intro", 350, null, "--connection", "client", "--port", "25102", "--at", "100:click:Level 1");
			PlayRun s = server.Wait();

			// Each side registered the other: the client got the server's game control and its own slot.
			int connected = c.FrameOf("log: connected to the server at 127.0.0.1:25102");
			Assert.True(connected > 0 && c.FrameOf("| Successfully connected") >= connected, c.ToString());
			Assert.True(s.FrameOf("| New player connected") > 0, s.ToString());

			// The client's level button is refused, on both screens; the server's presses act on the client too.
			Assert.True(c.FrameOf("| Allowed only on server") >= 100, c.ToString());
			Assert.True(s.FrameOf("| Allowed only on server") > 0, s.ToString());
			Assert.True(c.FrameOf("prefs: scenario=1") > 100, c.ToString());
			int fight = c.FrameOf("scene: fightTest");
			Assert.True(fight > c.FrameOf("prefs: scenario=1") && s.FrameOf("scene: fightTest") > 300, c.ToString());
			Assert.Empty(s.Errors);
			Assert.Empty(c.Errors);
		}

		[Fact]
		public void AClientWithNoServerToConnectToLogsAnErrorAndItsSceneRuns()
		{
			var log = Scene.Load("Intro", NetworkBase.ConnectionType.Client, 25103);
			for (int i = 0; i < 3; i++)
				Engine.RunFrame();

			Assert.Contains("0 error: Network.Connect to 127.0.0.1:25103 failed", log.ToString());
			Assert.DoesNotContain("connected to the server", log.ToString());
			Assert.Contains("screen: Aircraft | Difficulty | > Low < |", log.ToString());
		}

		[Fact]
		public void AFullServerRefusesAClientAndOneThatLeavesFreesOnlyItsSlot()
		{
			var log = Scene.Load("Intro", NetworkBase.ConnectionType.Server, 25104);
			for (int i = 0; i < 3; i++)
				Engine.RunFrame();
			NetworkController nc = NetworkController.instance;
			NetworkKeyboard keyboard = nc.players[0].keyboard;
			string[] client = { "--connection", "client", "--port", "25104" };

			// Four slots: the local player and three clients, one after the other.
			var first = PlayRun.Begin("Intro", 1000, null, client);
			Assert.True(Scene.RunUntil(() => nc.players[1] != null));
			var leaving = PlayRun.Begin("Intro", 200, null, client);
			Assert.True(Scene.RunUntil(() => nc.players[2] != null));
			var third = PlayRun.Begin("Intro", 1000, null, client);
			Assert.True(Scene.RunUntil(() => nc.players[3] != null));

			// The second one's run ends: its slot is free, the others' and the local player's objects stay.
			NetworkPlayer second = nc.players[2].player;
			Assert.True(Scene.RunUntil(() => nc.players[2] == null));
			Assert.True(nc.players[1] != null && nc.players[3] != null && leaving.Ended);
			Assert.True(nc && keyboard && nc.players[0].keyboard == keyboard);

			// A new client takes the free slot; one more finds no room and is let go.
			var fourth = PlayRun.Begin("Intro", 1000, null, client);
			Assert.True(Scene.RunUntil(() => nc.players[2] != null));
			Assert.True(nc.players[2].player != second);
			var fifth = PlayRun.Begin("Intro", 1000, null, client);
			Assert.True(Scene.RunUntil(() => log.ToString().Contains("No room for incoming player")));
			Assert.True(fifth.Wait().Has("log: disconnected from the server"));
			foreach (var run in new[] { first, third, fourth })
				run.Stop();
			Assert.DoesNotContain(" error:", log.ToString());
		}

		[Theory]
		[InlineData(NetworkBase.ConnectionType.StandAlone)]
		[InlineData(NetworkBase.ConnectionType.Server)]
		public void TheRaceGivesThePlayersKeyboardToItsAircraftAndSendsStateOnlyAboveSendRateZero(NetworkBase.ConnectionType connection)
		{
			var log = Scene.Load("race", connection);
			for (int i = 0; i < 3; i++)
				Engine.RunFrame();
			NetworkController nc = NetworkController.instance;
			Controller race = Scene.Find<Controller>();
			NetworkKeyboard keyboard = nc.players[0].keyboard;

			// The player's aircraft reads the player's keyboard, the rivals none; a server sends it as a buffered RPC.
			Assert.Equal("PlayerKeyb0", keyboard.name);
			Assert.Same(keyboard, race.aircrafts[0].GetComponent<AirCraftController2>().keyboardInput);
			Assert.All(race.aircrafts.Skip(1), a => Assert.Null(a.GetComponent<AirCraftController2>().keyboardInput));
			bool server = connection == NetworkBase.ConnectionType.Server;
			Assert.Equal(server, Network.buffered.Any(b => b.name == "assignInput"));
			if (!server)
				return;

			// Send rate 0 (as NetworkBase sets it): nothing is written; above 0 the keyboard and the aircraft write.
			NetworkAllignPos align = race.aircrafts[0].GetComponent<NetworkAllignPos>();
			Engine.RunFrame();
			Assert.False(keyboard.sending);
			Assert.Equal(Vector3.zero, align.position);
			nc.setSendRateGeneral(15);
			Engine.RunFrame();
			Assert.True(keyboard.sending);
			Assert.Equal(align.transform.position, align.position);
			Assert.DoesNotContain(" error:", log.ToString());
		}
	}
}
