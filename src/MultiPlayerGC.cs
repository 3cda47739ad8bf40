using UnityEngine;

/// <summary>
/// Online versus over GameCenter: the rules of MultiPlayerVersus, its messages sent with
/// TestGCWithRPC to the other device's GamePlayController, whose ..GC receivers hand them here.
/// The player that hosts the match ("OnlineMultiplayerServer") is the server. A ping every second
/// shows the bad connection icon when the other device stops answering.
/// The receivers in the regions below are for messages this version does not send (it sends the
/// event under another name, or the code has no such event): each does what its name says.
/// </summary>
public class MultiPlayerGC : MultiPlayerVersus
{
	const float PING_INTERVAL = 1f;
	const float BAD_CONNECTION_TIME = 3f;

	float pingAt, lastResponse;

	protected override bool IsServer
	{
		get { return PrefsWriter.GetValue<bool>("OnlineMultiplayerServer", true); }
	}

	/// <summary>Positions go unreliably, to UpdatePlayerVariablesGC; everything else reliably, under its own name.</summary>
	protected override void Send(string message, params object[] parameters)
	{
		bool sync = message == "UpdatePlayerVariables";
		TestGCWithRPC.Instance.SendMessageToAllPeersWithString("GamePlayController", sync ? message + "GC" : message, StringUtils.GetCommaSeparatedParams(parameters), !sync);
	}

	/// <summary>The other device hears of it in its game or in its menu (MainMenuView.DisconnectFromGameGC).</summary>
	protected override void LeaveGame()
	{
		base.LeaveGame();
		TestGCWithRPC.Instance.SendMessageToAllPeersWithString("DisconnectFromGameGC", string.Empty, true);
	}

	void OnEnable()
	{
		GameCenterMultiplayerManager.playerDisconnected += DisconnectFromGameGC;
	}

	void OnDisable()
	{
		GameCenterMultiplayerManager.playerDisconnected -= DisconnectFromGameGC;
	}

	public void DisconnectFromGameGC(string data)
	{
		OnOtherPlayerLeft();
	}

	public void BackToMenuGC(byte[] bytes)
	{
		OnOtherPlayerLeft();
	}

	protected override void Update()
	{
		base.Update();
		if (remotePlayer && Time.realtimeSinceStartup >= pingAt)
		{
			pingAt = Time.realtimeSinceStartup + PING_INTERVAL;
			Send("PingReceived");
			gpc.badConnectionIcon.gameObject.SetActiveRecursively(lastResponse > 0 && Time.realtimeSinceStartup - lastResponse > BAD_CONNECTION_TIME);
		}
	}

	public void PingReceived(byte[] bytes)
	{
		Send("PingResponse");
	}

	public void PingResponse(byte[] bytes)
	{
		lastResponse = Time.realtimeSinceStartup;
	}

	public void UpdateEnemyVariables(byte[] bytes)
	{
		NetworkEnemySyncGC.ApplyEnemyVariables(bytes);
	}

	#region events sent under another name

	public void RespawnAtPositionGC(byte[] bytes)
	{
		ActivatePlayerGC(bytes);
	}

	public void DeadFallGC(byte[] bytes)
	{
		DeactivatePlayerGC(bytes);
	}

	public void StartKillPlayerGC(byte[] bytes)
	{
		DeactivatePlayerGC(bytes);
	}

	public void KillFallEnemyGC(byte[] bytes)
	{
		DeactivateEnemyGC(bytes);
	}

	public void OnPumpkinHitPlayerGC(byte[] bytes)
	{
		OnBananaHitPlayerGC(bytes);
	}

	public void PauseRemoteGameBecauseLocalPlayerUnlockedSomethingGC(byte[] bytes)
	{
		PausePressedGC(bytes);
	}

	public void ResumeRemoteGameBecauseLocalPlayerDismissedHisNewUnlockPopUpGC(byte[] bytes)
	{
		OtherPlayerResumedGameGC(bytes);
	}

	public void ForceEnterDeathScreenGC(byte[] bytes)
	{
		StartCoroutine(GameOver());
	}

	#endregion

	#region the other player's state, on his copy

	public void InstantiatePlayerControllerGC(byte[] bytes)
	{
		remotePlayer.PlayerID = Ints(bytes)[0];
	}

	public void InitPlayerGC(byte[] bytes)
	{
		remotePlayer.ExtraLifesAvailable = Ints(bytes)[0];
	}

	public void SetRemotePrestigeModeGC(byte[] bytes)
	{
		remotePlayer.PrestigeModeLevel = Ints(bytes)[0];
	}

	public void CharacterLevelUpdateGC(byte[] bytes)
	{
		int[] p = Ints(bytes);
		PlayerType character = remotePlayer.characters[p[0]];
		character.CharacterLevel = p[1];
		character.UpdateWeaponStats();
	}

	public void SetCharacterLevelGC(byte[] bytes)
	{
		int[] levels = Ints(bytes);
		for (int i = 0; i < levels.Length; i++)
		{
			remotePlayer.characters[i].CharacterLevel = levels[i];
			remotePlayer.characters[i].UpdateWeaponStats();
		}
	}

	public void InitializePerksGC(byte[] bytes)
	{
		int[] perks = Ints(bytes);
		for (int i = 0; i < perks.Length; i++)
		{
			remotePlayer.ActivePerk[i] = perks[i] == 1;
		}
	}

	public void PerkUpdateGC(byte[] bytes)
	{
		int[] p = Ints(bytes);
		remotePlayer.ActivePerk[p[0]] = p[1] == 1;
	}

	/// <summary>The other player's god mode is his device's to keep.</summary>
	public void GodModeTimerGC(byte[] bytes)
	{
	}

	public void PlayerTurnEdgesRedForImmunityGC(byte[] bytes)
	{
		remotePlayer.CurrentPlayerType.ChangeCharacterMaterialProperties(Color.white, Color.red);
	}

	public void SpawnIceWallGC(byte[] bytes)
	{
		float[] p = Floats(bytes);
		((SnowMan)remotePlayer.characters[(int)PlayerType.CharacterType.Yeti]).SpawnIceWall(Position(p), (int)p[3]);
	}

	public void LocalPlayerWithIDUnlockedNewCharGC(byte[] bytes)
	{
		gpc.textMultiplayerNotifications.gameObject.SetActiveRecursively(true);
		gpc.textMultiplayerNotifications.DisplayTextMessage(this, 3f, Language.Instance.GetText("CHARACTER_NAME_" + Ints(bytes)[0]));
	}

	#endregion

	#region level objects

	public void EnemyInRageModeGC(byte[] bytes)
	{
		int[] p = Ints(bytes);
		ins.enemyPools[p[0]][p[1]].IsInRageMode = true;
	}

	public void ExplodeLavaBallGC(byte[] bytes)
	{
		DeactivateEnemyGC(bytes);
	}

	public void DiabloHasDiedGC(byte[] bytes)
	{
		gpc.Diablo.gameObject.SetActiveRecursively(false);
	}

	/// <summary>The lava boss has no laugh to play.</summary>
	public void DiabloStartLaughingGC(byte[] bytes)
	{
	}

	public void SpawnNextMuffinGC(byte[] bytes)
	{
		SpawnNextMuffin();
	}

	/// <summary>Co-op: the shared muffin count, as the server has it.</summary>
	public void ConfigureMuffinsGC(byte[] bytes)
	{
		MuffinsGathered = Ints(bytes)[0];
		UpdateInGameMuffinCount();
	}

	public void RestoreTimeScaleGC(byte[] bytes)
	{
		gpc.popUpSystem.HideStatusMessage(true);
	}

	public void HidePopUpGC(byte[] bytes)
	{
		gpc.popUpSystem.HidePopUpMessage();
	}

	/// <summary>Nothing here keeps particles to clear.</summary>
	public void ClearParticlesAndShowGC(byte[] bytes)
	{
	}

	#endregion

	#region loading handshake (the round's is MultiPlayerVersus's)

	public void OtherPlayerFinishedLoadingGC(byte[] bytes)
	{
		Send("OtherPlayerFinishedLoadingAckGC");
	}

	public void OtherPlayerFinishedLoadingAckGC(byte[] bytes)
	{
	}

	public void OtherPlayerFinishedActivatingGC(byte[] bytes)
	{
		Send("OtherPlayerFinishedActivatingAckGC");
	}

	public void OtherPlayerFinishedActivatingAckGC(byte[] bytes)
	{
	}

	#endregion
}
