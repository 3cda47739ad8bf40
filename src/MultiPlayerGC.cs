using System;
using UnityEngine;

/// <summary>
/// Online versus over GameCenter: the rules of MultiPlayerVersus, its messages sent with
/// TestGCWithRPC to the other device's GamePlayController, whose ..GC receivers hand them here.
/// The player that hosts the match ("OnlineMultiplayerServer") is the server. A ping every second
/// shows the bad connection icon when the other device stops answering.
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

	protected override void LeaveGame()
	{
		base.LeaveGame();
		Send("DisconnectFromGameGC");
	}

	void OnEnable()
	{
		GameCenterMultiplayerManager.playerDisconnected += DisconnectFromGameGC;
	}

	void OnDisable()
	{
		GameCenterMultiplayerManager.playerDisconnected -= DisconnectFromGameGC;
	}

	public virtual void DisconnectFromGameGC(string data)
	{
		OnOtherPlayerLeft();
	}

	protected override void Update()
	{
		base.Update();
		if (Time.realtimeSinceStartup >= pingAt)
		{
			pingAt = Time.realtimeSinceStartup + PING_INTERVAL;
			Send("PingReceived");
			gpc.badConnectionIcon.gameObject.SetActiveRecursively(lastResponse > 0 && Time.realtimeSinceStartup - lastResponse > BAD_CONNECTION_TIME);
		}
	}

	public virtual void PingReceived(byte[] bytes)
	{
		Send("PingResponse");
	}

	public virtual void PingResponse(byte[] bytes)
	{
		lastResponse = Time.realtimeSinceStartup;
	}

	public virtual void UpdateEnemyVariables(byte[] bytes)
	{
		NetworkEnemySyncGC.ApplyEnemyVariables(bytes);
	}

	#region receivers of messages this game sends under another name

	public virtual void RespawnAtPositionGC(byte[] bytes)
	{
		ActivatePlayerGC(bytes);
	}

	public virtual void DeadFallGC(byte[] bytes)
	{
		DeactivatePlayerGC(bytes);
	}

	public virtual void StartKillPlayerGC(byte[] bytes)
	{
		DeactivatePlayerGC(bytes);
	}

	public virtual void KillFallEnemyGC(byte[] bytes)
	{
		DeactivateEnemyGC(bytes);
	}

	public virtual void OnPumpkinHitPlayerGC(byte[] bytes)
	{
		OnBananaHitPlayerGC(bytes);
	}

	public virtual void PauseRemoteGameBecauseLocalPlayerUnlockedSomethingGC(byte[] bytes)
	{
		PausePressedGC(bytes);
	}

	public virtual void ResumeRemoteGameBecauseLocalPlayerDismissedHisNewUnlockPopUpGC(byte[] bytes)
	{
		OtherPlayerResumedGameGC(bytes);
	}

	public virtual void ForceEnterDeathScreenGC(byte[] bytes)
	{
		StartCoroutine(GameOver());
	}

	#endregion

	#region the other player's state, on his copy

	public virtual void InstantiatePlayerControllerGC(byte[] bytes)
	{
		remotePlayer.PlayerID = Ints(bytes)[0];
	}

	public virtual void InitPlayerGC(byte[] bytes)
	{
		remotePlayer.ExtraLifesAvailable = Ints(bytes)[0];
	}

	public virtual void SetRemotePrestigeModeGC(byte[] bytes)
	{
		remotePlayer.PrestigeModeLevel = Ints(bytes)[0];
	}

	public virtual void CharacterLevelUpdateGC(byte[] bytes)
	{
		int[] p = Ints(bytes);
		PlayerType character = remotePlayer.characters[p[0]];
		character.CharacterLevel = p[1];
		character.UpdateWeaponStats();
	}

	public virtual void SetCharacterLevelGC(byte[] bytes)
	{
		int[] levels = Ints(bytes);
		for (int i = 0; i < levels.Length; i++)
		{
			remotePlayer.characters[i].CharacterLevel = levels[i];
			remotePlayer.characters[i].UpdateWeaponStats();
		}
	}

	public virtual void InitializePerksGC(byte[] bytes)
	{
		int[] perks = Ints(bytes);
		for (int i = 0; i < perks.Length; i++)
		{
			remotePlayer.ActivePerk[i] = perks[i] == 1;
		}
	}

	public virtual void PerkUpdateGC(byte[] bytes)
	{
		int[] p = Ints(bytes);
		remotePlayer.ActivePerk[p[0]] = p[1] == 1;
	}

	public virtual void GodModeTimerGC(byte[] bytes)
	{
	}

	public virtual void PlayerTurnEdgesRedForImmunityGC(byte[] bytes)
	{
		remotePlayer.CurrentPlayerType.ChangeCharacterMaterialProperties(Color.white, Color.red);
	}

	public virtual void SpawnIceWallGC(byte[] bytes)
	{
		float[] p = Floats(bytes);
		((SnowMan)remotePlayer.characters[(int)PlayerType.CharacterType.Yeti]).SpawnIceWall(Position(p), (int)p[3]);
	}

	public virtual void LocalPlayerWithIDUnlockedNewCharGC(byte[] bytes)
	{
		gpc.textMultiplayerNotifications.gameObject.SetActiveRecursively(true);
		gpc.textMultiplayerNotifications.DisplayTextMessage(this, 3f, Language.Instance.GetText("CHARACTER_NAME_" + Ints(bytes)[0]));
	}

	#endregion

	#region level objects

	public virtual void EnemyInRageModeGC(byte[] bytes)
	{
		int[] p = Ints(bytes);
		ins.enemyPools[p[0]][p[1]].IsInRageMode = true;
	}

	public virtual void ExplodeLavaBallGC(byte[] bytes)
	{
		DeactivateEnemyGC(bytes);
	}

	public virtual void DiabloHasDiedGC(byte[] bytes)
	{
		gpc.Diablo.gameObject.SetActiveRecursively(false);
	}

	public virtual void DiabloStartLaughingGC(byte[] bytes)
	{
	}

	public virtual void SpawnNextMuffinGC(byte[] bytes)
	{
		SpawnNextMuffin();
	}

	public virtual void RestoreTimeScaleGC(byte[] bytes)
	{
		gpc.popUpSystem.HideStatusMessage(true);
	}

	public virtual void HidePopUpGC(byte[] bytes)
	{
		gpc.popUpSystem.HidePopUpMessage();
	}

	public virtual void ClearParticlesAndShowGC(byte[] bytes)
	{
	}

	#endregion

	#region loading handshake

	public virtual void OtherPlayerFinishedLoadingGC(byte[] bytes)
	{
		Send("OtherPlayerFinishedLoadingAckGC");
	}

	public virtual void OtherPlayerFinishedLoadingAckGC(byte[] bytes)
	{
	}

	public virtual void OtherPlayerFinishedActivatingGC(byte[] bytes)
	{
		Send("OtherPlayerFinishedActivatingAckGC");
	}

	public virtual void OtherPlayerFinishedActivatingAckGC(byte[] bytes)
	{
	}

	#endregion
}
