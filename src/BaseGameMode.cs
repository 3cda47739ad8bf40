using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The rules of a round, as GamePlayController.Handler: every gameplay event of the level goes
/// through here. This class plays the single-player round; the other modes override the members
/// whose behaviour differs (who spawns, who is told, how many players).
/// </summary>
public class BaseGameMode : MonoBehaviour
{
	/// <summary>Seconds the spawner waits at the start of a round and after a life is lost.</summary>
	protected const float LEVEL_INITIAL_WAIT = 2f;
	protected const float RESPAWN_DELAY = 1f;
	protected const float GAME_OVER_DELAY = 1f;
	protected const float GOD_MODE_LENGTH = 2f;
	/// <summary>Kills that fill the rage bar once rage mode is enabled.</summary>
	protected const int KILLS_FOR_RAGE = 20;
	protected const int MUFFIN_XP = 5;
	/// <summary>XP per enemy type: small, big, flying, lava rock.</summary>
	protected static readonly int[] ENEMY_XP = new int[] { 1, 3, 2, 1 };
	/// <summary>Title texts by prestige mode level, as the main menu names them.</summary>
	static readonly string[] PRESTIGE_TITLES = new string[] { "CHARACTER_NAME_0", "PRINCE", "KING", "DARK_LORD", "EMPEROR" };

	protected bool spawningStarted;
	protected bool godMode;

	protected GamePlayController gpc { get { return GamePlayController.Instance; } }
	protected PauseMenuController pmc { get { return GamePlayController.Instance.pauseMenuController; } }
	protected Instantiator ins { get { return Instantiator.Instance; } }
	protected PlayerController player { get { return GamePlayController.Instance.playerController; } }

	#region round counters

	public virtual int MuffinsGathered { get; set; }

	/// <summary>Muffins the enemy formations grow harder with.</summary>
	public virtual int MuffinsGatheredToChangeFormation { get { return MuffinsGathered; } }

	public int XpGathered { get; set; }

	/// <summary>Kills of the round since the last rage; they fill the rage bar once rage mode is enabled.</summary>
	public int KillCount { get; set; }

	/// <summary>Height climbed on the Beanstalk level.</summary>
	public virtual float HeightReached { get; set; }

	public virtual void ResetPlayerPoints()
	{
		MuffinsGathered = 0;
		XpGathered = 0;
	}

	public virtual string CurrentPrestigeModeTitle()
	{
		return Language.Instance.GetText(PRESTIGE_TITLES[player.PrestigeModeLevel]);
	}

	#endregion

	#region level start

	/// <summary>
	/// The level scene hands its references over: the Instantiator's pools and spawn points, the
	/// player spawn points and the level's special objects. The round starts once the loading screen
	/// is tapped away (or at once without one).
	/// </summary>
	public virtual void OnLevelSetupReady(LevelSetUp setUp)
	{
		ins.smallEnemiesPool = setUp.smallEnemiesPool;
		ins.bigEnemiesPool = setUp.bigEnemiesPool;
		ins.flyingEnemiesPool = setUp.flyingEnemiesPool;
		ins.lavaRocksPool = setUp.lavaBallsPool;
		ins.muffinSpawnPositionsPool = setUp.muffinSpawnPointsPool;
		ins.enemySpawnPositionsPool = setUp.enemySpawnPositionsPool;
		ins.spawnerParticleEmitter[0] = setUp.spawnerParticleEmitter1;
		ins.spawnerParticleEmitter[1] = setUp.spawnerParticleEmitter2;
		if (gpc.ChristmasLevelLoaded)
		{
			// The gifts take the muffins' place on the Christmas level.
			ins.normalMuffinsPool = setUp.XmasGiftPool;
			ins.silverMuffinsPool = setUp.SilverXmasGiftPool;
			ins.goldMuffinsPool = setUp.GoldXmasGiftPool;
		}
		ins.PopulateArrays();

		gpc.InititializePlayerSpawnPositions(setUp.playerSpawnPointsPool);
		gpc.MaxEnemiesAtATime = setUp.maxEnemiesAtATime;
		gpc.Diablo = setUp.lavaBoss;
		gpc.DoubleRainbowEffect = setUp.doubleRainbow;
		gpc.SantaIsComingAnime = setUp.santaIsComingAnime;
		gpc.PlayerTeleportPoint = setUp.playerTeleportPoint;
		gpc.DoorAnimation = setUp.doorAnimation;
		gpc.SoundSantaIsComing = setUp.soundSantaComing;
		gpc.SoundDoorSlam = setUp.soundDoorSlam;
		gpc.ChimneyON = setUp.ChimneyON;
		gpc.ChimneyOFF = setUp.ChimneyOFF;
		gpc.LevelModuleController = setUp.moduleController;
		if (setUp.musicManager)
		{
			gpc.musicManager = setUp.musicManager;
		}
		gpc.currCamera.cameraLimitDown = setUp.cameraLimitDown;
		gpc.currCamera.cameraLimitUp = setUp.cameraLimitUp;
		gpc.currCamera.cameraLimitLeft = setUp.cameraLimitLeft;
		gpc.currCamera.cameraZoomOutPoint = setUp.cameraZoomOutPoint;
		gpc.currCamera.RecalculateLimits();
		gpc.AttachRadarDotToTransform(ins.normalMuffins[0].transform, gpc.muffinRadarDotTransform, gpc.muffinRadarDot);

		if (gpc.LoadingScreenObject)
		{
			gpc.LoadingScreenObject.LevelWasLoaded(false);
		}
		else
		{
			StartCoroutine(ReadyNextFrame());
		}
	}

	/// <summary>Lets the rest of the level scene wake before the round starts.</summary>
	IEnumerator ReadyNextFrame()
	{
		yield return null;
		ReadyToStartLevel();
	}

	public virtual void ReadyToStartLevel()
	{
		StartNewRound();
	}

	/// <summary>
	/// Fresh counters, perks and lives (one more than the Health level), the player at a spawn
	/// point with the first character, the HUD, then the 3-2-1 count down.
	/// </summary>
	protected virtual void StartNewRound()
	{
		ResetPlayerPoints();
		KillCount = 0;
		HeightReached = 0;
		spawningStarted = false;
		InitializePerks();
		gpc.SetPrefsForLocalUnlockedCharacters();
		player.ExtraLifesAvailable = gpc.GetCharacterLevel(PlayerType.CharacterType.Health);
		OnPlayerChangeWeapon((int)GConst.UNLOCK_ORDER[0], player.PlayerID);
		RespawnPlayer(player, gpc.GetRndSpawnPosition());
		gpc.CheckIfBullUnlocked(gpc.PrefKeeper.MuffinCount);
		gpc.ShowGamePlayGUI(true);
		Time.timeScale = 0;
		player.controllable = false;
		gpc.StartCoroutine(gpc.CountDownAndStartGame());
	}

	/// <summary>End of the count down: time and control come back, and the first time spawning starts.</summary>
	public virtual void OnRestoreTimeScale()
	{
		Time.timeScale = 1;
		player.controllable = true;
		if (gpc.Diablo)
		{
			gpc.ShowBossHealthBar();
		}
		if (!spawningStarted)
		{
			spawningStarted = true;
			StartSpawning();
		}
	}

	protected virtual void StartSpawning()
	{
		StartSpawningEnemies();
		StartSpawningMuffins();
	}

	public virtual void StartSpawningEnemies()
	{
		if (!ins.StartedSpawningEnemies)
		{
			ins.StartCoroutine(ins.SpawnEnemiesCR(gpc.MaxEnemiesAtATime, LEVEL_INITIAL_WAIT));
		}
	}

	public virtual void StartSpawningMuffins()
	{
		SpawnNextMuffin();
	}

	#endregion

	#region muffins

	public virtual List<ObjectPool<MuffinScript>> OnPopulateMuffinsPool(ObjectPool<MuffinScript> normalMuffins, ObjectPool<MuffinScript> silverMuffins, ObjectPool<MuffinScript> goldMuffins)
	{
		return new List<ObjectPool<MuffinScript>> { normalMuffins, silverMuffins, goldMuffins };
	}

	/// <summary>The one muffin of the round comes back at a spawn point other than its last one.</summary>
	protected virtual void SpawnNextMuffin()
	{
		int index = NextMuffinSpawnPoint();
		Vector3 pos = ins.muffinSpawnPositions[index].transform.position;
		ins.SpawnMuffin(0, 0, pos.x, pos.y, pos.z, index);
	}

	/// <summary>Picks (and keeps as the current one) a random spawn point other than the last one.</summary>
	protected int NextMuffinSpawnPoint()
	{
		int count = ins.muffinSpawnPositions.Items.Count;
		int index = UnityEngine.Random.Range(0, count);
		if (count > 1 && ins.muffinSpawnPositions[index] == ins.CurrentMuffinSpawnPoint)
		{
			index = (index + 1) % count;
		}
		ins.CurrentMuffinSpawnPoint = ins.muffinSpawnPositions[index];
		return index;
	}

	/// <summary>
	/// A muffin counts, gives XP and changes the player into another unlocked character; the next
	/// muffin appears elsewhere.
	/// </summary>
	public virtual void OnPlayerCollectedMuffin(PlayerController pc, MuffinScript muffin)
	{
		muffin.gameObject.SetActiveRecursively(false);
		MuffinsGathered++;
		XpGathered += MUFFIN_XP;
		UpdateInGameMuffinCount();
		gpc.CheckIfBullUnlocked(gpc.PrefKeeper.MuffinCount + MuffinsGathered);
		if (gpc.Dracula && MuffinsGathered % 5 == 0)
		{
			gpc.Dracula.ShowDracula();
		}
		if (!(pc.CurrentPlayerType is Bull))
		{
			ChangeToRandomCharacter(pc);
		}
		SpawnNextMuffin();
	}

	protected void ChangeToRandomCharacter(PlayerController pc)
	{
		List<PlayerType.CharacterType> others = new List<PlayerType.CharacterType>(pc.unlockedCharacters);
		others.Remove(pc.CurrentPlayerType.PlayerCharacterType);
		if (others.Count > 0)
		{
			OnPlayerChangeWeapon((int)others[UnityEngine.Random.Range(0, others.Count)], pc.PlayerID);
		}
	}

	public virtual void OnMuffinFallThroughHole(MuffinScript muffin)
	{
		muffin.gameObject.SetActiveRecursively(false);
		SpawnNextMuffin();
	}

	/// <summary>Beanstalk: the scene's muffin spawn point j moves up with the newly stacked module.</summary>
	public virtual void OnChangeMUffinSpawnPosition(int index, LevelModuleController moduleController, LevelModule nextModule, LevelModule currentModule)
	{
		moduleController.muffinSpawnPoints[index].transform.position = nextModule.muffinSpawnPoints[Mathf.Min(index, nextModule.muffinSpawnPoints.Length - 1)].transform.position;
	}

	public virtual void OnChangePlayerSpawnPosition(int index, Vector3 position)
	{
		gpc.playerSpawnPositions[index].position = position;
	}

	#endregion

	#region HUD

	public virtual void ShowGUI()
	{
		gpc.inGameMuffinIcon.SetActiveRecursively(true);
		gpc.inGameMuffinIconBlue.SetActiveRecursively(false);
		gpc.highscoreMuffinIcon.SetActiveRecursively(false);
	}

	public virtual void ResetInGameMuffinCount()
	{
		gpc.inGameMuffinCount.SetText("0");
	}

	public virtual void UpdateInGameMuffinCount()
	{
		gpc.inGameMuffinCount.SetText(MuffinsGathered.ToString());
	}

	public virtual void OnUpdateRageProgressBar(float value, Bull bull)
	{
		gpc.RageProgressBar.UpdateProgressBar(value);
	}

	public virtual IEnumerator OnBlinkOneRound(Bull bull, float blinkLength)
	{
		return bull.BlinkOneRoundSimple(blinkLength);
	}

	#endregion

	#region enemies

	public virtual void OnInstantiatorSpawnedEnemy(int enemyType, int poolIndex, int spawnPoint, bool isAngry)
	{
		int direction;
		int spawnPointIndex = ins.GetSpawnPointIndexAndMovementDirection(spawnPoint, out direction);
		ins.SpawnEnemySimple(enemyType, poolIndex, spawnPointIndex, direction, isAngry);
	}

	public virtual bool ShouldNOTSpawnNewEnemies()
	{
		return !player.Alive || !player.controllable;
	}

	/// <summary>
	/// A kill gives XP (shown as a score text), counts for the character's and the monster's stats
	/// and the round and, once rage mode is enabled, fills the rage bar; a full bar turns the player
	/// into the Bull.
	/// </summary>
	public virtual void OnEnemyKilled(bool showScore, PlayerController pc, EnemyModel enemy)
	{
		int xp = ENEMY_XP[enemy.EnemyType()];
		XpGathered += xp;
		if (showScore)
		{
			ins.SpawnScoreText(enemy.XForm.position, xp);
		}
		pc.CurrentPlayerType.STATS_KILL_COUNT++;
		AchievementManager.MonsterKilledLoadingTipsUpdate(enemy);
		if (!(pc.CurrentPlayerType is Bull))
		{
			KillCount++;
			if (gpc.RageModeEnabled)
			{
				gpc.RageProgressBar.UpdateProgressBar((float)KillCount / KILLS_FOR_RAGE);
				if (KillCount >= KILLS_FOR_RAGE)
				{
					KillCount = 0;
					OnPlayerChangeWeapon((int)PlayerType.CharacterType.Bull, pc.PlayerID);
				}
			}
		}
	}

	public virtual void OnEnemyDeactivated(EnemyModel enemy)
	{
		enemy.gameObject.SetActiveRecursively(false);
		ins.activeEnemies.Remove(enemy);
	}

	/// <summary>An enemy that falls into the pit comes back from a spawn point, angry; a lava rock is gone.</summary>
	public virtual void OnEnemyFallThroughHole(EnemyModel enemy)
	{
		OnEnemyDeactivated(enemy);
		if (enemy.EnemyType() < 3)
		{
			OnInstantiatorSpawnedEnemy(enemy.EnemyType(), enemy.PoolIndex, 0, true);
		}
	}

	public virtual void OnFreezeEnemy(EnemyModel enemy, float frostLength, PlayerController pc)
	{
		SnowMan yeti = (SnowMan)pc.characters[(int)PlayerType.CharacterType.Yeti];
		if (enemy.EnemyType() == 1)
		{
			yeti.SpawnLargeIceCube(enemy, frostLength, pc);
		}
		else
		{
			yeti.SpawnSmallIceCube(enemy, frostLength, pc);
		}
	}

	/// <summary>Enemies move at speed for duration seconds (the slow-down perk, the Bull's entrance).</summary>
	public virtual void ChangeGameSpeed(float duration, float speed, bool slowedDownByPerk = false, int playerID = 0)
	{
		StartCoroutine(ChangeGameSpeedCR(duration, speed, slowedDownByPerk));
	}

	IEnumerator ChangeGameSpeedCR(float duration, float speed, bool slowedDownByPerk)
	{
		if (slowedDownByPerk)
		{
			gpc.inputController.SetPerkButtonActive(false);
		}
		gpc.SetGlobalEnemyAnimationSpeed(speed, slowedDownByPerk);
		gpc.SetAllEnemiesToSpeedPercent(gpc.GlobalEnemySlowdown * gpc.GlobalEnemyPerkSlowdown);
		yield return new WaitForSeconds(duration);
		gpc.SetGlobalEnemyAnimationSpeed(1, slowedDownByPerk);
		gpc.SetAllEnemiesToSpeedPercent(gpc.GlobalEnemySlowdown * gpc.GlobalEnemyPerkSlowdown);
	}

	/// <summary>Deactivates every enemy on screen and has the spawner start over once the player is back.</summary>
	protected void ClearEnemies()
	{
		foreach (EnemyModel enemy in ins.activeEnemies)
		{
			enemy.gameObject.SetActiveRecursively(false);
		}
		ins.activeEnemies.Clear();
		ins.ResetEnemySpawner = true;
	}

	#endregion

	#region player

	protected virtual void RespawnPlayer(PlayerController pc, Vector3 position)
	{
		pc.XForm.position = position;
		pc.Alive = true;
		pc.controllable = true;
	}

	/// <summary>The player's death counts for the character's stats (the other player's copy is his device's to count).</summary>
	protected virtual void KillPlayer(PlayerController pc)
	{
		if (pc == player)
		{
			AchievementManager.PlayerDiedLoadingTipsUpdate(pc.CurrentPlayerType);
		}
		pc.controllable = false;
		pc.Alive = false;
	}

	/// <summary>The character played until now counts for the stats; the one a round ended with was counted then.</summary>
	public virtual void OnPlayerChangeWeapon(int characterType, int playerID)
	{
		PlayerType previous = player.CurrentPlayerType;
		player.ChangeWeaponLocal((PlayerType.CharacterType)characterType);
		if (player.Alive)
		{
			gpc.StartCoroutine(gpc.PlayerAchievementChecks(previous));
		}
	}

	/// <summary>After the Bull's rage the player cannot be killed for a moment.</summary>
	public virtual void OnGodModeTimer(PlayerController pc)
	{
		StopCoroutine("GodModeTimer");
		StartCoroutine("GodModeTimer");
	}

	IEnumerator GodModeTimer()
	{
		godMode = true;
		yield return new WaitForSeconds(GOD_MODE_LENGTH);
		godMode = false;
	}

	/// <summary>An enemy reached the player: the raging Bull strikes it, god mode shrugs it off, else a life is lost.</summary>
	public virtual void OnPlayerKilledByEnemy(PlayerController pc, EnemyModel killer)
	{
		if (pc.CurrentPlayerType is Bull)
		{
			((Bull)pc.CurrentPlayerType).ApplyPerkBullHit(killer);
		}
		else if (!godMode && pc.Alive)
		{
			AchievementManager.MonsterKilledPlayerLoadingTipsUpdate(killer);
			PlayerDied(pc, gpc.GetRndSpawnPosition());
		}
	}

	public virtual void OnPlayerFallThroughHole(PlayerController pc, Vector3 respawnPosition)
	{
		PlayerDied(pc, respawnPosition);
	}

	/// <summary>A life is lost: the screen is cleared of enemies; with lives left the player comes back, else the round ends.</summary>
	protected virtual void PlayerDied(PlayerController pc, Vector3 respawnPosition)
	{
		KillPlayer(pc);
		if (gpc.Dracula)
		{
			gpc.Dracula.PlayerDiedWhileAnimating();
		}
		ClearEnemies();
		if (pc.ExtraLifesAvailable > 0)
		{
			pc.ExtraLifesAvailable--;
			gpc.UpdateExtraLivesUI(pc.ExtraLifesAvailable);
			StartCoroutine(RespawnAfterDeath(pc, respawnPosition));
		}
		else
		{
			StartCoroutine(GameOver());
		}
	}

	IEnumerator RespawnAfterDeath(PlayerController pc, Vector3 respawnPosition)
	{
		yield return new WaitForSeconds(RESPAWN_DELAY);
		RespawnPlayer(pc, respawnPosition);
	}

	/// <summary>The other portal of the level takes the player; both rest for a while.</summary>
	public virtual void OnPlayerEnterPortal(PlayerController pc, Portal portal)
	{
		List<Portal> portals = gpc.Portals;
		Portal exit = portals[(portals.IndexOf(portal) + 1) % portals.Count];
		pc.XForm.position = exit.transform.position;
		portal.StartDeactivationTimer();
		exit.StartDeactivationTimer();
	}

	public virtual void OnPlayerShootHeavyWeapon(PlayerController pc, Vector2 cameraShake)
	{
		if (pc == player)
		{
			gpc.currCamera.SendMessage("StartShaker", cameraShake, SendMessageOptions.DontRequireReceiver);
		}
	}

	public virtual void OnBananaHitPlayer(PlayerController pc, BoomerangScript banana)
	{
	}

	public virtual void OnUnicornShootAmmo(Unicorn unicorn, Vector3 position)
	{
		unicorn.Shoot(position);
	}

	public virtual void OnMineExploded(PlayerController pc, int poolIndex)
	{
		foreach (MineScript mine in FindObjectsOfType(typeof(MineScript)))
		{
			if (mine.OwnerID == pc && mine.PoolIndex == poolIndex)
			{
				mine.StartExplosion();
			}
		}
	}

	public virtual void OnPoopFeltInHole(MineScript mine)
	{
		mine.gameObject.SetActiveRecursively(false);
	}

	#endregion

	#region Christmas gifts

	/// <summary>A gift that falls on a player or is touched is carried until it reaches the chimney.</summary>
	public virtual void OnPlayerTouchedGift(PlayerController pc, SantaGiftScript gift)
	{
		OnPlayerCollectedGift(pc, gift);
	}

	public virtual void OnPlayerCollectedGift(PlayerController pc, SantaGiftScript gift)
	{
		if (!gift.PickedUp && pc.Alive)
		{
			gift.SetCarrier(pc);
			AudioUtils.PlayClipAtPoint(gift.SoundPickup, gift.transform.position);
			gpc.ChimneyON.SetActiveRecursively(true);
			gpc.ChimneyOFF.SetActiveRecursively(false);
		}
	}

	/// <summary>A gift carried to the chimney counts as a muffin; one that drops in by itself does not.</summary>
	public virtual void OnPlayerDeliveredGift(PlayerController carrier, SantaGiftScript gift)
	{
		if (!gift.PickedUp)
		{
			return;
		}
		gpc.ChimneyON.SetActiveRecursively(false);
		gpc.ChimneyOFF.SetActiveRecursively(true);
		if (gpc.SantaIsComingAnime)
		{
			gpc.SantaIsComingAnime.Play();
			AudioUtils.PlayClipAtPoint(gpc.SoundSantaIsComing, gift.transform.position);
		}
		OnPlayerCollectedMuffin(carrier, gift);
	}

	#endregion

	#region pause and menus

	public virtual void OnButtonPausePressed(object sender, EventArgs ea)
	{
		if (gpc.InPauseMenu || !player.Alive || pmc.groupAfterDeathMenu.active)
		{
			return;
		}
		Time.timeScale = 0;
		player.controllable = false;
		gpc.ShowGamePlayGUI(false);
		pmc.pauseCamera.enabled = true;
		pmc.mainCameraGrayscaleEffect.enabled = true;
		pmc.ShowPauseMenu(true);
	}

	/// <summary>Back from the pause menu: perks may have changed, and play goes on after a count down.</summary>
	public virtual void OnResumeGamePrepare()
	{
		InitializePerks();
		gpc.StartCoroutine(gpc.CountDownAndStartGame());
	}

	public virtual void OnPopUpHideOnClickClicked(object sender, EventArgs ea)
	{
		gpc.popUpSystem.HidePopUpMessage();
	}

	/// <summary>The popup shrinks away and the popup system closes it (OnCompleteFadeOut).</summary>
	public virtual void OnHidePopUpMessage(PopUpSystem popUpSystem)
	{
		iTween.ScaleTo(popUpSystem.WindowCurrentlyShowing.gameObject, Vector3.zero, popUpSystem.fadeTime, true, popUpSystem.gameObject, "OnCompleteFadeOut");
	}

	public virtual void InitializePerks()
	{
		bool[] perks = player.ActivePerk;
		for (int i = 0; i < perks.Length; i++)
		{
			perks[i] = gpc.PrefKeeper.GetValueCSPM<int>("PERK_" + i, 0) == 1;
		}
	}

	public virtual void OnWritePerksToPrefs(string perk, int value)
	{
		gpc.PrefKeeper.SetValueCSPM<int>(perk, value);
	}

	public virtual void ShowPerkSelectionMenu()
	{
		pmc.ShowPerkSelectionMenu();
	}

	public virtual void OnCharacterUpgradeMenuPressed(PauseMenuController pauseMenu)
	{
		pauseMenu.HidePerkSelectionMenu();
		pauseMenu.ShowCharacterUpgradeMenu(true);
	}

	/// <summary>A character card was upgraded: the level is saved and the player's stats follow it.</summary>
	public virtual void OnCharacterLevelUpdate(int characterType, int level)
	{
		gpc.PrefKeeper.SetValueCSPM<int>(((PlayerType.CharacterType)characterType).ToString(), level);
		player.UpdateCharacterLevelsLocal();
	}

	public virtual void OnButtonRestartPressed()
	{
		pmc.WritePerksToPrefs();
		pmc.HidePerkSelectionMenu();
		StartNewRound();
	}

	public virtual void OnbuttonQuitYesPressed(object sender, EventArgs ea)
	{
		Time.timeScale = 1;
		ApplicationTools.LoadLevelMainMenu(false);
	}

	public virtual void OnButtonBackToMenuPressed()
	{
		Time.timeScale = 1;
		ApplicationTools.LoadLevelMainMenu(true);
	}

	public virtual void OnButtonBackToMenuFromGCPressed()
	{
		OnButtonBackToMenuPressed();
	}

	public virtual void OnButtonForceDisconnectPressed(object sender, EventArgs ea)
	{
	}

	public virtual void OnButtonForceDisconnectInLoadingScreedPressed(object sender, EventArgs ea)
	{
	}

	/// <summary>A level unlocked here; the networked modes tell the other player.</summary>
	public virtual void OnUpdateRemoteLevelStatus(string level, byte status)
	{
	}

	public virtual void OnFinishedUpdatingXPBar(object sender, int playerLevel)
	{
		if (gpc.PrefKeeper.LevelUpPoints > 0)
		{
			pmc.StartCoroutine(pmc.LvlUpCharactersAnimate());
		}
	}

	public virtual void onShareCharacterUnlocked(int character)
	{
		DebugMuffin.Log("share character unlocked " + character);
	}

	public virtual void onShareHighScorePressed(int score)
	{
		DebugMuffin.Log("share high score " + score);
	}

	public virtual void onShareLevelUnlockedPressed(int level)
	{
		DebugMuffin.Log("share level unlocked " + level);
	}

	#endregion

	#region end of round

	/// <summary>
	/// The last life is gone: the character played last counts for the stats, the muffins go to the total and the high score, newly affordable
	/// characters are unlocked, the after-death menu shows and the XP bar fills (with the level
	/// unlocks and the popups queued on the way).
	/// </summary>
	protected virtual IEnumerator GameOver()
	{
		yield return new WaitForSeconds(GAME_OVER_DELAY);
		gpc.StartCoroutine(gpc.PlayerAchievementChecks(player.CurrentPlayerType));
		ins.HideLastSpawnedMuffin();
		gpc.ShowGamePlayGUI(false);
		gpc.HideAllExtraLives();

		int score = MuffinsGathered;
		if (pmc.MuffinCountSet(score))
		{
			gpc.popUpSystem.AddHighScoreMessage(Mathf.Clamp(score / 10, 0, 5), score, "HighScore", score.ToString(), OnPopUpHideOnClickClicked, gpc.popUpSystem.popupHighScore, gpc.popUpSystem.soundUnlock);
		}
		// The round began with the characters the old total unlocked; the new total may add some.
		List<PlayerType.CharacterType> unlockedBefore = new List<PlayerType.CharacterType>(player.unlockedCharacters);
		gpc.SetPrefsForLocalUnlockedCharacters();
		foreach (PlayerType.CharacterType type in player.unlockedCharacters)
		{
			if (!unlockedBefore.Contains(type))
			{
				gpc.UnlockedCharacterIndex = (int)type;
				gpc.popUpSystem.AddCharacterUnlockWithDescriptionMessage(ResourceLoader.LoadCharacterTexture(type, false), (int)type, ResourceLoader.LoadCharacterTexture(type, true),
					Language.Instance.GetText("CHARACTER_DESCRIPTION_" + (int)type), Language.Instance.GetText("CHARACTER_NAME_" + (int)type),
					OnPopUpHideOnClickClicked, gpc.popUpSystem.popupWithThumbAndDescription, gpc.popUpSystem.soundUnlock);
			}
		}
		gpc.CheckIfBullUnlocked(gpc.PrefKeeper.MuffinCount);

		ShowPerkSelectionMenu();
		pmc.XpSet(XpGathered);
	}

	#endregion

	/// <summary>Beanstalk: the next module goes on the stack.</summary>
	public virtual void SpawnLevelModule()
	{
	}
}
