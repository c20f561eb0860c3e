// Issue #5: network play as a server, with a play run as its client.
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class NetworkServerTests
	{
		static readonly string[] Client = { "--connection", "client", "--port", "25101" };

		[Fact]
		public void ServerRegistersLocalAndConfiguringPlayersAndRefusesOnesJoiningInPlay()
		{
			var log = Scene.Load("Intro", NetworkBase.ConnectionType.Server, 25101);
			for (int i = 0; i < 3; i++)
				Engine.RunFrame();

			// The server started, the game control came through Network.Instantiate, the local player has
			// slot 0 and the keyboard bound through the RPC.
			NetworkController nc = NetworkController.instance;
			Assert.Same(nc.networkView, NetworkView.Find(nc.networkView.viewID));
			Assert.True(nc.players[0].player == Network.player);
			Assert.Equal("PlayerKeyb0", nc.players[0].keyboard.name);
			Assert.Equal(0, nc.currentPlayerIndex);

			// A client joins during configuration: it gets the buffered calls and the next free slot.
			Assert.Equal(GameStatusEnum.gameConfiguration, BaseController.c.status);
			var client = PlayRun.Begin("Intro", 300, null, Client);
			Assert.True(Scene.RunUntil(() => nc.players[1] != null), log.ToString());
			NetworkPlayer remote = nc.players[1].player;
			Assert.True(remote != Network.player);
			Assert.Null(nc.players[2]);

			// The player starts a level: once it plays, a client that joins is refused and let go.
			Play.Program.Schedule(Engine.frame + 1, "click:Level 1");
			Assert.True(Scene.RunUntil(() => NetworkController.instance != nc && BaseController.c.status == GameStatusEnum.gamePlaying));
			var late = PlayRun.Begin("Intro", 100, null, Client);
			Assert.True(Scene.RunUntil(() => log.ToString().Contains("Connection allowed only during configuration. Actual staus: gamePlaying")));
			Assert.DoesNotContain(NetworkController.instance.players, p => p != null && p.player != Network.player);

			// The first client was registered with the buffered calls; the late one was let go.
			PlayRun c = client.Wait();
			Assert.True(c.FrameOf("| Successfully connected") > 0, c.ToString());
			Assert.True(late.Wait().Has("log: disconnected from the server"));
		}
	}
}
