// The multiplayer game modes (jobs.md 24) on the start's gameplay scene, this instance playing one player; the
// other device is played by the test over loopback: TCP with the stand-ins' line protocol (one message a line,
// tab-separated escaped fields), GameCenter ("D" lines to TestGCWithRPC) or the local network ("R" lines, the
// modes' MessageRPC).
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class MpTests : GameTest, IDisposable
{
	LoopbackPeer peer;
	bool online;
	GamePlayController gpc;
	PlayerController player;
	MultiPlayerVersus mode;

	/// <summary>Ends the game as a quit does (OnDestroy unsubscribes the scripts from the stand-ins' static events).</summary>
	public void Dispose()
	{
		foreach (GameObject go in Engine.Objects.Where(o => o.transform.parent == null)) UnityEngine.Object.DestroyImmediate(go);
		if (peer != null) peer.Dispose();
		GameCenterMultiplayerBinding.Unlink();
		GameCenterBinding.Authenticate(null);
		Network.Disconnect();
	}

	/// <summary>Plays a level in the mode: the device linked to the test's peer (in a GameCenter match, or as the local network's server), its round started.</summary>
	void Play(PlayMode playMode, int scene, bool server = true)
	{
		Program.Boot();
		online = playMode == PlayMode.MultiplayerVSOnline || playMode == PlayMode.MultiplayerCOOPOnline;
		if (online)
		{
			peer = LoopbackPeer.GameCenterLink();
			GameCenterBinding.Authenticate("Knight");
			GameCenterMultiplayerBinding.showMatchmakerWithFilters(2, 2, 0, 0);
			Until(() => peer.Any(f => f[0] == "M"));
			peer.Send("M", "0", "Muffin");
			// In the match once a message gets through.
			Until(() => { GameCenterMultiplayerBinding.sendMessageToAllPeers("TestGCWithRPC", "ReceiveMessageFromPeer", "\nMatched\n", true); return peer.Any(f => f[0] == "D"); });
		}
		else
		{
			// A free port: other instances on this machine may hold the menu's.
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			Network.InitializeServer(32, port, false);
			peer = new LoopbackPeer(new TcpClient("127.0.0.1", port));
			Until(() => Network.connections.Length == 1);
		}
		PrefsWriter.SetValue<int>("LevelToLoad", scene);
		PrefsWriter.PlayMode = playMode;
		PrefsWriter.SetValue<bool>("OnlineMultiplayerServer", server);
		new PrefsKeeper().SetValueCS<bool>("noob at device", false);
		new PrefsKeeper().SetValueCSPM<int>("TOTAL_COUNT", 20);
		Engine.LoadLevelNow("GamePlay", false);
		gpc = GamePlayController.Instance;
		Engine.Step(3);
		player = gpc.playerController;
		mode = (MultiPlayerVersus)GamePlayController.Handler;
		Wait("OtherLevelSetupReadyGC");
		Send("OtherLevelSetupReadyGC");
		if (!server) Send("CountDownAndStartGameGC");
		else if (scene == 10) Send("ResetToInitialStateAckGC", Wait("ResetToInitialStateGC"));
		Until(() => Time.timeScale == 1);
		if (server) Send("OtherPlayerReadyToSpawnEnemiesGC");
	}

	void Send(string method, params object[] parameters)
	{
		string data = StringUtils.GetCommaSeparatedParams(parameters);
		if (online) peer.SendGC("GamePlayController", method, data);
		else peer.Send("R", "", "1", "GamePlayController", "MessageRPC", "s" + method, "s" + data);
	}

	/// <summary>The data of the last message of that name the mode sent (waiting for one).</summary>
	string Wait(string method)
	{
		Until(() => peer.Messages().Any(m => m[0] == method));
		return peer.Messages().Last(m => m[0] == method)[1];
	}

	int Count(string method) { return peer.Messages().Count(m => m[0] == method); }

	PlayerController Copy { get { return UnityEngine.Object.FindObjectsOfType<PlayerController>().Single(p => p != player); } }

	/// <summary>The enemy, set in front of this player, takes his arrows (Z) until it falls: the kill is his, and the other device hears of it.</summary>
	void Shoot(EnemyModel enemy)
	{
		Until(() => enemy.gameObject.active);
		enemy.transform.position = player.XForm.position + new Vector3(4 * player.Direction, 0, 0);
		Input.SetKey(KeyCode.Z, true);
		Until(() => !enemy.gameObject.active, 60);
		Input.SetKey(KeyCode.Z, false);
		Assert.Equal(1, mode.KillCount);
		Assert.Equal(enemy.EnemyType() + "," + enemy.PoolIndex, Wait("DeactivateEnemyGC"));
	}

	[Fact]
	public void Job24_OnlineVersus_TheServersWeaponChangeAndAStunReachTheClientThroughGamePlayController()
	{
		Play(PlayMode.MultiplayerVSOnline, 3);
		Assert.IsType<MultiPlayerGC>(mode);
		Assert.Equal(0, player.PlayerID);
		Assert.Equal(1, Count("CountDownAndStartGameGC"));
		CollectMuffin(player);
		Until(() => Count("PlayerChangeWeaponGC") == 2);
		string weapon = Wait("PlayerChangeWeaponGC");
		Assert.Equal(((int)player.CurrentPlayerType.PlayerCharacterType).ToString(), weapon);
		Assert.Equal("1", Wait("SetScoreGC"));

		// The other device: the client, whose copy of the server's player takes what the server sent.
		Dispose();
		Play(PlayMode.MultiplayerVSOnline, 3, false);
		Assert.Equal(1, player.PlayerID);
		Send("ActivatePlayerGC", 2f, 1.6f, 0f);
		Send("PlayerChangeWeaponGC", weapon);
		Until(() => Copy.Alive && ((int)Copy.CurrentPlayerType.PlayerCharacterType).ToString() == weapon);

		// An enemy the server spawned falls to this player's shot.
		Send("SpawnEnemyRemoteGC", 0, 0, 0, 1, 0);
		Shoot(Instantiator.Instance.enemyPools[0][0]);

		Send("OnBananaHitPlayerGC");
		Until(() => !player.controllable);
		Wait("StunGC");
		Until(() => player.controllable);

		// Quitting tells the other device, in its game or in its menu (no target object).
		gpc.pauseMenuController.buttonQuitYes.ButtonClicked();
		Until(() => peer.Any(f => f[0] == "D" && f[3] == "\nDisconnectFromGameGC\n"));
		Until(() => Application.loadedLevel == 0);
	}

	[Fact]
	public void Job24_LanVersus_TheServerSpawnsTheEnemiesOfBoth_AndMovesTheClientsCopy_ThenPicksTheNextLevelForBoth()
	{
		Play(PlayMode.MultiplayerVSLocal, 3);
		Assert.IsType<MultiPlayerVersus>(mode);
		string[] spawn = StringUtils.GetStringParamsFromString(Wait("SpawnEnemyRemoteGC"));
		EnemyModel enemy = Instantiator.Instance.enemyPools[int.Parse(spawn[0])][int.Parse(spawn[1])];
		Assert.True(enemy.gameObject.active);

		Shoot(enemy);

		Send("ActivatePlayerGC", 6f, 1.6f, 0f);
		Send("UpdatePlayerVariables", 4f, 1.6f, 0f, 0f);
		Until(() => Copy.Alive && Mathf.Abs(Copy.XForm.position.x - 4) < 0.1f);
		// What happens to the copy is the client's to tell.
		Copy.XForm.position = new Vector3(0, -4, 0);
		Engine.Step(2);
		Assert.True(Copy.Alive);
		Assert.Equal(0, Count("DeactivatePlayerGC"));
		// His player died where it last stood: the copy does not hold this player up.
		Send("UpdatePlayerVariables", 4f, 1.6f, 0f, 0f);
		Send("DeactivatePlayerGC");
		Until(() => !Copy.Alive);
		player.XForm.position = new Vector3(4, 4, 0);
		Engine.Step(30);
		Assert.True(player.XForm.position.y < 2);

		// Each player counts only his own muffin: the client's is in the other pool.
		Send("SpawnMuffinGC", 1, 0);
		MuffinScript clientsMuffin = Instantiator.Instance.muffinPools[1][0];
		Until(() => clientsMuffin.gameObject.active);
		player.XForm.position = clientsMuffin.transform.position + Vector3.up * 0.6f;
		Engine.Step(5);
		Assert.Equal(0, mode.MuffinsGathered);

		// The client's pause holds this game until he resumes.
		Send("PausePressedGC");
		Until(() => Time.timeScale == 0 && gpc.popUpSystem.popupStatusMessage.gameObject.active);
		Send("OtherPlayerResumedGameGC");
		Until(() => Time.timeScale == 1 && !gpc.popUpSystem.popupStatusMessage.gameObject.active);

		// His last life lost (a perk slot bought: its list has the keys as he leaves), this player's Level select
		// takes both to the menu's level select, where he picks the next level and Play loads it on both.
		gpc.PrefKeeper.SetValueCSPM<int>("PerkSlots", 1);
		player.XForm.position = new Vector3(0, -4, 0);
		Until(() => gpc.pauseMenuController.groupAfterDeathMenu.active);
		Program.Click(gpc.pauseMenuController.buttonLevelSelect.name);
		Wait("LoadLevelMainMenuGC");
		MainMenuView view = MainMenuView.Instance;
		Assert.True(view.buttonBackLevelSelectWL.transform.parent.gameObject.active);
		view.levelSelectScrollListWL.ScrollToItemNumber(0);
		Engine.Step(2);
		Program.Click(view.buttonPlayLevelSelectWL.name);
		Until(() => peer.Count("LoadLevelAllPlayersRPC") == 1);
		Assert.Equal("GamePlay", Application.loadedLevelName);
		Assert.Equal(2, PrefsWriter.GetValue("LevelToLoad", 0));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Job24_OnlineVersusBeanstalk_TheServerStacksTheModulesOfBoth_AndALastLifeThereLeavesTheOtherInSuddenDeath()
	{
		Play(PlayMode.MultiplayerVSOnline, 10);
		Assert.IsType<MultiPlayerGCBeanstalk>(mode);
		// The count down waited for the client's opening modules.
		Assert.True(peer.Messages().FindIndex(m => m[0] == "ResetToInitialStateGC") < peer.Messages().FindIndex(m => m[0] == "CountDownAndStartGameGC"));
		LevelModuleController modules = gpc.LevelModuleController;
		player.XForm.position = new Vector3(0, modules.SpawnHeight + 1, 0);
		Wait("SpawnPlatformGC");
		Until(() => int.Parse(Wait("SetRemoteHeightGC")) > 0);
		Assert.Equal((int)mode.HeightReached + "m", gpc.inGameMuffinCount.text);

		Assert.False(gpc.suppedDeathIcon.gameObject.active);
		Send("PlayerDiedBSGC", 1);
		Until(() => gpc.suppedDeathIcon.gameObject.active);
		Assert.Equal(0, player.ExtraLifesAvailable);
	}

	[Fact]
	public void Job24_LanCoop_APlayerOutOfLivesWaitsForHisPartnersMuffin_TheRoundEndsWhenBothAreOut()
	{
		Play(PlayMode.MultiplayerCOOPLocal, 3);
		Assert.IsType<MultiPlayerCOOPLocal>(mode);
		player.ExtraLifesAvailable = 0;
		player.XForm.position = new Vector3(0, -4, 0);
		Engine.Step(2);
		Assert.Equal("1", Wait("PlayerDiedGC"));
		Engine.Step(100);
		Assert.False(player.Alive);
		Assert.False(gpc.pauseMenuController.groupAfterDeathMenu.active);

		// The client took the muffin of both: it counts here, and this player is back.
		Send("PlayerTouchedMuffinGC", 0);
		Until(() => mode.MuffinsGathered == 1);
		Send("ReviveDeadPlayerGC");
		Until(() => player.Alive);

		// The client is out: this player's muffin brings him back.
		Send("PlayerDiedGC", 1);
		Engine.Step(5);
		CollectMuffin(player);
		Wait("ReviveDeadPlayerGC");

		// Both out: the round is over; the next starts when both have asked for it.
		Send("PlayerDiedGC", 1);
		player.XForm.position = new Vector3(0, -4, 0);
		Until(() => gpc.pauseMenuController.groupAfterDeathMenu.active);
		gpc.pauseMenuController.buttonRestart.ButtonClicked();
		Wait("RemotePlayerIsReadyToRestartGC");
		Engine.Step(10);
		Assert.False(player.Alive);
		Send("RemotePlayerIsReadyToRestartGC");
		Until(() => Count("CountDownAndStartGameGC") == 2 && player.Alive && Count("RemotePlayerIsReadyToRestartAckGC") == 1);
	}

	[Fact]
	public void Job24_OnlineCoop_TheOtherPlayerLeaving_ShowsItsMessage_ThenTheMainMenu()
	{
		Play(PlayMode.MultiplayerCOOPOnline, 3);
		Assert.IsType<MultiPlayerCOOPGC>(mode);
		Until(() => Instantiator.Instance.activeEnemies.Count > 0, 600);
		Shoot(Instantiator.Instance.activeEnemies[0]);
		peer.Dispose();
		Until(() => gpc.popUpSystem.popupSimple.gameObject.active);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(Language.Instance.GetText("OTHER_PLAYER_HAS_DISCONNECTED"), gpc.popUpSystem.popupSimple.description.text);
		gpc.popUpSystem.popupSimple.backgroundButton.ButtonClicked();
		Until(() => Application.loadedLevel == 0);
	}
}
