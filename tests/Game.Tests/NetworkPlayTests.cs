// Issue #13: network play as a server, through play, and the rules it rests on: a full server, a player
// leaving, the race's input assignment and the state written while the send rate is above 0.
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class NetworkPlayTests
	{
		[Fact]
		public void AServerRunWelcomesAConfiguringPlayerSendsPressesToAllAndRefusesOneInPlay()
		{
			var run = PlayRun.Start("Intro", 160, null, "--connection", "server",
				"--at", "5:peer-connect", "--at", "20:click:Medium", "--at", "40:click:Level 1", "--at", "150:peer-connect");

			// The game control came through Network.Instantiate, the local player was registered and its keyboard
			// bound through buffered calls; the new player got them, the next slot and the floating message.
			Assert.True(run.Has("5 log: buffered to player 1: Instantiate GameControl, registerUser, Instantiate PlayerKeyboard, bindKeyboardToPlayer"), run.ToString());
			Assert.True(run.Has("5 log: RPC registerUser to OthersBuffered"), run.ToString());
			Assert.True(run.FrameOf("| New player connected") == 6, run.ToString());

			// A press goes to all players through a buffered RPC and acts here.
			Assert.True(run.FrameOf("RPC setPressedButton to AllBuffered") == 21, run.ToString());
			Assert.True(run.FrameOf("prefs: scenario=1") > 21, run.ToString());
			int fight = run.FrameOf("scene: fightTest");
			Assert.True(fight > 40, run.ToString());

			// Once the level plays, a player that connects is refused.
			Assert.True(run.FrameOf("Connection allowed only during configuration. Actual staus: gamePlaying") == 150, run.ToString());
			Assert.Empty(run.Errors);
		}

		[Fact]
		public void AFullServerRefusesAPlayerAndOneThatLeavesFreesOnlyItsSlot()
		{
			var log = Scene.Load("Intro", NetworkBase.ConnectionType.Server);
			for (int i = 0; i < 3; i++)
				Engine.RunFrame();
			NetworkController nc = NetworkController.instance;
			NetworkKeyboard keyboard = nc.players[0].keyboard;
			for (int i = 0; i < 4; i++)
				NetworkHost.PeerConnect();

			// Four slots: the local player and three remote ones; the fourth remote is let go.
			Assert.Contains("No room for incoming player", log.ToString());
			NetworkPlayer[] held = nc.players.Select(p => p.player).ToArray();
			Assert.Equal(held.Skip(1), Network.remotes);

			// The last one leaves: its slot is free, the local player's objects stay, a new player takes the slot.
			NetworkHost.PeerDisconnect();
			Engine.RunFrame();
			Assert.Null(nc.players[3]);
			Assert.True(nc && keyboard && nc.players[0].keyboard == keyboard);
			NetworkHost.PeerConnect();
			Assert.True(nc.players[3].player == Network.remotes.Last());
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
