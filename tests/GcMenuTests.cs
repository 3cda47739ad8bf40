// GameCenter match entry from the main menu (jobs.md 12) through MainMenuView on the scene MainMenuScene builds.
// The other instance is played by the test over loopback with the GameCenter stand-in's line protocol (one
// message a line, tab-separated escaped fields): it answers the menu's handshake as its own menu does.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

public class GcMenuTests : GameTest, IDisposable
{
	// The handshake's messages and the acknowledgement each gets.
	static readonly Dictionary<string, string> Acks = new Dictionary<string, string>
	{
		{ "SendDevicePerformanceGC", "SentDevicePerformanceGC" }, { "DecideWhoIsServerGC", "DecidedWhoIsServerGC" },
		{ "EnteredMainMenuGC", "EnteredMainMenuAckGC" }, { "UpdateRemoteLevelStatusGC", "UpdateRemoteLevelStatusAckGC" },
		{ "ShowLevelSelectGC", "ShowLevelSelectAckGC" },
	};

	TcpClient tcp;
	StreamWriter writer;
	readonly ConcurrentQueue<string[]> inbox = new ConcurrentQueue<string[]>();
	readonly List<string[]> got = new List<string[]>();

	public void Dispose()
	{
		if (tcp != null) tcp.Close();
		GameCenterMultiplayerBinding.Unlink();
		GameCenterBinding.Authenticate(null);
		GameCenterBinding.Scores.Clear();
	}

	void Line(params string[] fields) { writer.WriteLine(string.Join("\t", fields.Select(Uri.EscapeDataString))); }
	void Send(string method, string data) { Line("D", "TestGCWithRPC", "ReceiveMessageFromPeer", "\n" + method + "\n" + data); }

	/// <summary>Steps the frames until done; the other device answers each handshake message, as the slower device.</summary>
	void Until(Func<bool> done)
	{
		for (int i = 0; i < 400 && !done(); i++)
		{
			Engine.Step(1);
			Thread.Sleep(2);
			string[] f;
			while (inbox.TryDequeue(out f))
			{
				got.Add(f);
				string[] m = f[0] == "D" ? f[3].Split('\n') : null;
				if (m == null) continue;
				if (m[1] == "ReceiveOpponentNameGC") Send(m[1], "Muffin");
				if (!Acks.ContainsKey(m[1])) continue;
				Send(Acks[m[1]], "");
				Send(m[1], m[1] == "SendDevicePerformanceGC" ? (int.Parse(m[2]) + 1).ToString() : m[2]);
			}
		}
		Assert.True(done());
	}

	/// <summary>A signed-in player with friends' scores on level 1 picks Online Versus; the other device asks for the same group and the handshake shows the GC level select.</summary>
	MainMenuView Matched()
	{
		Program.Boot(null);
		Engine.LoadLevelNow(0, false);
		Engine.Step(2);
		MainMenuView view = UnityEngine.Object.FindObjectOfType<MainMenuView>();
		// The friends' loading screen: a second screen with the scores panel (the scene builds only the plain one).
		LoadingScreen friends = UnityEngine.Object.Instantiate(view.loadingScreen);
		friends.friendsHighScores = SceneKit.Add<FriendsHighscores>("FriendsHighscores", friends.transform);
		SceneKit.Fill(friends.friendsHighScores);
		view.loadingScreenFriends = friends;

		PrefsWriter.SetValueCSPM<bool>("LevelUnlocked0", true);
		PrefsWriter.SetValueCSPM<bool>("LevelUnlocked1", true);
		foreach (string s in new[] { "Ann 120", "Bob 300" })
			GameCenterBinding.Scores.Add(new GameCenterScore { alias = s.Split(' ')[0], category = Achievements.LeaderboardIDForLevel(3), value = long.Parse(s.Split(' ')[1]) });
		GameCenterBinding.Authenticate("Knight");
		TcpListener other = new TcpListener(IPAddress.Loopback, 0);
		other.Start();
		GameCenterMultiplayerBinding.Join(((IPEndPoint)other.LocalEndpoint).Port);
		tcp = other.AcceptTcpClient();
		other.Stop();
		writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true, NewLine = "\n" };
		StreamReader reader = new StreamReader(tcp.GetStream());
		new Thread(() =>
		{
			try { string l; while ((l = reader.ReadLine()) != null) inbox.Enqueue(l.Split('\t').Select(Uri.UnescapeDataString).ToArray()); }
			catch (IOException) { }
		}) { IsBackground = true }.Start();

		Program.Click(view.buttonMultiplayer.name);
		Engine.Step(50);
		Program.Click(view.buttonMultiplayerOnline.name);
		Program.Click(view.buttonOnlineVersus.name);
		Until(() => got.Any(f => f[0] == "M"));
		Line("M", "0", "Muffin");
		Until(() => view.buttonBackLevelSelectGC.transform.parent.gameObject.active);
		Assert.True(view.IsOnlineMultiPlayerServer);
		Assert.True(PrefsWriter.GetValue("OnlineMultiplayerServer", false));
		Assert.Equal("Muffin", GeneralPurposeVariables.GCOpponentName);
		Assert.False(view.popupStatusMessage.gameObject.active);
		Assert.Empty(Engine.Exceptions);
		view.levelSelectScrollListGC.ScrollToItemNumber(1);
		Engine.Step(2);
		Assert.True(view.buttonPlayLevelSelectGC.gameObject.active);
		return view;
	}

	[Fact]
	public void Job12_SignedInOnlineVersus_HandshakeHostsTheGCLevelSelect_PlayLoadsBothBehindFriendsScores()
	{
		MainMenuView view = Matched();
		LoadingScreen friends = view.loadingScreenFriends;
		Program.Click(view.buttonPlayLevelSelectGC.name);
		Until(() => got.Any(f => f[0] == "D" && f[3] == "MainMenuView\nLoadLevelAllPlayersGC\nGamePlay,3"));
		Assert.Equal("GamePlay", Application.loadedLevelName);
		Assert.Equal(3, PrefsWriter.GetValue("LevelToLoad", 0));
		Assert.IsAssignableFrom<MultiPlayerGC>(GamePlayController.Handler);
		Assert.Same(friends, GamePlayController.Instance.LoadingScreenObject);
		Assert.Equal("Bob 300\nAnn 120\n", friends.friendsHighScores.scoresText.text);
	}

	[Fact]
	public void Job12_OtherPlayerLeavesTheGCLevelSelect_PlayIsWithdrawn()
	{
		MainMenuView view = Matched();
		tcp.Close();
		Until(() => !view.buttonPlayLevelSelectGC.gameObject.active);
		Assert.Equal(Language.Instance.GetText("OTHER_PLAYER_HAS_DISCONNECTED"), view.textMeshServerInfoGC.text);
		Assert.False(view.IsOnlineMultiPlayerServer);
		Assert.True(view.buttonBackLevelSelectGC.transform.parent.gameObject.active);
	}
}
