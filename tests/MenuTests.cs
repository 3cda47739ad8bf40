// Main menu jobs (jobs.md A: 1-9, 13) through MainMenuView on the scene MainMenuScene builds.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives MainMenuView by clicks, key presses and prefs, on a menu that each test opens through
/// OpenMainMenu.
/// </summary>
public class MenuTests : GameTest
{
	/// <summary>
	/// This is reassigned after a return from gameplay, because the menu comes back as a new
	/// MainMenuView.Instance.
	/// </summary>
	MainMenuView view;

	/// <summary>The mouse clicks the button, as the start's click does.</summary>
	static void Click(Button b)
	{
		// Asserting first makes a hidden button fail the test with its own name, instead of the
		// click silently reaching nothing.
		Assert.True(b.gameObject.active, b.name + " is not shown");
		Program.Click(b.name);
	}

	/// <summary>
	/// Each screen's back button sits under that screen's group, so the group is open when the
	/// button's parent object is active.
	/// </summary>
	static bool Shown(Button back) { return back.transform.parent.gameObject.active; }
	static string Text(TextMesh t) { return t.text; }

	static void Select(UIScrollList list, int index)
	{
		// Two frames pass after the scroll before SelectedItem is read, and the assert confirms
		// that the scroll landed on index.
		list.ScrollToItemNumber(index);
		Engine.Step(2);
		Assert.Equal(index, list.SelectedItem.Index);
	}

	/// <summary>Answers the confirm popup.</summary>
	void Confirm(bool positive)
	{
		PopUpWithConfirmButtons p = view.popupWithDescriptionAndConfirmButtons;
		Assert.True(p.gameObject.active);
		// Fails if the popup is not open, then presses Yes or No.
		Click(positive ? p.positiveButton : p.negativeButton);
	}

	void LevelSelect(params int[] unlocked)
	{
		// The unlocks are written before Single Player is clicked, so level select reads them as
		// it opens. With no arguments nothing is unlocked.
		view = OpenMainMenu();
		foreach (int i in unlocked) PrefsWriter.SetValueCSPM<bool>("LevelUnlocked" + i, true);
		Click(view.buttonSinglePlayer);
		Assert.True(Shown(view.buttonBackLevelSelect));
	}

	[Fact]
	public void Job1_MainMenuOpens_BehindTheSecurityRefusal()
	{
		// prefs holding a cleared piracy flag and the demo purchases made let nothing pass
		view = OpenMainMenu(() => { PlayerPrefs.SetInt("R.I.P.", 0); PlayerPrefs.SetInt("DEMO_MODE_LVLS", 0); });
		// The main buttons are shown even while the refusal is up, and options and level select
		// stay closed.
		Assert.True(view.buttonSinglePlayer.gameObject.active);
		Assert.False(Shown(view.buttonBackOptions));
		Assert.False(Shown(view.buttonBackLevelSelect));
		// CheckSecurity refuses in Awake: the intruder message shows, then the FAQ opens and the game quits.
		Assert.True(view.UnauthorizedUserMsg.gameObject.active);
		// The quit is not requested at once. After 160 frames (3.2 s at 50 a second) it is.
		Assert.True(GConst.DemoOrPirated);
		Assert.False(Application.quitRequested);
		Engine.Step(160);
		Assert.True(Application.quitRequested);
		Assert.Contains("http://www.studio.example/faq/", Application.openedUrls);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Job2_Navigation_MainOptionsCreditsAndBack()
	{
		view = OpenMainMenu();
		// Options hides the main buttons. Credits replaces options, and backing out in reverse
		// order returns to the main buttons.
		Click(view.buttonOptions);
		Assert.True(Shown(view.buttonBackOptions));
		Assert.False(view.buttonSinglePlayer.gameObject.active);
		Click(view.buttonCredits);
		Assert.True(Shown(view.buttonBackCredits));
		Assert.False(Shown(view.buttonBackOptions));
		Click(view.buttonBackCredits);
		Click(view.buttonBackOptions);
		Assert.False(Shown(view.buttonBackOptions));
		Assert.True(view.buttonSinglePlayer.gameObject.active);
	}

	[Fact]
	public void Job2_MultiplayerSlider_OpensWithoutLeavingTheMainMenu()
	{
		view = OpenMainMenu();
		Click(view.buttonMultiplayer);
		Engine.Step(50); // the slide takes a second
		Assert.True(view.buttonSinglePlayer.gameObject.active);
		Assert.True(view.buttonMultiplayerOnline.gameObject.active);
		// Opening options and backing out closes the multiplayer slider.
		Click(view.buttonOptions);
		Click(view.buttonBackOptions);
		Assert.False(view.buttonMultiplayerOnline.gameObject.active);
	}

	[Fact]
	public void Job3_LevelSelect_LockedLevelShowsItsCostAndRefusesPlay()
	{
		LevelSelect(0);
		Select(view.levelSelectScrollList, 3);
		// With only level 0 unlocked, entry 3 is locked, and its Force Unlock label shows the cost
		// of 15.
		Assert.Contains("15", Text(view.buttonForceUnlockLevel.buttonText));
		Assert.True(view.buttonForceUnlockLevel.gameObject.active);
		Assert.False(view.buttonPlayLevelSelect.gameObject.active);
		// Play is hidden; a press that still reaches it (keys) only tells what unlocks the level.
		view.buttonPlayLevelSelect.ButtonClicked();
		Engine.Step(1);
		Assert.False(view.loadingScreen.gameObject.active);
		// The level stays at 0 and no loading screen opens.
		Assert.Equal(0, Application.loadedLevel);
		Assert.Contains("Unlock with", Text(view.textMeshNetworkRelatedMessages));
	}

	[Fact]
	public void Job3_13_ANewPlayersFirstLevel_LoadsGamePlayBehindTheLoadingScreenWithATip_ThenLevelSelectPlaysAnother()
	{
		LevelSelect();
		// Even with nothing unlocked in prefs, entry 0 is playable and entry 1 is not.
		Select(view.levelSelectScrollList, 1);
		Assert.False(view.buttonPlayLevelSelect.gameObject.active);
		Select(view.levelSelectScrollList, 0);
		Assert.True(view.buttonPlayLevelSelect.gameObject.active);
		Assert.False(view.buttonForceUnlockLevel.gameObject.active);
		LoadingScreen loading = view.loadingScreen;
		Click(view.buttonPlayLevelSelect);
		// List entry 0 loads level 2; entry 1 loads level 3 further down, so entry n loads level n
		// + 2.
		Assert.Equal(2, PrefsWriter.GetValue("LevelToLoad", -1));
		Assert.Equal("GamePlay", Application.loadedLevelName);
		// A destroyed UnityEngine.Object compares as false, so this checks that the menu's view
		// went with the level change.
		Assert.False(view);
		Engine.Step(10);
		Assert.True(loading.gameObject.active);
		// After the load, either a tip with text is shown or the stats panel is.
		Assert.True(loading.textTip.gameObject.active && loading.textTip.text != "" || loading.textStats.transform.parent.gameObject.active);

		// the tap starts the count down and the round, the player at a spawn point
		Program.Click(loading.name);
		PlayerController player = UntilPlaying().playerController;
		Assert.False(loading);
		// Abs accepts a spawn on either side. With precision 1, x must round to 6.0 at one
		// decimal.
		Assert.Equal(6, Mathf.Abs(player.XForm.position.x), 1);

		// his last life lost in the pit (a perk slot bought: its list has the keys as he leaves), the after-death
		// menu's Level select opens the menu's level select, where another level plays
		GamePlayController.Instance.PrefKeeper.SetValueCSPM<int>("PerkSlots", 1);
		// y -4 puts the player in the pit.
		player.XForm.position = new Vector3(0, -4, 0);
		// Allows up to 300 frames for the after-death menu to open.
		Until(() => GamePlayController.Instance.pauseMenuController.groupAfterDeathMenu.active, 300);
		Program.Click(GamePlayController.Instance.pauseMenuController.buttonLevelSelect.name);
		view = MainMenuView.Instance;
		Assert.True(Shown(view.buttonBackLevelSelect));
		// Level 1 is unlocked while level select is open, then its entry "level1" is clicked by
		// name, so Play loads level 3.
		PrefsWriter.SetValueCSPM<bool>("LevelUnlocked1", true);
		Program.Click("level1");
		Click(view.buttonPlayLevelSelect);
		Assert.Equal(3, PrefsWriter.GetValue("LevelToLoad", -1));
		Engine.Step(10);
		// The tap on the loading screen starts the round, and UntilPlaying waits for it before the
		// loaded level is read.
		Program.Click("LoadingScreen");
		Assert.Equal(3, UntilPlaying().LEVEL_ACTUALLY_LOADED);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Job3_ComingSoonEntry_HasNoPlayAndNoUnlock()
	{
		LevelSelect(0, 9);
		// The last entry is the coming-soon one, which offers neither Play nor Force Unlock.
		Select(view.levelSelectScrollList, view.levelSelectScrollList.Count - 1);
		Assert.False(view.buttonPlayLevelSelect.gameObject.active);
		Assert.False(view.buttonForceUnlockLevel.gameObject.active);
	}

	[Fact]
	public void Job3_Beanstalk_OpensOnceLevels1To7AreUnlocked()
	{
		// With levels 0 to 6 unlocked, entry 8 stays closed. Once level 7 is unlocked and level
		// select reopens, entry 8 plays and LevelUnlocked8 has been written, so the unlock is
		// decided as the list opens.
		LevelSelect(0, 1, 2, 3, 4, 5, 6);
		Select(view.levelSelectScrollList, 8);
		Assert.False(view.buttonPlayLevelSelect.gameObject.active);
		Click(view.buttonBackLevelSelect);
		PrefsWriter.SetValueCSPM<bool>("LevelUnlocked7", true);
		Click(view.buttonSinglePlayer);
		Select(view.levelSelectScrollList, 8);
		Assert.True(view.buttonPlayLevelSelect.gameObject.active);
		Assert.True(PrefsWriter.GetValueCSPM<bool>("LevelUnlocked8", false));
	}

	[Fact]
	public void Job4_ForceUnlock_WithEnoughPointsUnlocksAndSpendsThem()
	{
		LevelSelect(0);
		// With 12 points, unlocking entry 2 leaves 2, so that level costs 10, and availablePoints
		// shows the new balance.
		PrefsWriter.SetValueCS("L.U.P.", 12);
		Select(view.levelSelectScrollList, 2);
		Click(view.buttonForceUnlockLevel);
		Confirm(true);
		Assert.True(PrefsWriter.GetValueCSPM<bool>("LevelUnlocked2", false));
		Assert.Equal(2, PrefsWriter.GetValueCS("L.U.P.", 0));
		Assert.True(view.buttonPlayLevelSelect.gameObject.active);
		Assert.Equal("2", view.availablePoints.text);
	}

	[Fact]
	public void Job4_ForceUnlock_RefusedWhenPointsAreShort()
	{
		LevelSelect(0);
		// Answering No with 4 points leaves both the lock and the points as they were, and the
		// popup closes.
		PrefsWriter.SetValueCS("L.U.P.", 4);
		Select(view.levelSelectScrollList, 1);
		Click(view.buttonForceUnlockLevel);
		Confirm(false);
		Assert.False(PrefsWriter.GetValueCSPM<bool>("LevelUnlocked1", false));
		Assert.Equal(4, PrefsWriter.GetValueCS("L.U.P.", 0));
		Assert.False(view.popupWithDescriptionAndConfirmButtons.gameObject.active);
	}

	[Fact]
	public void Job4_29_TheDemoBuildOffersTheUpsellForLevelsFromIndex3()
	{
		// DemoBuild is static; the finally below resets it for other tests.
		GConst.DemoBuild = true; // as the start's --demo
		try
		{
			LevelSelect(0);
			// Even with 100 points, Force Unlock on entry 3 opens one root-level screenshots popup
			// instead of the confirm popup, and nothing is unlocked or spent.
			PrefsWriter.SetValueCS("L.U.P.", 100);
			Select(view.levelSelectScrollList, 3);
			Click(view.buttonForceUnlockLevel);
			Assert.False(view.popupWithDescriptionAndConfirmButtons.gameObject.active);
			Assert.Single(Engine.Objects, g => g.active && g.GetComponent<PopUpScreenshotsLevels>() && g.transform.parent == null);
			Assert.False(PrefsWriter.GetValueCSPM<bool>("LevelUnlocked3", false));
			Assert.Equal(100, PrefsWriter.GetValueCS("L.U.P.", 0));
		}
		finally { GConst.DemoBuild = false; }
	}

	[Fact]
	public void Job27_KeysWalkTheLevelSelectPastHiddenButtons_AndTheConfirmKeyPlaysTheListsLevel()
	{
		LevelSelect(0);
		// The list has the key focus on the first open; the intruder message never held it.
		ScrollListNavElement list = view.levelSelectScrollList.GetComponent<ScrollListNavElement>();
		// The list has the keys the first time level select opens; the intruder message never had them.
		Assert.True(list.Selected);
		Assert.False(view.UnauthorizedUserMsg.Selected);
		// Right moves the selection to entry 1, and Left brings it back to 0 before the vertical
		// walk.
		Press("RightArrow");
		Assert.Equal(1, view.levelSelectScrollList.SelectedItem.Index);
		Press("LeftArrow");
		// Up passes the hidden Force Unlock on its way to Play, Down comes back.
		Assert.False(view.buttonForceUnlockLevel.gameObject.active);
		// Three Up presses reach Play, passing the hidden Force Unlock; three Down presses return
		// to the list.
		Press("UpArrow", "UpArrow", "UpArrow");
		Assert.True(view.buttonPlayLevelSelect.Selected);
		Assert.False(list.Selected);
		Press("DownArrow", "DownArrow", "DownArrow");
		Assert.True(list.Selected);
		// The confirm key on the list plays entry 0, so level 2 loads after 5 frames.
		Press("JoystickButton0");
		Engine.Step(5);
		Assert.Equal("GamePlay", Application.loadedLevelName);
		Assert.Equal(2, PrefsWriter.GetValue("LevelToLoad", 0));
	}

	[Fact]
	public void Job4_8_27_KeysAnswerTheForceUnlockPopupNoThenYes_AndTheBuyPointsPopupOpensTheStore()
	{
		// With 7 points, Yes on level 1 below leaves 2, so that level costs 5.
		LevelSelect(0);
		PrefsWriter.SetValueCS("L.U.P.", 7);
		PopUpWithConfirmButtons popup = view.popupWithDescriptionAndConfirmButtons;
		// Force Unlock on the next level (up from the list, past Buy More Points) asks; the popup has the keys
		Press("RightArrow", "UpArrow", "UpArrow", "JoystickButton0");
		Assert.True(popup.positiveButton.Selected);
		Assert.False(view.buttonForceUnlockLevel.Selected);
		// Down moves to No, and confirm closes the popup without unlocking or spending.
		Press("DownArrow", "JoystickButton0");
		Assert.False(popup.gameObject.active);
		Assert.False(PrefsWriter.GetValueCSPM<bool>("LevelUnlocked1", false));
		Assert.Equal(7, PrefsWriter.GetValueCS("L.U.P.", 0));
		// the keys are back on Force Unlock, which asks again; Yes unlocks
		Assert.True(view.buttonForceUnlockLevel.Selected);
		// Force Unlock still has the keys, so the first confirm reopens the popup and the second
		// answers Yes.
		Press("JoystickButton0");
		Assert.True(popup.gameObject.active);
		Press("JoystickButton0");
		Assert.True(PrefsWriter.GetValueCSPM<bool>("LevelUnlocked1", false));
		Assert.Equal(2, PrefsWriter.GetValueCS("L.U.P.", 0));

		// the level after costs more than is left: Yes opens the store, its first offer with the keys
		Press("RightArrow", "UpArrow", "UpArrow", "JoystickButton0", "JoystickButton0");
		Assert.False(popup.gameObject.active);
		Assert.True(view.buttonBuyPoints5.Selected);
		// the level list behind the popup never took the confirm key for its Play
		Assert.DoesNotContain(Log, m => m.Contains("cannot be touched"));
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>The start's press command, one key after the other.</summary>
	static void Press(params string[] keys)
	{
		// Each key is run as its own "press" command, in the given order.
		foreach (string key in keys) Program.Run(new[] { "press", key });
	}

	[Fact]
	public void Job5_OptionsToggle_FlipsPrefFlagAndCheckMark()
	{
		view = OpenMainMenu();
		Click(view.buttonOptions);
		// The check mark is the renderer on the toggle's first child.
		MeshRenderer check = view.buttonSoundToggle.transform.GetChild(0).GetComponent<MeshRenderer>();
		Assert.True(check.enabled);
		// Each click flips the SoundOn pref, AudioUtils.SfxOn and the check mark together.
		Click(view.buttonSoundToggle);
		Assert.False(PrefsWriter.GetValue("SoundOn", true));
		Assert.False(AudioUtils.SfxOn);
		Assert.False(check.enabled);
		Click(view.buttonSoundToggle);
		Assert.True(PrefsWriter.GetValue("SoundOn", false));
		Assert.True(check.enabled);
	}

	[Fact]
	public void Job1_5_AMenuWithoutTheGameFeedJoystickAndBluetoothToggles_OpensAndItsOptionsWork()
	{
		// a scene variant that leaves out the optional toggles
		view = OpenMainMenu(() =>
		{
			// The original builder runs first so the scene exists; then the four toggles are
			// destroyed and their fields set to null. GetField without binding flags finds only
			// public fields.
			System.Action<int, string> build = Engine.BuildScene;
			Engine.BuildScene = (i, n) =>
			{
				build(i, n);
				MainMenuView v = Object.FindObjectOfType<MainMenuView>();
				foreach (string f in new[] { "buttonGameFeedToggle", "buttonJoystickUpToggle", "buttonJoystickUpToggleMac", "buttonBluetoothToggle" })
				{
					System.Reflection.FieldInfo field = typeof(MainMenuView).GetField(f);
					Object.DestroyImmediate(((Button)field.GetValue(v)).gameObject);
					field.SetValue(v, null);
				}
			};
		});
		// The sound toggle, back and level select must all work with those fields null, and no
		// exception may be thrown.
		Click(view.buttonOptions);
		Click(view.buttonSoundToggle);
		Assert.False(PrefsWriter.GetValue("SoundOn", true));
		Click(view.buttonBackOptions);
		Click(view.buttonSinglePlayer);
		Assert.True(Shown(view.buttonBackLevelSelect));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Job6_LanguageChoice_SwitchesLanguageAndReturnsToOptions()
	{
		view = OpenMainMenu();
		Click(view.buttonOptions);
		// The language screen replaces options. Picking German switches the language, relabels the
		// button in German and returns to options.
		Click(view.buttonLanguage);
		Assert.True(Shown(view.buttonBackLanguages));
		Assert.False(Shown(view.buttonBackOptions));
		Click(view.languageButtons.First(b => b.language == SystemLanguage.German));
		Assert.Equal(SystemLanguage.German, Language.Instance.CurrentLanguage);
		Assert.Equal("Deutsch", view.buttonLanguage.buttonText.text);
		Assert.False(Shown(view.buttonBackLanguages));
		Assert.True(Shown(view.buttonBackOptions));
	}

	[Fact]
	public void Job8_StorePurchase_RefusedAndThePlayerGetsNothing()
	{
		LevelSelect(0);
		// Buying 100 points fails, and the 3 points stay unchanged. The finish button then leads
		// back to the main buttons.
		PrefsWriter.SetValueCS("L.U.P.", 3);
		Click(view.buttonBuyMorePoints);
		Assert.True(view.groupBuyPointsMenu.active);
		Assert.False(Shown(view.buttonBackLevelSelect));
		Click(view.buttonBuyPoints100);
		Assert.Equal("Purchase failed", view.purchaseStatusMessage.text);
		Assert.True(view.buttonPurchaseFinish.gameObject.active);
		Assert.Equal(3, PrefsWriter.GetValueCS("L.U.P.", 0));
		Click(view.buttonPurchaseFinish);
		Assert.True(view.buttonSinglePlayer.gameObject.active);
	}

	[Fact]
	public void Job8_PaidPurchase_GrantsThePointsAndKeepsSayingSo()
	{
		LevelSelect(0);
		Click(view.buttonBuyMorePoints);
		// PayFor before the click makes the 25-point purchase go through.
		Billing.PayFor("com.zenvavo.muffinknightfree.25points.m");
		Click(view.buttonBuyPoints25);
		Engine.Step(5);
		// Five frames later the 25 points have been added to L.U.P.
		Assert.Equal(25, PrefsWriter.GetValueCS("L.U.P.", 0));
		Engine.Step(1600); // past the 30 s the store is given
		// Long after the store's time has passed, the message still names the 25 points and the
		// finish button stays shown.
		Assert.Contains("25", view.purchaseStatusMessage.text);
		Assert.True(view.buttonPurchaseFinish.gameObject.active);
	}

	[Fact]
	public void Job9_ModePickers_SetPlayMode()
	{
		view = OpenMainMenu();
		// The slider needs 50 frames before Local can be clicked.
		Click(view.buttonMultiplayer);
		Engine.Step(50);
		Click(view.buttonMultiplayerLocal);
		Assert.True(Shown(view.buttonBackLocalModeMenu));
		// Coop and Versus each set PlayMode, and the back buttons return through the screens in
		// order.
		Click(view.buttonLocalCoop);
		Assert.Equal(PlayMode.MultiplayerCOOPLocal, PrefsWriter.PlayMode);
		Assert.True(Shown(view.buttonBackLocalMultiplayer));
		Click(view.buttonBackLocalMultiplayer);
		Click(view.buttonLocalVersus);
		Assert.Equal(PlayMode.MultiplayerVSLocal, PrefsWriter.PlayMode);
		Click(view.buttonBackLocalMultiplayer);
		Click(view.buttonBackLocalModeMenu);
		Click(view.buttonMultiplayer);
		Engine.Step(50);
		// Online opens its own mode screen, and Coop there sets the online play mode.
		Click(view.buttonMultiplayerOnline);
		Assert.True(Shown(view.buttonBackOnlineModeMenu));
		Click(view.buttonOnlineCoop);
		Assert.Equal(PlayMode.MultiplayerCOOPOnline, PrefsWriter.PlayMode);
		// no player signed in: the matchmaker closes without a match and the mode screen comes back
		Until(() => Shown(view.buttonBackOnlineModeMenu), 5);
	}

	[Fact]
	public void Job3_BackFromLevelSelect_ClearsPlayModeAndReturnsToMain()
	{
		LevelSelect(0);
		// Opening level select set SinglePlayer, and Back resets the mode to NotSet.
		Assert.Equal(PlayMode.SinglePlayer, PrefsWriter.PlayMode);
		Click(view.buttonBackLevelSelect);
		Assert.Equal(PlayMode.NotSet, PrefsWriter.PlayMode);
		Assert.True(view.buttonSinglePlayer.gameObject.active);
	}
}
