// Issue #5: network play as a server, on the stand-in's one-peer network.
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class NetworkServerTests
	{
		[Fact]
		public void ServerRegistersLocalAndConfiguringPlayersAndRefusesOnesJoiningInPlay()
		{
			var log = Scene.Load("Intro", NetworkBase.ConnectionType.Server);
			for (int i = 0; i < 3; i++)
				Engine.RunFrame();

			// The server started, the game control came through Network.Instantiate, the local player has
			// slot 0 and the keyboard bound through the RPC.
			NetworkController nc = NetworkController.instance;
			Assert.Same(nc.networkView, NetworkView.Find(nc.networkView.viewID));
			Assert.True(nc.players[0].player == Network.player);
			Assert.Equal("PlayerKeyb0", nc.players[0].keyboard.name);
			Assert.Equal(0, nc.currentPlayerIndex);

			// A remote player joins during configuration: it gets the buffered calls and the next free slot.
			Assert.Equal(GameStatusEnum.gameConfiguration, BaseController.c.status);
			NetworkHost.PeerConnect();
			Assert.Contains("buffered to player 1: Instantiate GameControl, registerUser, Instantiate PlayerKeyboard, bindKeyboardToPlayer", log.ToString());
			Assert.Contains("RPC registerUser to OthersBuffered", log.ToString());
			NetworkPlayer remote = nc.players[1].player;
			Assert.True(remote != Network.player);
			Assert.Null(nc.players[2]);

			// The player starts a level: once it plays, a remote player that joins is refused and let go.
			Play.Program.Schedule(Engine.frame + 1, "click:Level 1");
			for (int i = 0; i < 200 && !(NetworkController.instance != nc && BaseController.c.status == GameStatusEnum.gamePlaying); i++)
				Engine.RunFrame();
			Assert.Equal(GameStatusEnum.gamePlaying, BaseController.c.status);
			NetworkHost.PeerConnect();
			Assert.Contains("Connection allowed only during configuration. Actual staus: gamePlaying", log.ToString());
			Assert.DoesNotContain(NetworkController.instance.players, p => p != null && p.player != Network.player);
			Assert.Equal(new[] { remote }, Network.remotes);
		}
	}
}
