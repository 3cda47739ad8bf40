// PLACEHOLDER: declarations only (from GamePlayController's receivers) so the build compiles; replace with the real class.
using UnityEngine;

public class MultiPlayerGC : BaseGameMode
{
	public virtual void ActivatePlayerGC(byte[] bytes) { }
	public virtual void ApplicationPauseOrFocusGC(byte[] bytes) { }
	public virtual void BackToMenuGC(byte[] bytes) { }
	public virtual void ChangeGameSpeedGC(byte[] bytes) { }
	public virtual void CharacterLevelUpdateGC(byte[] bytes) { }
	public virtual void ClearParticlesAndShowGC(byte[] bytes) { }
	public virtual void CountDownAndStartGameGC(byte[] bytes) { }
	public virtual void DeactivateEnemiesGC(byte[] bytes) { }
	public virtual void DeactivateEnemyGC(byte[] bytes) { }
	public virtual void DeactivatePlayerGC(byte[] bytes) { }
	public virtual void DeactivatePortalsGC(byte[] bytes) { }
	public virtual void DeadFallGC(byte[] bytes) { }
	public virtual void DiabloHasDiedGC(byte[] bytes) { }
	public virtual void DiabloStartLaughingGC(byte[] bytes) { }
	public virtual void DisconnectFromGameGC(string data) { }
	public virtual void EnemyInRageModeGC(byte[] bytes) { }
	public virtual void ExplodeLavaBallGC(byte[] bytes) { }
	public virtual void FreezeEnemyGC(byte[] bytes) { }
	public virtual void GodModeTimerGC(byte[] bytes) { }
	public virtual void HidePopUpGC(byte[] bytes) { }
	public virtual void InitPlayerGC(byte[] bytes) { }
	public virtual void InitializePerksGC(byte[] bytes) { }
	public virtual void InstantiatePlayerControllerGC(byte[] bytes) { }
	public virtual void KillFallEnemyGC(byte[] bytes) { }
	public virtual void LoadLevelMainMenuGC(byte[] bytes) { }
	public virtual void LocalPlayerWithIDUnlockedNewCharGC(byte[] bytes) { }
	public virtual void MineExplodedGC(byte[] bytes) { }
	public virtual void NotAllowLevelSelectGC(byte[] bytes) { }
	public virtual void OnBananaHitPlayerGC(byte[] bytes) { }
	public virtual void OnPumpkinHitPlayerGC(byte[] bytes) { }
	public virtual void OtherLevelSetupReadyAckGC() { }
	public virtual void OtherLevelSetupReadyGC(byte[] bytes) { }
	public virtual void OtherPlayerFinishedActivatingAckGC(byte[] bytes) { }
	public virtual void OtherPlayerFinishedActivatingGC(byte[] bytes) { }
	public virtual void OtherPlayerFinishedLoadingAckGC(byte[] bytes) { }
	public virtual void OtherPlayerFinishedLoadingGC(byte[] bytes) { }
	public virtual void OtherPlayerReadyToSpawnEnemiesGC() { }
	public virtual void OtherPlayerResumedGameGC(byte[] bytes) { }
	public virtual void PausePressedGC(byte[] bytes) { }
	public virtual void PauseRemoteGameBecauseLocalPlayerUnlockedSomethingGC(byte[] bytes) { }
	public virtual void PerkUpdateGC(byte[] bytes) { }
	public virtual void PingReceived(byte[] bytes) { }
	public virtual void PingResponse(byte[] bytes) { }
	public virtual void PlayerChangeWeaponGC(byte[] bytes) { }
	public virtual void PlayerDiedGC(byte[] bytes) { }
	public virtual void PlayerTouchedGiftGC(byte[] bytes) { }
	public virtual void PlayerTouchedMuffinGC(byte[] bytes) { }
	public virtual void PlayerTurnEdgesRedForImmunityGC(byte[] bytes) { }
	public virtual void RemotePlayerIsReadyToRestartAckGC(byte[] bytes) { }
	public virtual void RemotePlayerIsReadyToRestartGC(byte[] bytes) { }
	public virtual void RequestApprovalForChangingLevelGC(byte[] bytes) { }
	public virtual void RespawnAtPositionGC(byte[] bytes) { }
	public virtual void RestoreTimeScaleGC(byte[] bytes) { }
	public virtual void ResumeRemoteGameBecauseLocalPlayerDismissedHisNewUnlockPopUpGC(byte[] bytes) { }
	public virtual void SetCharacterLevelGC(byte[] bytes) { }
	public virtual void SetRemotePrestigeModeGC(byte[] bytes) { }
	public virtual void SetScoreGC(byte[] bytes) { }
	public virtual void SpawnEnemyRemoteGC(byte[] bytes) { }
	public virtual void SpawnIceWallGC(byte[] bytes) { }
	public virtual void SpawnMuffinGC(byte[] bytes) { }
	public virtual void SpawnNextMuffinGC(byte[] bytes) { }
	public virtual void StartKillPlayerGC(byte[] bytes) { }
	public virtual void StunGC(byte[] bytes) { }
	public virtual void ThrowABallOnBossHeadGC(byte[] bytes) { }
	public virtual void UnicornShootAmmoGC(byte[] bytes) { }
	public virtual void UpdateEnemyVariables(byte[] bytes) { }
	public virtual void UpdatePlayerVariables(byte[] bytes) { }
	public virtual void UpdateRemoteLevelStatusGC(byte[] bytes) { }
}
