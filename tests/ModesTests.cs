// The single-player game modes through GamePlayController on the start's gameplay scene: tests of the
// jobs of jobs.md (13-17, 19-23, 25, 27, 30), then the rules the round rests on.
using System.Linq;
using UnityEngine;
using Xunit;

public class ModesTests : GameTest
{
	GamePlayController gpc;
	PlayerController player;
	Instantiator ins;
	BaseGameMode mode;

	/// <summary>Boots as the start does; a test's prefs go in after this.</summary>
	public ModesTests()
	{
		Program.Boot();
	}

	/// <summary>Opens the gameplay scene on a level (scene 2..10), past the tutorial unless asked.</summary>
	void Open(int scene, bool tutorial = false)
	{
		PrefsWriter.PlayMode = PlayMode.SinglePlayer;
		PrefsWriter.SetValue<int>("LevelToLoad", scene);
		if (!tutorial)
		{
			new PrefsKeeper().SetValueCS<bool>("noob at device", false);
		}
		Engine.LoadLevelNow("GamePlay", false);
		Engine.Step(3);
		gpc = GamePlayController.Instance;
		player = gpc.playerController;
		ins = Instantiator.Instance;
		mode = GamePlayController.Handler;
	}

	/// <summary>Past the 3-2-1 count down, which runs in real seconds.</summary>
	void CountDown()
	{
		Engine.Step(160);
	}

	void Play(int scene)
	{
		Open(scene);
		CountDown();
	}

	/// <summary>From the ground on his side the player walks toward the middle, off the edge into the pit.</summary>
	void FallIntoPit()
	{
		bool left = player.XForm.position.x < 0;
		player.XForm.position = new Vector3(left ? -4 : 4, 1.5f, 0);
		KeyCode toward = left ? KeyCode.RightArrow : KeyCode.LeftArrow;
		Input.SetKey(toward, true);
		Until(() => !player.Alive, 200);
		Input.SetKey(toward, false);
	}

	/// <summary>A finger taps the button at its centre's pixels where its camera shows it, on screen.</summary>
	static void TapWhereShown(Button button)
	{
		Vector2 at = Button.CameraDrawing(button.gameObject).WorldToScreenPoint(button.collider.bounds.center);
		Assert.True(new Rect(0, 0, Screen.width, Screen.height).Contains(at));
		Input.AddTouch(new Touch { position = at, phase = TouchPhase.Began });
		Engine.Step(1);
		Input.AddTouch(new Touch { position = at, phase = TouchPhase.Ended });
		Engine.Step(2);
	}

	EnemyModel FirstEnemy()
	{
		Until(() => ins.activeEnemies.Count > 0, 600);
		return ins.activeEnemies[0];
	}

	/// <summary>Holds the keys for some frames, then lets go.</summary>
	static void Hold(int frames, params KeyCode[] keys)
	{
		foreach (KeyCode key in keys) Input.SetKey(key, true);
		Engine.Step(frames);
		foreach (KeyCode key in keys) Input.SetKey(key, false);
		Engine.Step(1);
	}

	[Fact]
	public void Job13_ARoundsKillAndDeathShowOnTheMenusNextLoadingScreens()
	{
		Play(2);
		// the knight's arrow kills a small enemy, the next one reaches the player, whose round ends
		EnemyModel enemy = FirstEnemy();
		enemy.transform.position = player.XForm.position + new Vector3(4 * player.Direction, 0, 0);
		Input.SetKey(KeyCode.Z, true);
		Until(() => !enemy.gameObject.active, 30);
		Input.SetKey(KeyCode.Z, false);
		FirstEnemy().transform.position = player.XForm.position;
		Until(() => !player.Alive, 5);
		Until(() => gpc.pauseMenuController.groupAfterDeathMenu.active, 300);
		Engine.Step(3);

		// the menu's loading screens show, among tips, the stats of the monster and of the character
		Engine.LoadLevelNow(0, false);
		Engine.Step(2);
		LoadingScreen screen = MainMenuView.Instance.loadingScreen;
		PrefsWriter.SetValueCSPM<bool>("LevelUnlocked2", true); // stats come more often than tips
		System.Reflection.MethodInfo show = typeof(MainMenuView).GetMethod("ShowLoadingScreen", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		string monster = null, knight = null;
		for (int i = 0; i < 1000 && (monster == null || knight == null); i++)
		{
			show.Invoke(MainMenuView.Instance, new object[] { 2 });
			if (screen.textCharacterName.text == "Small Bridge Monster") monster = screen.textStats.text + screen.textStatsCounts.text;
			if (screen.textCharacterName.text == "Knight") knight = screen.textStats.text + screen.textStatsCounts.text;
		}
		Assert.Equal("Killed\n\n\n\nKilled angry\n\n\n\n\nKilled you" + "1\n\n\n\n0\n\n\n\n\n1", monster);
		Assert.Equal("Played\n\n\n\nKills\n\n\n\n\nDeaths" + "1\n\n\n\n1\n\n\n\n\n1", knight);
	}

	[Fact]
	public void Job14_LevelStartsWithTheModeTheSetUpAndTheCountDown()
	{
		Open(3);
		Assert.IsType<SinglePlayer>(mode);
		Assert.Equal(3, gpc.LEVEL_ACTUALLY_LOADED);
		Assert.Equal(3, ins.enemyPools.Count);
		Assert.True(player.Alive);
		Assert.Equal(0f, Time.timeScale);
		Assert.False(player.controllable);
		Assert.True(gpc.inGameMessageTextCentered.gameObject.active);

		CountDown();
		Assert.Equal(1f, Time.timeScale);
		Assert.True(player.controllable);
		Assert.False(gpc.inGameMessageTextCentered.gameObject.active);
		Assert.True(gpc.inputController.buttonPerk.parent.parent.gameObject.active);
		Assert.Equal("0", gpc.inGameMuffinCount.text);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Job15_EnemiesSpawnAtTheSpawnPointsWithinTheCap()
	{
		Play(3);
		EnemyModel enemy = FirstEnemy();
		Assert.True(enemy.gameObject.active);
		Assert.True(enemy.XForm.position.y > 8);
		// formations of one enemy come until the level's and the difficulty's caps hold the next back
		int cap = Mathf.Min(gpc.MaxEnemiesAtATime, GConst.MAX_ENEMIES_ON_SCREEN_PER_DIFFICULTY[0]), most = 0;
		for (int i = 0; i < 600; i++)
		{
			Engine.Step(1);
			most = Mathf.Max(most, ins.activeEnemies.Count);
		}
		Assert.InRange(most, 2, cap);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Job16_AMuffinCollectedCountsGivesXpAndComesBackElsewhere_AndAKillScores()
	{
		Play(3);
		MuffinSpawnPoint first = ins.CurrentMuffinSpawnPoint;
		CollectMuffin(player);
		Assert.Equal(1, mode.MuffinsGathered);
		Assert.Equal("1", gpc.inGameMuffinCount.text);
		Assert.True(mode.XpGathered > 0);
		Assert.NotEqual(first, ins.CurrentMuffinSpawnPoint);
		Assert.True(ins.muffinPools[0][0].gameObject.active);

		// the knight's arrow (Z) kills the small enemy in front of the player
		int xp = mode.XpGathered;
		EnemyModel enemy = FirstEnemy();
		enemy.transform.position = player.XForm.position + new Vector3(4 * player.Direction, 0, 0);
		Input.SetKey(KeyCode.Z, true);
		Until(() => !enemy.gameObject.active, 30);
		Input.SetKey(KeyCode.Z, false);
		Assert.DoesNotContain(enemy, ins.activeEnemies);
		Assert.True(mode.XpGathered > xp);
		Assert.Equal(1, mode.KillCount);

		// a muffin that falls into the pit comes back at a spawn point
		MuffinScript muffin = ins.muffinPools[0][0];
		muffin.transform.position = new Vector3(0, -4, 0);
		Engine.Step(2);
		Assert.True(muffin.gameObject.active);
		Assert.True(muffin.transform.position.y > 0);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Job17_APlayerInThePitLosesALifeAndRespawns()
	{
		Play(3);
		player.ExtraLifesAvailable = 1;
		float from = player.XForm.position.x;
		FallIntoPit();
		// nothing of the GUI stops him on the way: he falls past the middle
		Assert.True(player.XForm.position.x * from < 0);
		Assert.False(player.Alive);
		Assert.Equal(0, player.ExtraLifesAvailable);
		Assert.Empty(ins.activeEnemies);

		Engine.Step(60);
		Assert.True(player.Alive);
		Assert.True(player.XForm.position.y > 5);
		Assert.False(gpc.pauseMenuController.groupAfterDeathMenu.active);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Job20_APerkChosenAfterDeathSlowsTheEnemiesDown()
	{
		new PrefsKeeper().SetValueCSPM<int>("PerkSlots", 3);
		Play(3);
		FallIntoPit();
		Engine.Step(60);
		PauseMenuController pmc = gpc.pauseMenuController;
		Assert.True(pmc.groupAfterDeathMenu.active);
		Assert.True(pmc.perkScrollList1.gameObject.active);

		// a tap on the third perk, where the camera shows it
		Vector2 at = pmc.pauseCamera.WorldToScreenPoint(pmc.perkScrollList1.Items[2].transform.position);
		Input.AddTouch(new Touch { position = at, phase = TouchPhase.Began });
		Engine.Step(1);
		Input.AddTouch(new Touch { position = at, phase = TouchPhase.Ended });
		Engine.Step(2);
		pmc.buttonRestart.ButtonClicked();
		Assert.True(player.ActivePerk[3]);
		CountDown();

		Input.PressKey(KeyCode.Space);
		Engine.Step(2);
		Assert.Equal(0.5f, gpc.GlobalEnemyPerkSlowdown);
		Engine.Step(260);
		Assert.Equal(1f, gpc.GlobalEnemyPerkSlowdown);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Job20_ACharacterLevelUpWithPointsRaisesItsStats_ALockedOneOffersNone()
	{
		new PrefsKeeper().SetValueCS<int>("L.U.P.", 5);
		Play(3);
		FallIntoPit();
		Engine.Step(60);
		PauseMenuController pmc = gpc.pauseMenuController;
		float damage = player.characters[0].WeaponDamage;
		Program.Click(pmc.buttonLevelUpCharacters.name);
		Assert.True(pmc.buttonBackFromLvlUpCharacters.transform.parent.gameObject.active);
		Assert.False(pmc.groupAfterDeathMenu.active);

		// the locked Gnome's card only shakes; a card offers its upgrade once zoomed in
		Program.Click("GnomeSlot");
		Engine.Step(60);
		Assert.DoesNotContain(Engine.Objects, o => o.active && o.name == "Upgrade");
		Program.Click("KnightSlot");
		Engine.Step(60);
		Program.Click("Upgrade");
		Assert.Equal(0, gpc.GetCharacterLevel(PlayerType.CharacterType.Gnome));
		Assert.Equal(1, gpc.GetCharacterLevel(PlayerType.CharacterType.Knight));
		Assert.True(player.characters[0].WeaponDamage > damage);
		Assert.Equal(4, gpc.PrefKeeper.LevelUpPoints);

		pmc.buttonBackFromLvlUpCharacters.ButtonClicked();
		Assert.True(pmc.groupAfterDeathMenu.active);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Job20_ThePerkCardDescribesTheNextPerk_AndACardSentBackMidZoomStaysInItsSlot()
	{
		Play(3);
		FallIntoPit();
		Engine.Step(60);
		PauseMenuController pmc = gpc.pauseMenuController;
		Program.Click(pmc.buttonLevelUpCharacters.name);
		CharacterCard perks = pmc.characterUpgradeMenus[(int)PlayerType.CharacterType.PerkSlots];
		Program.Click("PerkSlotsSlot");
		Engine.Step(60);
		Assert.Equal("Next: Perk 1", perks.textLevelZoomedIn.text);
		Assert.Equal("The first perk.", perks.textCharacterDescription.text);
		Program.Click("PerkSlotsSlot");
		Engine.Step(60);

		// the Knight's card, zooming in, is sent back at once
		Program.Click("KnightSlot");
		Engine.Step(5);
		CharacterCard knight = CharacterCard.theMenuThatIsZooming;
		knight.QuickZoomOut();
		Engine.Step(60);
		Assert.Equal(CharacterCard.UpgradeMenuState.ZoomedOut, knight.CurrentState);
		Assert.Null(CharacterCard.theMenuThatIsZooming);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Job21_PauseStopsTheGame_ResumeCountsDownBack_QuitSavesAndLeaves()
	{
		Play(3);
		Input.PressKey(KeyCode.Escape);
		Engine.Step(2);
		PauseMenuController pmc = gpc.pauseMenuController;
		Assert.True(gpc.InPauseMenu);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(pmc.buttonResumeGame.transform.parent.gameObject.active);
		Assert.False(player.controllable);

		pmc.buttonResumeGame.ButtonClicked();
		Assert.False(gpc.InPauseMenu);
		Assert.False(pmc.buttonResumeGame.transform.parent.gameObject.active);
		Assert.False(player.controllable);
		CountDown();
		Assert.Equal(1f, Time.timeScale);
		Assert.True(player.controllable);

		// quitting saves the round's muffins and opens the main menu
		CollectMuffin(player);
		Input.PressKey(KeyCode.Escape);
		Engine.Step(2);
		pmc.buttonQuitToMenu.ButtonClicked();
		Assert.True(pmc.buttonQuitYes.transform.parent.gameObject.active);
		pmc.buttonQuitYes.ButtonClicked();
		Engine.Step(2);
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.Equal(1, new PrefsKeeper().GetValueCSPM<int>("TOTAL_COUNT", 0));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Job22_TheLastLifeEndsTheRoundWithScoreHighScoreXpAndUnlocks_AndRestartPlaysAgain()
	{
		new PrefsKeeper().SetValueCSPM<int>("TOTAL_COUNT", 13);
		Play(3);
		CollectMuffin(player);
		CollectMuffin(player);
		FallIntoPit();
		Engine.Step(60);

		PrefsKeeper prefs = gpc.PrefKeeper;
		Assert.True(gpc.pauseMenuController.groupAfterDeathMenu.active);
		Assert.Equal(2, prefs.LevelHighScore);
		Assert.Equal(2, prefs.GetValueCSPM<int>("LevelHighScore_1", 0));
		Assert.Equal(15, prefs.MuffinCount);
		Assert.True(prefs.XP > 0 || prefs.PlayerLevel > 1);
		Assert.Contains(GConst.UNLOCK_ORDER[1], player.unlockedCharacters);
		Assert.True(gpc.popUpSystem.IsShowingMessage);
		Assert.Equal(0, mode.MuffinsGathered);
		for (int i = 0; i < 10 && (gpc.popUpSystem.IsShowingMessage || !gpc.popUpSystem.AllMessagesShown()); i++)
		{
			if (gpc.popUpSystem.IsShowingMessage) gpc.popUpSystem.HidePopUpMessage();
			Engine.Step(40);
		}
		Assert.False(gpc.popUpSystem.IsShowingMessage);

		TapWhereShown(gpc.pauseMenuController.buttonRestart);
		Assert.False(gpc.pauseMenuController.groupAfterDeathMenu.active);
		Assert.True(player.Alive);
		CountDown();
		Assert.True(player.controllable);
		Assert.Equal("0", gpc.inGameMuffinCount.text);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Job23_TheBeanstalkStacksModulesAndCountsTheHeightClimbed()
	{
		Play(10);
		Assert.IsType<SinglePlayerBeanstalk>(mode);
		LevelModuleController modules = gpc.LevelModuleController;
		Assert.Equal(3, modules.PlatformCount);
		Assert.Equal("0m", gpc.inGameMuffinCount.text);

		// from the floor's right end, jumps from ledge to ledge, right and left, taking the muffins on the way, each
		// landing followed by a shot along the platform at the enemies coming
		Input.SetKey(KeyCode.RightArrow, true);
		Until(() => player.XForm.position.x > -1.6f, 100);
		Input.SetKey(KeyCode.RightArrow, false);
		for (int i = 0; i < 6; i++)
		{
			Hold(25, i % 2 == 0 ? KeyCode.RightArrow : KeyCode.LeftArrow, KeyCode.X);
			Hold(20, KeyCode.Z);
		}
		// three modules passed, a fourth stacked on the way
		Assert.True(modules.PlatformCount > 3);
		Assert.True(mode.HeightReached > 20);
		Assert.Equal((int)mode.HeightReached + "m", gpc.inGameMuffinCount.text);
		// the last life lost, the height is the level's high score
		player.XForm.position = modules.fallOffTrigger.position;
		Engine.Step(60);
		Assert.Equal((int)mode.HeightReached, gpc.PrefKeeper.LevelHighScore);
		TapWhereShown(gpc.pauseMenuController.buttonRestart);
		Assert.True(player.Alive);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Job25_TheTutorialHoldsTheSpawningUntilEachControlIsTried()
	{
		Open(2, true);
		Assert.True(((SinglePlayer)mode).TutorialMode);
		CountDown();
		Engine.Step(200);
		Assert.False(ins.StartedSpawningEnemies);
		Assert.False(ins.muffinPools[0][0].gameObject.active);

		// moving alone brings nothing yet
		Hold(5, KeyCode.RightArrow);
		Engine.Step(200);
		Assert.False(ins.StartedSpawningEnemies);
		Assert.False(ins.muffinPools[0][0].gameObject.active);

		Hold(5, KeyCode.UpArrow);
		Hold(5, KeyCode.Z);
		Engine.Step(2);
		Assert.True(ins.StartedSpawningEnemies);
		Assert.True(ins.muffinPools[0][0].gameObject.active);

		// a round restarted before the first muffin (the tutorial's texts still up) gets its muffin at once
		FallIntoPit();
		Engine.Step(60);
		gpc.pauseMenuController.buttonRestart.ButtonClicked();
		CountDown();
		Assert.True(ins.muffinPools[0][0].gameObject.active);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Job25_ARestartedTutorialAndItsEndLeaveNoPromptBehind()
	{
		Open(2, true);
		CountDown();
		// the player moves and jumps, then falls before he shoots, and plays again: the prompts show once
		Hold(5, KeyCode.RightArrow);
		Hold(5, KeyCode.UpArrow);
		FallIntoPit();
		Engine.Step(60);
		gpc.pauseMenuController.buttonRestart.ButtonClicked();
		CountDown();
		Assert.Single(Engine.Objects, o => o.name == "KeyboardButtons(Clone)");
		// the tutorial put away with its prompts up takes them along
		gpc.TutorialGUIManager.DeactivateAndDestroy();
		Engine.Step(2);
		Assert.DoesNotContain(Engine.Objects, o => o.name == "KeyboardButtons(Clone)");
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Job30_TheYetisFreezesPostItsAchievementAsTheRoundEnds()
	{
		Play(3);
		mode.OnPlayerChangeWeapon((int)PlayerType.CharacterType.Yeti, player.PlayerID);
		player.CurrentPlayerType.STATS_KILL_COUNT = 500; // the enemies its breath froze
		FallIntoPit();
		Engine.Step(60);
		Assert.Contains("achievement " + Achievements.ID_FREEZE_NR_YETI + " 100%", OpenFeintController.Instance.Submitted);
		Assert.Equal(1, EPP.GetInt("PP_AchievementUnlocked_For_Real" + Achievements.ID_FREEZE_NR_YETI, 0));
	}

	[Fact]
	public void AnEnemyThatFallsIntoThePitComesBackAngry()
	{
		Play(3);
		EnemyModel enemy = FirstEnemy();
		enemy.transform.position = new Vector3(0, -4, 0);
		Engine.Step(2);
		Assert.True(enemy.gameObject.active);
		Assert.True(enemy.IsInRageMode);
		Assert.True(enemy.XForm.position.y > 8);
	}

	[Fact]
	public void AnEnemyTouchingThePlayerKillsIt_ButNotTheRagingBull()
	{
		new PrefsKeeper().SetValueCSPM<int>("TOTAL_COUNT", 500);
		Play(3);
		Assert.True(gpc.RageModeEnabled);
		EnemyModel enemy = FirstEnemy();
		mode.KillCount = 19;
		mode.OnEnemyKilled(true, player, enemy);
		Assert.IsType<Bull>(player.CurrentPlayerType);
		enemy.transform.position = player.XForm.position;
		Engine.Step(2);
		Assert.True(player.Alive);

		player.ChangeWeaponLocal(PlayerType.CharacterType.Knight);
		player.ExtraLifesAvailable = 1;
		enemy.transform.position = player.XForm.position;
		Engine.Step(2);
		Assert.False(player.Alive);
		Assert.Equal(0, player.ExtraLifesAvailable);
	}

	[Fact]
	public void OnTheChristmasLevelAGiftCountsWhenCarriedToTheChimney()
	{
		Play(8);
		SantaGiftScript gift = (SantaGiftScript)ins.muffinPools[0][0];
		Until(() => gift.gameObject.active, 100);
		Engine.Step(60);
		// on the gift's floor, two steps towards the middle, the player walks into it
		float side = gift.transform.position.x > 0 ? -1 : 1;
		player.XForm.position = gift.transform.position + new Vector3(2 * side, 1, 0);
		Input.SetKey(side > 0 ? KeyCode.LeftArrow : KeyCode.RightArrow, true);
		Until(() => gift.PickedUp, 30);
		Input.SetKey(side > 0 ? KeyCode.LeftArrow : KeyCode.RightArrow, false);
		Assert.Equal(player, gift.Carrier);
		Assert.Equal(0, mode.MuffinsGathered);

		player.XForm.position = GameObject.FindGameObjectWithTag("Finish").transform.position;
		Until(() => mode.MuffinsGathered == 1, 10);
		Assert.False(gift.PickedUp);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Job19_OnTheGraveyardTheFifthMuffinBringsDraculasThunderstrikeAndBats()
	{
		Play(4);
		for (int i = 0; i < 5; i++) CollectMuffin(player);
		Assert.True(gpc.Dracula.thunderStrike.animation.IsPlaying("Lightning"));
		Transform bats = ins.flyingEnemiesPool;
		Until(() => bats.Cast<Transform>().Any(bat => bat.gameObject.active), 100);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void APortalSendsThePlayerToTheOtherPortal()
	{
		Play(3);
		Portal[] portals = gpc.Portals.ToArray();
		player.XForm.position = portals[0].transform.position;
		Engine.Step(2);
		Assert.True(Vector3.Distance(player.XForm.position, portals[1].transform.position) < 1.5f);
		Assert.False(portals[0].activ);
		Assert.False(portals[1].activ);
	}

	[Fact]
	public void NoPauseWhileDeadOrInTheAfterDeathMenu()
	{
		Play(3);
		FallIntoPit();
		mode.OnButtonPausePressed(this, System.EventArgs.Empty);
		Assert.False(gpc.InPauseMenu);
		Engine.Step(60);
		mode.OnButtonPausePressed(this, System.EventArgs.Empty);
		Assert.False(gpc.InPauseMenu);
	}

	[Fact]
	public void Job27_KeysWalkThePauseMenuAndItsOptions_EscapeResumes()
	{
		Play(3);
		PauseMenuController pmc = gpc.pauseMenuController;
		Press("Escape");
		Assert.True(gpc.InPauseMenu);
		Assert.True(pmc.buttonResumeGame.Selected);
		// Options is two down; its Back has the keys and comes back to Resume
		Press("DownArrow", "DownArrow", "JoystickButton0");
		Assert.True(pmc.buttonOptionsBack.transform.parent.gameObject.active);
		Assert.True(pmc.buttonOptionsBack.Selected);
		Press("JoystickButton0");
		Assert.True(pmc.buttonResumeGame.Selected);
		Press("Escape");
		Assert.False(gpc.InPauseMenu);
		CountDown();
		// the Escape that pauses again does not resume too
		Press("Escape");
		Assert.True(gpc.InPauseMenu);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Job27_AfterDeathKeysUpgradeACharacter_ChooseAPerk_AndRestart()
	{
		PrefsKeeper prefs = new PrefsKeeper();
		prefs.SetValueCSPM<int>("PerkSlots", 3);
		prefs.SetValueCS<int>("L.U.P.", 5);
		Play(3);
		CollectMuffin(player);
		FallIntoPit();
		Engine.Step(60);
		PauseMenuController pmc = gpc.pauseMenuController;
		// the round's popups (its high score first) each have the keys, and give them back as they go
		Assert.True(gpc.popUpSystem.IsShowingMessage);
		for (int i = 0; i < 5 && gpc.popUpSystem.IsShowingMessage; i++)
		{
			Press("JoystickButton0");
			Engine.Step(60);
		}
		Assert.False(gpc.popUpSystem.IsShowingMessage);
		Assert.True(pmc.perkScrollList1.GetComponent<ScrollListNavElement>().Selected);

		// up past the multiplayer back button to the level-up button; the Knight's card, two below Back: zoomed in,
		// its upgrade has the keys
		Press("UpArrow", "UpArrow", "JoystickButton0", "DownArrow", "DownArrow", "JoystickButton0");
		Engine.Step(60);
		Press("JoystickButton0");
		Assert.Equal(1, gpc.GetCharacterLevel(PlayerType.CharacterType.Knight));
		// Escape zooms the card out, then leaves the upgrade menu
		Press("Escape");
		Engine.Step(60);
		Press("Escape");

		// back on the perk list: left to the third perk, up to Restart
		Press("LeftArrow", "UpArrow", "UpArrow", "UpArrow", "UpArrow", "JoystickButton0");
		Assert.False(pmc.groupAfterDeathMenu.active);
		Assert.True(player.ActivePerk[3]);
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>The start's press command, one key after the other.</summary>
	static void Press(params string[] keys)
	{
		foreach (string key in keys) Program.Run(new[] { "press", key });
	}
}
