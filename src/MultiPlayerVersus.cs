using System;
using System.Collections;
using System.Text;
using UnityEngine;

/// <summary>
/// Two players on two devices over the local network (wifi): each device plays its own player and
/// shows the other's as a copy of it that the messages move. The server (player 0, red) spawns the
/// enemies; in versus each player chases his own muffin (player 1's is blue), and each round ends
/// for a player with his last life.
/// The messages are those GamePlayController receives online (..GC): the local network carries them
/// as one RPC, online (MultiPlayerGC) they go through GameCenter; either way the peer's mode runs
/// the method of that name, with the parameters joined by commas. Co-op (the ..COOP.. modes) and the
/// Beanstalk climb change the rules below where they say so.
/// </summary>
public class MultiPlayerVersus : BaseGameMode
{
	const float SYNC_INTERVAL = 0.1f;
	/// <summary>Real seconds between resends of a handshake message the peer has not acknowledged.</summary>
	const float RESEND_INTERVAL = 1f;
	const float STUN_LENGTH = 1f;

	protected PlayerController remotePlayer;
	protected bool localOut, remoteOut;
	protected int remoteScore;
	bool localReady, remoteReady, remoteReadyToSpawn;
	string handshake;
	bool left;
	float resendAt, syncTimer, initialHeight;

	protected virtual bool IsServer { get { return Network.isServer; } }

	protected virtual bool Coop { get { return false; } }

	/// <summary>Versus: each player's own muffin; co-op: one for both.</summary>
	int MuffinType { get { return Coop ? 0 : player.PlayerID; } }

	bool Beanstalk { get { return gpc.BeanStalkLevelLoaded; } }

	/// <summary>Leaves the local network session (the peer hears of it).</summary>
	public static void Disconnect()
	{
		Network.Disconnect();
	}

	protected virtual void Send(string message, params object[] parameters)
	{
		networkView.RPC("MessageRPC", RPCMode.Others, message, StringUtils.GetCommaSeparatedParams(parameters));
	}

	[RPC]
	void MessageRPC(string message, string data)
	{
		SendMessage(message, Encoding.UTF8.GetBytes(data));
	}

	protected static string[] Params(byte[] bytes)
	{
		return StringUtils.GetStringParamsFromString(Encoding.UTF8.GetString(bytes));
	}

	protected static int[] Ints(byte[] bytes)
	{
		return Array.ConvertAll(Params(bytes), int.Parse);
	}

	protected static float[] Floats(byte[] bytes)
	{
		return Array.ConvertAll(Params(bytes), float.Parse);
	}

	protected static Vector3 Position(float[] p)
	{
		return new Vector3(p[0], p[1], p[2]);
	}

	protected virtual void LeaveGame()
	{
		left = true;
		Disconnect();
	}

	#region level start and restart

	/// <summary>The level is set up with the other player's copy, and each player's muffin in his colour.</summary>
	public override void OnLevelSetupReady(LevelSetUp setUp)
	{
		if (!networkView)
		{
			gameObject.AddComponent<NetworkView>();
		}
		player.PlayerID = IsServer ? 0 : 1;
		remotePlayer = (PlayerController)Instantiate(player);
		remotePlayer.PlayerID = 1 - player.PlayerID;
		remotePlayer.Alive = false;
		base.OnLevelSetupReady(setUp);
		if (!Coop)
		{
			foreach (PlayerController pc in new[] { player, remotePlayer })
			{
				ins.SetMuffinOwner(pc, pc.PlayerID);
				ins.SetMuffinColor(gpc.playersColors[pc.PlayerID], pc.PlayerID);
			}
		}
	}

	/// <summary>The loading screen is gone: the round starts once the other player is ready too.</summary>
	public override void ReadyToStartLevel()
	{
		Handshake("OtherLevelSetupReadyGC");
	}

	void Handshake(string message)
	{
		handshake = message;
		resendAt = 0;
		localReady = true;
		gpc.ShowWaitingMessage();
		TryToStartRound();
	}

	public void OtherLevelSetupReadyGC(byte[] bytes)
	{
		Send("OtherLevelSetupReadyAckGC");
		RemoteReady();
	}

	public void OtherLevelSetupReadyAckGC()
	{
		handshake = null;
	}

	public void RemotePlayerIsReadyToRestartGC(byte[] bytes)
	{
		Send("RemotePlayerIsReadyToRestartAckGC");
		RemoteReady();
	}

	public void RemotePlayerIsReadyToRestartAckGC(byte[] bytes)
	{
		handshake = null;
	}

	void RemoteReady()
	{
		remoteReady = true;
		TryToStartRound();
	}

	/// <summary>The server starts the round when both players are ready (on the Beanstalk once the client has the same opening modules).</summary>
	void TryToStartRound()
	{
		if (!IsServer || !localReady || !remoteReady)
		{
			return;
		}
		localReady = remoteReady = false;
		if (Network.isServer)
		{
			ins.SetNetworkViewIDOnAllEnemies();
		}
		if (Beanstalk)
		{
			gpc.ResetToInitialPlayerSpawnPosition();
			gpc.LevelModuleController.ResetToInitialState();
			Send("ResetToInitialStateGC", gpc.LevelModuleController.SpawnModule(), gpc.LevelModuleController.SpawnModule());
		}
		else
		{
			CountDownAndStartGameGC(null);
		}
	}

	public void ResetToInitialStateGC(byte[] bytes)
	{
		gpc.ResetToInitialPlayerSpawnPosition();
		gpc.LevelModuleController.ResetToInitialState();
		int[] p = Ints(bytes);
		gpc.LevelModuleController.SpawnModule(p[0]);
		gpc.LevelModuleController.SpawnModule(p[1]);
		Send("ResetToInitialStateAckGC");
	}

	public void ResetToInitialStateAckGC(byte[] bytes)
	{
		CountDownAndStartGameGC(null);
	}

	/// <summary>The server starts the count down of both.</summary>
	public void CountDownAndStartGameGC(byte[] bytes)
	{
		if (IsServer)
		{
			Send("CountDownAndStartGameGC");
		}
		StartNewRound();
	}

	protected override void StartNewRound()
	{
		localOut = remoteOut = false;
		remoteScore = 0;
		base.StartNewRound();
		initialHeight = player.XForm.position.y;
	}

	/// <summary>The server spawns the enemies once the client's count down is over too; in co-op it spawns the muffin of both.</summary>
	protected override void StartSpawning()
	{
		if (IsServer)
		{
			if (remoteReadyToSpawn)
			{
				StartSpawningEnemies();
			}
		}
		else
		{
			Send("OtherPlayerReadyToSpawnEnemiesGC");
		}
		StartSpawningMuffins();
	}

	public void OtherPlayerReadyToSpawnEnemiesGC()
	{
		remoteReadyToSpawn = true;
		if (spawningStarted)
		{
			StartSpawningEnemies();
		}
	}

	public override void OnButtonRestartPressed()
	{
		pmc.WritePerksToPrefs();
		pmc.HidePerkSelectionMenu();
		Handshake("RemotePlayerIsReadyToRestartGC");
	}

	/// <summary>Handshake messages go again until the peer acknowledges them; the players' positions go a few times a second.</summary>
	protected virtual void Update()
	{
		if (handshake != null && Time.realtimeSinceStartup >= resendAt)
		{
			resendAt = Time.realtimeSinceStartup + RESEND_INTERVAL;
			Send(handshake);
		}
		if (!remotePlayer || !player.Alive)
		{
			return;
		}
		if (Beanstalk)
		{
			UpdateHeight();
		}
		syncTimer -= Time.deltaTime;
		if (syncTimer <= 0)
		{
			syncTimer = SYNC_INTERVAL;
			Vector3 position = player.XForm.position;
			Send("UpdatePlayerVariables", position.x, position.y, position.z, player.movementVector.x);
			if (Beanstalk)
			{
				Send("SetRemoteHeightGC", (int)HeightReached);
			}
		}
	}

	public void UpdatePlayerVariables(byte[] bytes)
	{
		float[] p = Floats(bytes);
		remotePlayer.XForm.position = Position(p);
		remotePlayer.movementVector.x = p[3];
	}

	#endregion

	#region muffins and score

	public override int MuffinsGathered
	{
		get { return Beanstalk ? (int)HeightReached : base.MuffinsGathered; }
		set { base.MuffinsGathered = value; }
	}

	public override void ShowGUI()
	{
		base.ShowGUI();
		gpc.inGameMuffinIcon.SetActiveRecursively(MuffinType == 0);
		gpc.inGameMuffinIconBlue.SetActiveRecursively(MuffinType == 1);
	}

	public override void UpdateInGameMuffinCount()
	{
		gpc.inGameMuffinCount.SetText(Beanstalk ? MuffinsGathered + "m" : MuffinsGathered.ToString());
	}

	/// <summary>The player's muffin comes back at a spawn point other than its last one; in co-op the server spawns it.</summary>
	protected override void SpawnNextMuffin()
	{
		if (Coop && !IsServer)
		{
			return;
		}
		int index = NextMuffinSpawnPoint();
		SpawnMuffin(MuffinType, index);
		Send("SpawnMuffinGC", MuffinType, index);
	}

	void SpawnMuffin(int type, int spawnPointIndex)
	{
		Vector3 position = ins.muffinSpawnPositions[spawnPointIndex].transform.position;
		ins.SpawnMuffin(type, 0, position.x, position.y, position.z, spawnPointIndex);
	}

	public void SpawnMuffinGC(byte[] bytes)
	{
		int[] p = Ints(bytes);
		SpawnMuffin(p[0], p[1]);
	}

	/// <summary>Only the player's own muffin counts (either in co-op); a muffin touched while the partner is out brings him back.</summary>
	public override void OnPlayerCollectedMuffin(PlayerController pc, MuffinScript muffin)
	{
		if (pc != player || !Coop && muffin.Owner != pc)
		{
			return;
		}
		Send("PlayerTouchedMuffinGC", MuffinType);
		if (Coop && remoteOut)
		{
			remoteOut = false;
			Send("ReviveDeadPlayerGC");
		}
		base.OnPlayerCollectedMuffin(pc, muffin);
		if (!Coop)
		{
			Send("SetScoreGC", MuffinsGathered);
		}
	}

	/// <summary>The other player took a muffin; in co-op it counts for both.</summary>
	public void PlayerTouchedMuffinGC(byte[] bytes)
	{
		ins.muffinPools[Ints(bytes)[0]][0].gameObject.SetActiveRecursively(false);
		if (Coop)
		{
			MuffinsGathered++;
			UpdateInGameMuffinCount();
			SpawnNextMuffin();
		}
	}

	public void SetScoreGC(byte[] bytes)
	{
		remoteScore = Ints(bytes)[0];
	}

	public override void OnMuffinFallThroughHole(MuffinScript muffin)
	{
		if (Coop || muffin.Owner == player)
		{
			base.OnMuffinFallThroughHole(muffin);
		}
	}

	public override void OnPlayerCollectedGift(PlayerController pc, SantaGiftScript gift)
	{
		if (pc == player && !gift.PickedUp && (Coop || gift.Owner == pc))
		{
			Send(Coop ? "PlayerTouchedGiftGCCOOP" : "PlayerTouchedGiftGC", MuffinType);
			base.OnPlayerCollectedGift(pc, gift);
		}
	}

	public void PlayerTouchedGiftGC(byte[] bytes)
	{
		base.OnPlayerCollectedGift(remotePlayer, (SantaGiftScript)ins.muffinPools[Ints(bytes)[0]][0]);
	}

	public void PlayerTouchedGiftGCCOOP(byte[] bytes)
	{
		PlayerTouchedGiftGC(bytes);
	}

	public override void OnPlayerDeliveredGift(PlayerController carrier, SantaGiftScript gift)
	{
		if (carrier == player)
		{
			base.OnPlayerDeliveredGift(carrier, gift);
		}
	}

	#endregion

	#region enemies

	/// <summary>The server's spawner spawns for both.</summary>
	public override void OnInstantiatorSpawnedEnemy(int enemyType, int poolIndex, int spawnPoint, bool isAngry)
	{
		if (!IsServer)
		{
			return;
		}
		int direction;
		int spawnPointIndex = ins.GetSpawnPointIndexAndMovementDirection(spawnPoint, out direction);
		ins.SpawnEnemySimple(enemyType, poolIndex, spawnPointIndex, direction, isAngry);
		Send("SpawnEnemyRemoteGC", enemyType, poolIndex, spawnPointIndex, direction, isAngry ? 1 : 0);
	}

	public void SpawnEnemyRemoteGC(byte[] bytes)
	{
		int[] p = Ints(bytes);
		ins.SpawnEnemySimple(p[0], p[1], p[2], p[3], p[4] == 1);
	}

	/// <summary>The spawner waits while neither player is in play.</summary>
	public override bool ShouldNOTSpawnNewEnemies()
	{
		return base.ShouldNOTSpawnNewEnemies() && !remotePlayer.Alive;
	}

	/// <summary>Only the server's enemies fall: it sends them back from a spawn point for both.</summary>
	public override void OnEnemyFallThroughHole(EnemyModel enemy)
	{
		if (IsServer)
		{
			base.OnEnemyFallThroughHole(enemy);
		}
	}

	/// <summary>Each player's kills are his; a lava rock he beats hits the boss on both devices.</summary>
	public override void OnEnemyKilled(bool showScore, PlayerController pc, EnemyModel enemy)
	{
		if (pc != player)
		{
			return;
		}
		base.OnEnemyKilled(showScore, pc, enemy);
		if (enemy.EnemyType() == 3)
		{
			Send("ThrowABallOnBossHeadGC", enemy.PoolIndex);
		}
	}

	public void ThrowABallOnBossHeadGC(byte[] bytes)
	{
		gpc.Diablo.HitByLavaBall();
	}

	public override void OnEnemyDeactivated(EnemyModel enemy)
	{
		base.OnEnemyDeactivated(enemy);
		Send("DeactivateEnemyGC", enemy.EnemyType(), enemy.PoolIndex);
	}

	public void DeactivateEnemyGC(byte[] bytes)
	{
		int[] p = Ints(bytes);
		EnemyModel enemy = ins.enemyPools[p[0]][p[1]];
		if (enemy.gameObject.active)
		{
			base.OnEnemyDeactivated(enemy);
		}
	}

	public void DeactivateEnemiesGC(byte[] bytes)
	{
		ClearEnemies();
	}

	public override void OnFreezeEnemy(EnemyModel enemy, float frostLength, PlayerController pc)
	{
		base.OnFreezeEnemy(enemy, frostLength, pc);
		Send("FreezeEnemyGC", enemy.EnemyType(), enemy.PoolIndex, frostLength);
	}

	public void FreezeEnemyGC(byte[] bytes)
	{
		float[] p = Floats(bytes);
		EnemyModel enemy = ins.enemyPools[(int)p[0]][(int)p[1]];
		// GamePlayController hands the co-op mode this message twice; the second finds the enemy frozen
		if (!enemy.Frozen)
			base.OnFreezeEnemy(enemy, p[2], remotePlayer);
	}

	/// <summary>A slow-down slows the enemies of both.</summary>
	public override void ChangeGameSpeed(float duration, float speed, bool slowedDownByPerk = false, int playerID = 0)
	{
		base.ChangeGameSpeed(duration, speed, slowedDownByPerk, playerID);
		Send("ChangeGameSpeedGC", duration, speed);
	}

	public void ChangeGameSpeedGC(byte[] bytes)
	{
		float[] p = Floats(bytes);
		base.ChangeGameSpeed(p[0], p[1]);
	}

	#endregion

	#region players

	protected override void RespawnPlayer(PlayerController pc, Vector3 position)
	{
		base.RespawnPlayer(pc, position);
		Send("ActivatePlayerGC", position.x, position.y, position.z);
	}

	public void ActivatePlayerGC(byte[] bytes)
	{
		base.RespawnPlayer(remotePlayer, Position(Floats(bytes)));
	}

	protected override void KillPlayer(PlayerController pc)
	{
		base.KillPlayer(pc);
		Send("DeactivatePlayerGC");
	}

	public void DeactivatePlayerGC(byte[] bytes)
	{
		base.KillPlayer(remotePlayer);
	}

	public override void OnPlayerChangeWeapon(int characterType, int playerID)
	{
		if (playerID == player.PlayerID)
		{
			base.OnPlayerChangeWeapon(characterType, playerID);
			Send("PlayerChangeWeaponGC", characterType);
		}
	}

	public void PlayerChangeWeaponGC(byte[] bytes)
	{
		remotePlayer.ChangeWeaponLocal((PlayerType.CharacterType)Ints(bytes)[0]);
	}

	/// <summary>The other player's copy is moved by his messages: what happens to it here is his device's to tell.</summary>
	public override void OnPlayerKilledByEnemy(PlayerController pc, EnemyModel killer)
	{
		if (pc == player)
		{
			base.OnPlayerKilledByEnemy(pc, killer);
		}
	}

	public override void OnPlayerFallThroughHole(PlayerController pc, Vector3 respawnPosition)
	{
		if (pc == player)
		{
			base.OnPlayerFallThroughHole(pc, Beanstalk ? gpc.GetRndSpawnPosition() : respawnPosition);
		}
	}

	/// <summary>
	/// The last life lost: in co-op the player waits for his partner to bring him back or to lose his
	/// own. On the Beanstalk the other player is then in sudden death.
	/// </summary>
	protected override void PlayerDied(PlayerController pc, Vector3 respawnPosition)
	{
		bool last = pc.ExtraLifesAvailable == 0;
		Send(Beanstalk ? "PlayerDiedBSGC" : "PlayerDiedGC", last ? 1 : 0);
		Send("DeactivateEnemiesGC");
		localOut = last;
		if (last && Coop && !remoteOut)
		{
			KillPlayer(pc);
			ClearEnemies();
			return;
		}
		base.PlayerDied(pc, respawnPosition);
	}

	public void PlayerDiedGC(byte[] bytes)
	{
		remoteOut = Ints(bytes)[0] == 1;
		if (remoteOut && Coop && localOut)
		{
			StartCoroutine(GameOver());
		}
	}

	public void PlayerDiedBSGC(byte[] bytes)
	{
		PlayerDiedGC(bytes);
		if (remoteOut && player.Alive)
		{
			player.ExtraLifesAvailable = 0;
			gpc.UpdateExtraLivesUI(0);
			gpc.LevelModuleController.StartSuddenDeathAlert();
		}
	}

	/// <summary>Co-op: the partner took a muffin while this player was out.</summary>
	public void ReviveDeadPlayerGC(byte[] bytes)
	{
		localOut = false;
		RespawnPlayer(player, gpc.GetRndSpawnPosition());
	}

	public override void OnGodModeTimer(PlayerController pc)
	{
		if (pc == player)
		{
			base.OnGodModeTimer(pc);
		}
	}

	public override void OnUpdateRageProgressBar(float value, Bull bull)
	{
		if (bull == player.CurrentPlayerType)
		{
			base.OnUpdateRageProgressBar(value, bull);
		}
	}

	public override IEnumerator OnBlinkOneRound(Bull bull, float blinkLength)
	{
		return bull == player.CurrentPlayerType ? base.OnBlinkOneRound(bull, blinkLength) : RemoteBlinkOneRound(blinkLength);
	}

	/// <summary>The other player's Bull keeps its time here without touching this player's rage bar.</summary>
	IEnumerator RemoteBlinkOneRound(float blinkLength)
	{
		yield return new WaitForSeconds(blinkLength);
	}

	public override void OnPlayerEnterPortal(PlayerController pc, Portal portal)
	{
		if (pc == player)
		{
			base.OnPlayerEnterPortal(pc, portal);
			Send("DeactivatePortalsGC");
		}
	}

	public void DeactivatePortalsGC(byte[] bytes)
	{
		foreach (Portal portal in gpc.Portals)
		{
			portal.StartDeactivationTimer();
		}
	}

	public override void OnUnicornShootAmmo(Unicorn unicorn, Vector3 position)
	{
		base.OnUnicornShootAmmo(unicorn, position);
		Send("UnicornShootAmmoGC", position.x, position.y, position.z);
	}

	public void UnicornShootAmmoGC(byte[] bytes)
	{
		((Unicorn)remotePlayer.characters[(int)PlayerType.CharacterType.Unicorn]).Shoot(Position(Floats(bytes)));
	}

	public override void OnMineExploded(PlayerController pc, int poolIndex)
	{
		if (pc == player)
		{
			base.OnMineExploded(pc, poolIndex);
			Send("MineExplodedGC", poolIndex);
		}
	}

	public void MineExplodedGC(byte[] bytes)
	{
		base.OnMineExploded(remotePlayer, Ints(bytes)[0]);
	}

	/// <summary>Versus: a banana that hits the other player stuns him.</summary>
	public override void OnBananaHitPlayer(PlayerController pc, BoomerangScript banana)
	{
		if (pc == remotePlayer && !Coop)
		{
			Send("OnBananaHitPlayerGC");
		}
	}

	public void OnBananaHitPlayerGC(byte[] bytes)
	{
		Stun(player);
		Send("StunGC");
	}

	public void StunGC(byte[] bytes)
	{
		Stun(remotePlayer);
	}

	void Stun(PlayerController pc)
	{
		pc.controllable = false;
		StartCoroutine(EndStun(pc));
	}

	IEnumerator EndStun(PlayerController pc)
	{
		yield return new WaitForSeconds(STUN_LENGTH);
		pc.controllable = pc.Alive;
	}

	#endregion

	#region Beanstalk

	/// <summary>The height only grows; the server stacks the next module for both once either player is above the spawn height.</summary>
	void UpdateHeight()
	{
		float height = player.XForm.position.y - initialHeight;
		if (height > HeightReached)
		{
			HeightReached = height;
			UpdateInGameMuffinCount();
		}
		if (IsServer && Mathf.Max(player.XForm.position.y, remotePlayer.XForm.position.y) > gpc.LevelModuleController.SpawnHeight)
		{
			SpawnLevelModule();
		}
	}

	public override void SpawnLevelModule()
	{
		Send("SpawnPlatformGC", gpc.LevelModuleController.SpawnModule());
	}

	public void SpawnPlatformGC(byte[] bytes)
	{
		gpc.LevelModuleController.SpawnModule(Ints(bytes)[0]);
	}

	public void SetRemoteHeightGC(byte[] bytes)
	{
		remoteScore = Ints(bytes)[0];
	}

	#endregion

	#region pause, end of round and leaving

	/// <summary>A pause (or the app going to the background) holds the other player's game too.</summary>
	public override void OnButtonPausePressed(object sender, EventArgs ea)
	{
		base.OnButtonPausePressed(sender, ea);
		if (gpc.InPauseMenu)
		{
			Send(sender is GamePlayController ? "ApplicationPauseOrFocusGC" : "PausePressedGC");
		}
	}

	public void PausePressedGC(byte[] bytes)
	{
		gpc.ShowWaitingMessage();
	}

	public void ApplicationPauseOrFocusGC(byte[] bytes)
	{
		PausePressedGC(bytes);
	}

	public override void OnResumeGamePrepare()
	{
		base.OnResumeGamePrepare();
		Send("OtherPlayerResumedGameGC");
	}

	public void OtherPlayerResumedGameGC(byte[] bytes)
	{
		if (!gpc.InPauseMenu)
		{
			gpc.StartCoroutine(gpc.CountDownAndStartGame());
		}
	}

	/// <summary>The scores of both (red and blue) go under the XP bar.</summary>
	protected override IEnumerator GameOver()
	{
		yield return StartCoroutine(base.GameOver());
		if (Coop)
		{
			yield break;
		}
		pmc.scorePlayerRed.SetText((player.PlayerID == 0 ? MuffinsGathered : remoteScore).ToString(), true);
		pmc.scorePlayerBlue.SetText((player.PlayerID == 1 ? MuffinsGathered : remoteScore).ToString(), true);
	}

	public override void OnUpdateRemoteLevelStatus(string level, byte status)
	{
		Send("UpdateRemoteLevelStatusGC", level, status);
	}

	public void UpdateRemoteLevelStatusGC(byte[] bytes)
	{
		string[] p = Params(bytes);
		RemotePrefs.UpdateLevelStatus(p[0], int.Parse(p[1]));
	}

	/// <summary>The server chooses the next level: the client asks it, and both go once the server's round is over too.</summary>
	public override void OnButtonBackToMenuPressed()
	{
		if (IsServer)
		{
			Send("LoadLevelMainMenuGC");
			base.OnButtonBackToMenuPressed();
		}
		else
		{
			Send("RequestApprovalForChangingLevelGC");
		}
	}

	public void RequestApprovalForChangingLevelGC(byte[] bytes)
	{
		if (pmc.groupAfterDeathMenu.active)
		{
			OnButtonBackToMenuPressed();
		}
		else
		{
			Send("NotAllowLevelSelectGC");
		}
	}

	public void NotAllowLevelSelectGC(byte[] bytes)
	{
		gpc.textMultiplayerNotifications.gameObject.SetActiveRecursively(true);
		gpc.textMultiplayerNotifications.DisplayTextMessage(this, 3f, "ONLY_SERVER_CAN_START_GAME");
	}

	public void LoadLevelMainMenuGC(byte[] bytes)
	{
		base.OnButtonBackToMenuPressed();
	}

	public override void OnbuttonQuitYesPressed(object sender, EventArgs ea)
	{
		LeaveGame();
		base.OnbuttonQuitYesPressed(sender, ea);
	}

	public override void OnButtonBackToMenuFromGCPressed()
	{
		OnbuttonQuitYesPressed(null, null);
	}

	public override void OnButtonForceDisconnectPressed(object sender, EventArgs ea)
	{
		gpc.popUpSystem.HideStatusMessage(true);
		OnbuttonQuitYesPressed(sender, ea);
	}

	public override void OnButtonForceDisconnectInLoadingScreedPressed(object sender, EventArgs ea)
	{
		OnbuttonQuitYesPressed(sender, ea);
	}

	/// <summary>The other player left: the game stops, and tapping the message goes back to the main menu.</summary>
	protected void OnOtherPlayerLeft()
	{
		if (left)
		{
			return;
		}
		left = true;
		handshake = null;
		gpc.popUpSystem.AddSimpleMessage(Language.Instance.GetText("OTHER_PLAYER_HAS_DISCONNECTED"), OnbuttonQuitYesPressed, gpc.popUpSystem.popupSimple, false);
		gpc.popUpSystem.ShowAllMessages();
	}

	void OnPlayerDisconnected(NetworkPlayer networkPlayer)
	{
		OnOtherPlayerLeft();
	}

	void OnDisconnectedFromServer(NetworkDisconnection info)
	{
		OnOtherPlayerLeft();
	}

	#endregion
}
