// GameCenter match entry from the main menu (jobs.md 12) through MainMenuView on the scene MainMenuScene builds.
// The other instance is played by the test over loopback with the GameCenter stand-in's line protocol (one
// message a line, tab-separated escaped fields): it answers the menu's handshake as its own menu does.
using System;
using System.Collections.Generic;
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

	LoopbackPeer peer;
	int answered;
	// What the other device answers a handshake message with, where a test sets it.
	Func<string[], string> answer;

	public void Dispose()
	{
		// The game's end closes first: the peer reads to its end and stops (a read on a disposed peer would throw).
		GameCenterMultiplayerBinding.Unlink();
		GameCenterBinding.Authenticate(null);
		GameCenterBinding.Scores.Clear();
	}

	/// <summary>Steps the frames until done; the other device answers each handshake message, as the slower device.</summary>
	new void Until(Func<bool> done)
	{
		for (int i = 0; i < 400 && !done(); i++)
		{
			Engine.Step(1);
			Thread.Sleep(2);
			for (List<string[]> ms = peer.Messages(); answered < ms.Count; answered++)
			{
				string[] m = ms[answered];
				if (m[0] == "ReceiveOpponentNameGC") peer.SendGC("", m[0], "Muffin");
				if (!Acks.ContainsKey(m[0])) continue;
				peer.SendGC("", Acks[m[0]], "");
				peer.SendGC("", m[0], answer != null ? answer(m) : m[0] == "SendDevicePerformanceGC" ? (int.Parse(m[1]) + 1).ToString() : m[1]);
			}
		}
		Assert.True(done());
	}

	/// <summary>Online Versus picked; the other device asks for the same group and the handshake shows the GC level select.</summary>
	void Handshake(MainMenuView view)
	{
		Program.Click(view.buttonMultiplayer.name);
		Engine.Step(50);
		Program.Click(view.buttonMultiplayerOnline.name);
		Program.Click(view.buttonOnlineVersus.name);
		Until(() => peer.Any(f => f[0] == "M"));
		peer.Send("M", "0", "Muffin");
		Until(() => view.buttonBackLevelSelectGC.transform.parent.gameObject.active);
	}

	/// <summary>A signed-in player with friends' scores on level 1 picks Online Versus; the other device asks for the same group and the handshake shows the GC level select.</summary>
	MainMenuView Matched()
	{
		MainMenuView view = OpenMainMenu();

		PrefsWriter.SetValueCSPM<bool>("LevelUnlocked0", true);
		PrefsWriter.SetValueCSPM<bool>("LevelUnlocked1", true);
		foreach (string s in new[] { "Ann 120", "Bob 300" })
			GameCenterBinding.Scores.Add(new GameCenterScore { alias = s.Split(' ')[0], category = Achievements.LeaderboardIDForLevel(3), value = long.Parse(s.Split(' ')[1]) });
		GameCenterBinding.Authenticate("Knight");
		peer = LoopbackPeer.GameCenterLink();

		Handshake(view);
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
	public void Job12_SignedInOnlineVersus_HandshakeHostsTheGCLevelSelect_PlayLoadsBothBehindFriendsScores_AndTheNextLevelAfterTheRound()
	{
		MainMenuView view = Matched();
		LoadingScreen friends = view.loadingScreenFriends;
		Program.Click(view.buttonPlayLevelSelectGC.name);
		Until(() => peer.Message("LoadLevelAllPlayersGC") != null);
		Assert.Equal(new[] { "MainMenuView", "LoadLevelAllPlayersGC", "GamePlay,3" }, peer.Message("LoadLevelAllPlayersGC"));
		Assert.Equal("GamePlay", Application.loadedLevelName);
		Assert.Equal(3, PrefsWriter.GetValue("LevelToLoad", 0));
		Assert.IsAssignableFrom<MultiPlayerGC>(GamePlayController.Handler);
		Assert.Same(friends, GamePlayController.Instance.LoadingScreenObject);
		Assert.Equal("Bob 300\nAnn 120\n", friends.friendsHighScores.scoresText.text);

		// After the round this player's Level select takes both to the GC level select, where Play loads the
		// next level on both.
		Program.Click(friends.name);
		Until(() => peer.Message("OtherLevelSetupReadyGC") != null);
		peer.SendGC("GamePlayController", "OtherLevelSetupReadyGC", "");
		Until(() => Time.timeScale == 1);
		PauseMenuController pmc = GamePlayController.Instance.pauseMenuController;
		// a perk slot bought: its list has the keys as he leaves
		GamePlayController.Instance.PrefKeeper.SetValueCSPM<int>("PerkSlots", 1);
		GamePlayController.Instance.playerController.XForm.position = new Vector3(0, -4, 0);
		Until(() => pmc.groupAfterDeathMenu.active);
		Program.Click(pmc.buttonLevelSelect.name);
		view = MainMenuView.Instance;
		Assert.True(view.buttonBackLevelSelectGC.transform.parent.gameObject.active);
		view.levelSelectScrollListGC.ScrollToItemNumber(0);
		Engine.Step(2);
		Program.Click(view.buttonPlayLevelSelectGC.name);
		Until(() => peer.Messages().FindAll(m => m[0] == "LoadLevelAllPlayersGC").Count == 2);
		Assert.Equal(2, PrefsWriter.GetValue("LevelToLoad", 0));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Job12_DevicesOfOneRankInALocaleWithCommaDecimals_TheLaterConnectionGivesUpHosting()
	{
		MainMenuView view = OpenMainMenu();
		GameCenterBinding.Authenticate("Knight");
		peer = LoopbackPeer.GameCenterLink();
		// the other device has this one's rank and connected half a second earlier
		System.Globalization.CultureInfo invariant = System.Globalization.CultureInfo.InvariantCulture, culture = System.Globalization.CultureInfo.CurrentCulture;
		answer = m => m[0] == "DecideWhoIsServerGC" ? (double.Parse(m[1], invariant) - 500.5).ToString(invariant) : m[1];
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		try
		{
			Handshake(view);
		}
		finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
		Assert.False(view.IsOnlineMultiPlayerServer);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Job12_OtherPlayerLeavesTheGCLevelSelect_PlayIsWithdrawn()
	{
		MainMenuView view = Matched();
		Thread.Sleep(20); // what was sent is read: the peer waits on a quiet line when it leaves
		peer.Dispose();
		Until(() => !view.buttonPlayLevelSelectGC.gameObject.active);
		Assert.Equal(Language.Instance.GetText("OTHER_PLAYER_HAS_DISCONNECTED"), view.textMeshServerInfoGC.text);
		Assert.False(view.IsOnlineMultiPlayerServer);
		Assert.True(view.buttonBackLevelSelectGC.transform.parent.gameObject.active);
	}
}
