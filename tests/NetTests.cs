// Local-network jobs (jobs.md 10-11) through MainMenuView on the scene MainMenuScene builds. The
// other instance is played by the test over loopback: UDP for the announcements, and the network stand-in's
// line protocol on TCP (one message a line, tab-separated escaped fields).
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

public class NetTests : GameTest, IDisposable
{
	const int LanPort = 25000;

	/// <summary>The first RPC of that name the peer got (steps the frames until it comes).</summary>
	static string[] Wait(LoopbackPeer peer, string rpc)
	{
		Until(() => peer.Count(rpc) > 0);
		return peer.Find(f => f.Length > 4 && f[4] == rpc);
	}

	static void Announce(UdpClient udp, int port, string text)
	{
		byte[] data = Encoding.UTF8.GetBytes(text);
		udp.Send(data, data.Length, "127.0.0.1", port);
	}

	public void Dispose()
	{
		foreach (LanBroadcastService s in UnityEngine.Object.FindObjectsOfType<LanBroadcastService>()) s.StopBroadCasting();
	}

	[Fact]
	public void Job10_LanHost_AnnouncesVersion8_TakesOneClient_SendsTheNextAway_AnnouncesAgainWhenItsClientLeaves()
	{
		MainMenuView view = OpenMainMenu();
		using (UdpClient searcher = new UdpClient(new IPEndPoint(IPAddress.Loopback, view.GetComponent<LanBroadcastService>().broadcastPort)))
		{
			view.buttonCreateWifiServer.ButtonClicked();
			Until(() => searcher.Available > 0);
			IPEndPoint from = null;
			string[] announced = Encoding.UTF8.GetString(searcher.Receive(ref from)).Split('~');
			Assert.Equal("127.0.0.1", from.Address.ToString());
			Assert.Equal(ConditionalCompile.DeviceName, announced[0]);
			Assert.Equal("8", announced[2]);
			Assert.True(Network.isServer);

			// A client gets the host's level flags, then its name with the version and the client's slot.
			LoopbackPeer client = LoopbackPeer.Connect(LanPort);
			string[] serverData = Wait(client, "SendServerDataToClientRPC");
			Assert.Equal(new[] { "s" + ConditionalCompile.DeviceName + "^8", "i1" }, serverData.Skip(5).Take(2).ToArray());
			Assert.Equal(9, client.Count("UpdateRemoteLevelStatusRPC"));
			client.Send("R", "O", "1", "MainMenuView", "TellEveryonePlayerInfoRPC", "i1", "sPeer^8", "b0");
			Until(() => view.textMeshMultiplayerStatus.text.StartsWith("Peer"));

			// Past the cap of one client a newcomer is told to leave, and the host stays silent.
			using (LoopbackPeer late = LoopbackPeer.Connect(LanPort))
				Wait(late, "DisconnectFromServerRPC");
			Until(() => Network.connections.Length == 1);
			while (searcher.Available > 0) searcher.Receive(ref from);

			// Its client gone, the host names it and announces again.
			client.Dispose();
			Until(() => searcher.Available > 0);
			Assert.StartsWith("Peer", view.textMeshNetworkRelatedMessages.text);
		}
	}

	[Fact]
	public void Job11_LanJoin_RefusesAnOtherVersion_ConnectsToVersion8_AndLoadsTheHostsLevel()
	{
		MainMenuView view = OpenMainMenu();
		int port = view.GetComponent<LanBroadcastService>().broadcastPort;
		TcpListener host = new TcpListener(IPAddress.Loopback, LanPort);
		host.Start();
		try
		{
			using (UdpClient announcer = new UdpClient())
			{
				view.buttonJoin.ButtonClicked();
				HostButton button = view.hostArray.Items[0];
				Announce(announcer, port, "OldHost~2~7");
				Until(() => button.gameObject.active);
				Assert.StartsWith("OldHost", button.buttonText.text);
				button.ButtonClicked();
				Assert.True(view.popUpWindow.gameObject.active);
				Assert.Equal(NetworkPeerType.Disconnected, Network.peerType);

				// A host not heard for 0.9 s leaves the list; then the right version is heard and joined.
				Thread.Sleep(1000);
				Until(() => !button.gameObject.active);
				Announce(announcer, port, "Host~2~8");
				Until(() => button.gameObject.active);
				button.ButtonClicked();
			}
			using (LoopbackPeer server = new LoopbackPeer(host.AcceptTcpClient()))
			{
				server.Send("H", "1");
				server.Send("R", "", "0", "MainMenuView", "SendServerDataToClientRPC", "sHost^8", "i1", "s127.0.0.1", "b0");
				Wait(server, "TellEveryonePlayerInfoRPC");
				Assert.Equal(9, server.Count("UpdateRemoteLevelStatusRPC"));
				Until(() => view.buttonBackLevelSelectWL.transform.parent.gameObject.active);
				Assert.False(view.buttonPlayLevelSelectWL.gameObject.active);

				server.Send("R", "", "0", "MainMenuView", "LoadLevelAllPlayersRPC", "sGamePlay", "i5");
				Until(() => Application.loadedLevelName == "GamePlay");
				Assert.Equal(5, PrefsWriter.GetValue("LevelToLoad", 0));
			}
		}
		finally { host.Stop(); }
	}
}
