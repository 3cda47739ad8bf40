/*
 * Drives the options, local Wi-Fi multiplayer, leaderboard and loading-screen parts of the main
 * menu. Each settings toggle reads a bool pref with a default, inverts it, writes it back, applies
 * it to a runtime flag, logs an analytics event and updates its checkmark. Menu screens are shown
 * or hidden by activating the parent of their back button. Each one then calls ShowGameFeed, which
 * slides the knights and muffin to whichever menu is active. Wi-Fi hosting and joining run through
 * Unity networking callbacks and RPCs that exchange player info and comma-separated level-unlock
 * flags.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using P31RestKit.OpenFeint;
using com.zenvavo.cai;
using com.zenvavo.logging;

/// <summary>
/// handles original view
/// </summary>
public partial class MainMenuView : MonoBehaviour
{
	
	void OnButtonMusicTogglePressed (object sender, System.EventArgs ea)
	{
		// The default of true means a fresh install starts with music on, so the first press turns
		// it off.
		bool aMusicOn = !PrefsWriter.GetValue<bool> ("MusicOn", true);
		PrefsWriter.SetValue<bool> ("MusicOn", aMusicOn);
		MusicManager.MusicOn=aMusicOn;
		if (aMusicOn) {
			// Any running fade is stopped first, so repeated presses never leave two fades running
			// at once; StopCoroutine by name only affects coroutines that were started by name, as
			// this one is.
			musicManager.StopCoroutine ("FadeGameplayMusic");
			musicManager.StartCoroutine ("FadeGameplayMusic", false);
		} else {
			musicManager.StopCoroutine ("FadeGameplayMusic");
			musicManager.StopMusic ();
		}
		
		if (aMusicOn) {
			Analytics.logEvent ("SETTINGS", "MUSIC", "ON");
		} else {
			Analytics.logEvent ("SETTINGS", "MUSIC", "OFF");
		}
		
		// The pref is read again rather than reusing aMusicOn, so the checkmark always shows the
		// stored value.
		SetCheckMarkEnabled (checkmarkMusic, PrefsWriter.GetValue<bool> ("MusicOn", true));
	}
	void OnbuttonGameFeedTogglePressed (object sender, System.EventArgs ea)
	{
		// GameFeedActive defaults to false, so the first press stores true.
		bool newValue = !GameFeedActive ();
		PrefsWriter.SetValue<bool> ("GameFeed_On", newValue);
		SetCheckMarkEnabled (checkmarkGameFeed, newValue);
		if (newValue) {
			Analytics.logEvent ("SETTINGS", "GAMEFEED", "ON");
		} else {
			Analytics.logEvent ("SETTINGS", "GAMEFEED", "OFF");
		}
	}
	
	void OnButtonJoystickUpTogglePressed (object sender, System.EventArgs ea)
	{
		// Unlike music, this setting defaults to false (off).
		bool newValue = !PrefsWriter.GetValue<bool> ("JoystickUpJumps", false);
		PrefsWriter.SetValue<bool> ("JoystickUpJumps", newValue);
		InputPoller.jumpWithJoystickUp = newValue;
		// Either checkmark may be unassigned in the scene; Unity objects test false when missing,
		// so each is updated only if present.
		if (checkmarkJoystickUp) {
			SetCheckMarkEnabled (checkmarkJoystickUp, PrefsWriter.GetValue<bool> ("JoystickUpJumps", false));
		}
		if (checkmarkJoystickUpMac) {
			SetCheckMarkEnabled (checkmarkJoystickUpMac, PrefsWriter.GetValue<bool> ("JoystickUpJumps", false));
		}
		if (newValue) {
			Analytics.logEvent ("SETTINGS", "JoystickUp", "ON");
		} else {
			Analytics.logEvent ("SETTINGS", "JoystickUp", "OFF");
		}
		
	}
	
	/// <summary>
	/// Shows or hides a checkmark renderer together with the renderer on its first child. The
	/// checkmark must have at least one child, because GetChild(0) is called without a count check.
	/// </summary>
	void SetCheckMarkEnabled (MeshRenderer checkMark, bool value)
	{
		MeshRenderer checkmarkMR = checkMark.transform.GetChild (0).GetComponent<MeshRenderer> ();
		if(checkmarkMR){
			checkmarkMR.enabled = value;
		}
		checkMark.enabled = value;
	}
	void OnButtonBluetoothTogglePressed (object sender,System.EventArgs ea)
	{
		bool aBluetoothOn = !PrefsWriter.GetValue<bool> ("BluetoothArcadeOn", false);
		PrefsWriter.SetValue<bool> ("BluetoothArcadeOn", aBluetoothOn);
		SetCheckMarkEnabled (checkmarkBluetoothArcade, PrefsWriter.GetValue<bool> ("BluetoothArcadeOn", false));
		if (aBluetoothOn) {
			Analytics.logEvent ("SETTINGS", "BLUETOOTH", "ON");
		} else {
			Analytics.logEvent ("SETTINGS", "BLUETOOTH", "OFF");
		}
	}
	
	void OnButtonBluetoothHelpPressed (object sender, System.EventArgs ea)
	{
		
		// The help screen is the parent of its back button, so activating the parent shows the
		// whole screen before the options are hidden.
		buttonBluetoothHelpBack.transform.parent.gameObject.SetActiveRecursively (true);
		ShowOptionsMenu (false);
	}
	
	void OnButtonBluetoothHelpBackPressed (object sender, System.EventArgs ea)
	{
		buttonBluetoothHelpBack.transform.parent.gameObject.SetActiveRecursively (false);
		ShowOptionsMenu (true);
	}
	#region options
	
	/// <summary>
	/// Static and pref-backed, so it can be queried without a menu instance; false until the player
	/// turns the feed on.
	/// </summary>
	public static bool GameFeedActive()
	{
		return PrefsWriter.GetValue<bool> ("GameFeed_On", false);
	}
	
	/// <summary>
	/// Passing true only requests the feed; it appears only if the player's GameFeed_On pref is
	/// also on. With GConst.UseOpenfeint false, value is forced to false and the feed button is
	/// destroyed.
	/// </summary>
	private void ShowGameFeed(bool value)
	{
		if(!GConst.UseOpenfeint)
		{
			value = false;
			if(buttonOpenfeint)
			{
				Destroy(buttonOpenfeint.gameObject);
			}
		}
		
		// Without the feature, ShowGameFeed on the controller is never called, so
		// OpenFeintController.GameFeedVisible is whatever it already was.
		if(value && GameFeedActive())
		OpenFeintController.Instance.ShowGameFeed(true);
		else if(GConst.UseOpenfeint)
		OpenFeintController.Instance.ShowGameFeed(false);
		
		// Layout is adjusted only for the menu that is active: the main menu (found through its
		// single-player button) or the local multiplayer menu.
		if(buttonSinglePlayer.gameObject.active)
		{
			TweenMainMenu();
			if(mainMenuLowerBar)
			{
				mainMenuLowerBar.active = OpenFeintController.GameFeedVisible;
			}
			// While the feed is visible, the options, feed and more-games buttons are hidden and
			// the extras slider moves to its feed position.
			if(OpenFeintController.GameFeedVisible)
			{
				if(buttonOpenfeint)
				{
					buttonOpenfeint.gameObject.SetActiveRecursively(false);
				}
				if(buttonMoreGames)
				{
					buttonMoreGames.gameObject.SetActiveRecursively(false);
				}
				
				buttonOptions.gameObject.SetActiveRecursively(false);
				if(slidingMenuExtras)
				{
					slidingMenuExtras.transform.position = slidingMenuExtrasGFPosition.position;
					slidingMenuExtras.activationButton.ComputeRectangleBoundaries();
					// Hit rectangles are cached, so they are recomputed after the move. Inactive
					// buttons are briefly activated for the computation and then set inactive
					// again, so their visibility is unchanged.
					foreach(Button but in slidingMenuExtras.buttons)
					{
						if(but)
						{
							bool previousActivation = but.gameObject.active;
							if(!previousActivation)
							but.gameObject.active = true;
							but.ComputeRectangleBoundaries();
							if(!previousActivation)
							but.gameObject.active = false;               
						}
					}
				}
			}
			else
			{
				if(slidingMenuExtras)
				{
					// Without the feed, the slider returns to its stored start position and the
					// top-right options button is hidden.
					slidingMenuExtras.transform.position = slidingMenuExtrasInitialPosition;
					slidingMenuExtras.activationButton.ComputeRectangleBoundaries();
					foreach(Button but in slidingMenuExtras.buttons)
					{
						if(but)
						{
							bool previousActivation = but.gameObject.active;
							if(!previousActivation)
							but.gameObject.active = true;
							but.ComputeRectangleBoundaries();
							if(!previousActivation)
							but.gameObject.active = false;               
						}
					}
				}
				buttonOptionsTopRight.gameObject.SetActiveRecursively(false);
			}
		}
		else if(buttonBackLocalMultiplayer.gameObject.active)
		{
			TweenMultiplayer();
		}
		
	}
	
	void TweenMainMenu()
	{
		// The red knight uses a separate end point when the feed is visible; the blue knight
		// leaves the screen on the main menu.
		TweenKnightsAndMuffin(OpenFeintController.GameFeedVisible ? knightRedPosMainEndOpenfeint : knightRedPosMainEnd, knightBluePosOutside, muffinPosMain);
	}
	
	void TweenMultiplayer()
	{
		bool feed = OpenFeintController.GameFeedVisible;
		TweenKnightsAndMuffin(feed ? knightRedPosMultiOpenfeint : knightRedPosMulti, feed ? knightBluePosMultiOpenfeint : knightBluePosMulti, muffinPosMulti);
	}
	
	/// <summary>
	/// Each tween is stopped by name before a new one starts, so repeated calls retarget the motion
	/// instead of stacking tweens. All moves take 0.5 s with no delay and ease-out-expo. Only the
	/// red knight also scales, to the target transform's world scale.
	/// </summary>
	void TweenKnightsAndMuffin(Transform knightRedPos, Transform knightBluePos, Transform muffinPos)
	{
		iTween.StopByName(knightRed, "knightRedTween");
		knightRed.MoveTo(knightRedPos.position, 0.5f, 0f, EaseType.easeOutExpo, "knightRedTween");
		iTween.StopByName(knightRed, "knightRedScaleTween");
		knightRed.ScaleTo(knightRedPos.lossyScale, 0.5f, 0f, EaseType.easeOutExpo, "knightRedScaleTween");
		iTween.StopByName(knightBlue, "knightBlueTween");
		knightBlue.MoveTo(knightBluePos.position, 0.5f, 0f, EaseType.easeOutExpo, "knightBlueTween");
		iTween.StopByName(muffinLarge, "muffinLargeTween");
		muffinLarge.MoveTo(muffinPos.position, 0.5f, 0f, EaseType.easeOutExpo, "muffinLargeTween");
	}

	void OnbuttonVoiceFXTogglePressed (object sender,System.EventArgs ea)
	{
		bool aVfxOn = !PrefsWriter.GetValue<bool> ("VoiceFxOn", true);
		PrefsWriter.SetValue<bool> ("VoiceFxOn", aVfxOn);
		VoiceManager.VfxOn=aVfxOn;
		if (aVfxOn) {
			Analytics.logEvent ("SETTINGS", "VOICEFX", "ON");
		} else {
			Analytics.logEvent ("SETTINGS", "VOICEFX", "OFF");
		}
		SetCheckMarkEnabled (checkmarkVoiceFx, PrefsWriter.GetValue<bool> ("VoiceFxOn", true));
	}
	void OnButtonCustomizeButtonPositionsClicked (object sender, System.EventArgs eventArgs)
	{
		ShowOptionsMenu (false);
		
		// With the controller connected, the Pro or standard controller layout screen is shown;
		// otherwise the touch button editor opens.
		if (MogaController.connected) {
			if (MogaController.Instance.Pro) {
				buttonBackMogaPro.transform.parent.gameObject.SetActiveRecursively (true);
			} else {
				buttonBackMoga.transform.parent.gameObject.SetActiveRecursively (true);
			}
		} else {
			ShowCustomizeButtonsPositionsMenu (true);
		}
	}
	#endregion
	
	//local multiplayer methods
	void OnButtonBackLocalMultiplayerClicked (object sender, System.EventArgs eventArgs)
	{
		ShowLocalMultiplayerMenu (false);
		
		// Back goes to the local mode chooser when co-op exists, otherwise straight to the main
		// menu.
		if(GConst.UseCoopMultiplayer)
		{
			ShowLocalModeMenu(true);
		}
		else
		{
			ShowMainMenu (true, false);
		}
	}
	
	void ShowLocalModeMenu(bool value)
	{
		buttonBackLocalModeMenu.transform.parent.gameObject.SetActiveRecursively (value);
	}
	
	void ShowOnlineModeMenu(bool value)
	{
		buttonBackOnlineModeMenu.transform.parent.gameObject.SetActiveRecursively (value);
	}
	
	/// <summary>
	/// The sliding menus sit beside the main group: they are closed on leaving and start closed
	/// again when shown. The intro brings the knight and the muffin in from outside.
	/// </summary>
	public void ShowMainMenu(bool value, bool intro = false)
	{
		buttonSinglePlayer.transform.parent.gameObject.SetActiveRecursively (value);
		// The sliders are siblings of the main group rather than children, so they are toggled one
		// by one; unassigned ones are skipped.
		foreach (SliderMenu slider in new SliderMenu[] { slidingMenuMultiplayer, slidingMenuGameCenter, slidingMenuExtras }) {
			if (slider) {
				slider.gameObject.SetActiveRecursively (false);
				slider.gameObject.active = value;
			}
		}
		// Only the red knight and muffin are placed outside; ShowGameFeed then tweens them to
		// their main-menu spots.
		if (intro) {
			knightRed.transform.position = knightRedPosOutside.position;
			muffinLarge.transform.position = muffinPosOutside.position;
		}
		ShowGameFeed (value);
	}
	
	void ShowOptionsMenu(bool value)
	{
		buttonBackOptions.transform.parent.gameObject.SetActiveRecursively (value);
		// Called after the screen is toggled, so ShowGameFeed sees the new active menu when it
		// picks tween targets.
		ShowGameFeed (false);
	}
	
	void ShowLocalMultiplayerMenu(bool value)
	{
		// When showing, the menu is activated before ShowGameFeed, so its check on
		// buttonBackLocalMultiplayer succeeds and TweenMultiplayer moves the knights into the
		// multiplayer layout.
		buttonBackLocalMultiplayer.transform.parent.gameObject.SetActiveRecursively (value);
		ShowGameFeed (false);
	}
	
	/// <summary>
	/// The lobby looks for servers while it is shown.
	/// </summary>
	void ShowWifiLobby(bool value)
	{
		buttonBackLobby.transform.parent.gameObject.SetActiveRecursively (value);
		if (value) {
			// Search starts and stops with the lobby's visibility, so leaving the lobby always
			// ends the search.
			StartLookingForServers (hostArray, textMeshSearchingForServers);
		} else {
			StopLookingForServers ();
		}
		ShowGameFeed (false);
	}
	
	void ShowCreditsMenu(bool value)
	{
		buttonBackCredits.transform.parent.gameObject.SetActiveRecursively (value);
		ShowGameFeed (false);
	}
	
	void ShowMultiplayerHelpMenu(bool value)
	{
		buttonBackMultiplayerHelp.transform.parent.gameObject.SetActiveRecursively (value);
		ShowGameFeed (false);
	}
	
	void OnButtonBackMultiplayerHelpClicked (object sender, System.EventArgs eventArgs)
	{
		ShowMultiplayerHelpMenu (false);
		// Hide the help screen first, then show the menu, so the knight tween runs against the
		// multiplayer layout.
		ShowLocalMultiplayerMenu (true);
	}
	
	void OnButtonBackCreditsClicked (object sender, System.EventArgs eventArgs)
	{
		ShowCreditsMenu (false);
		ShowOptionsMenu (true);
	}
	void OnButtonCreditsClicked (object sender, System.EventArgs eventArgs)
	{
		ShowCreditsMenu (true);
		ShowOptionsMenu (false);
	}
	
	void OnButtonAboutMultiplyerClicked (object sender, System.EventArgs eventArgs)
	{
		ShowMultiplayerHelpMenu (true);
		ShowLocalMultiplayerMenu (false);
	}
	
	
	void OnButtonCreateClicked (object sender, System.EventArgs eventArgs)
	{
		StartCoroutine (CreateServer ());
	}
	
	
	void OnButtonJoinClicked (object sender, System.EventArgs eventArgs)
	{
		ShowLocalMultiplayerMenu (false);
		// Same outbound tweens as TweenKnightsAndMuffin but to the outside points; the blue knight
		// is moved without scaling.
		iTween.StopByName (knightRed, "knightRedTween");
		knightRed.MoveTo (knightRedPosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "knightRedTween");
		iTween.StopByName (knightRed, "knightRedScaleTween");
		knightRed.ScaleTo (knightRedPosOutside.lossyScale, 0.5f, 0f, EaseType.easeOutExpo, "knightRedScaleTween");
		iTween.StopByName (muffinLarge, "muffinLargeTween");
		muffinLarge.MoveTo (muffinPosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "muffinLargeTween");
		iTween.StopByName (knightBlue, "knightBlueTween");
		knightBlue.MoveTo (knightBluePosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "knightBlueTween");
		ShowWifiLobby (true);
	}
	
	
	void OnButtonBackLobbyClicked (object sender, System.EventArgs eventArgs)
	{
		ShowWifiLobby (false);
		ShowLocalMultiplayerMenu (true);
	}
	
	void OnButtonHostClicked (object sender, System.EventArgs eventArgs)
	{
		// The sender must be a HostButton, otherwise the cast throws.
		HostButton aHostButton = (HostButton)sender;
		// A host is joined only when its version equals 8, the same value this code sends as its
		// own version; other versions get the upgrade popup naming the host.
		if (aHostButton.MultiplayerVersionNumber == 8) {
			textMeshNetworkRelatedMessages.DisplayTextMessage (this, 3.9f, Language.Instance.GetText ("CONNECTING_TO_SERVER"));
			ConnectToIP (aHostButton.ServerIP);
			// Host buttons stay disabled until the connection succeeds or times out, and both of
			// those handlers re-enable them.
			SetHostButtonsEnabled (false);
		} else {
			ShowMultiplayerIncompatibleVersions (true, aHostButton.HostName);
		}
	}
	
	#region OpenFeint
	void SetMouseCursorActive (bool value)
	{
		if (mouseCursor) {
			mouseCursor.gameObject.active = value;
		}
	}
	
	private void RetrieveFriendScores()
	{
		// Sends nine requests, one per leaderboard ID for levels 2 through 10 (lev + 2). Results
		// arrive one leaderboard at a time in OnScoresReceived.
		for(int lev=0;lev<9;lev++)
		{
			GameCenterBinding.retrieveScores(true,GameCenterLeaderboardTimeScope.AllTime,1,6,Achievements.LeaderboardIDForLevel(lev + 2,false));
		}
		
		// Removed first, so repeated authentication keeps a single subscription.
		GameCenterManager.scoresLoaded -= OnScoresReceived;
		GameCenterManager.scoresLoaded += OnScoresReceived;
		
	}
	
	private void OnFacebookLoggedIn()
	{
		RetrieveFBScores();
	}
	
	void OnSignIntoFacebookPressed(object sender, EventArgs ea)
	{
		popupSignIntoFacebook.gameObject.SetActiveRecursively(false);
		// The popup is hidden before the login starts, so it cannot be pressed twice.
		FacebookConnector.Instance.LoginWithReadPermission();
	}
	
	void OnSignIntoFacebookLaterPressed(object sender, EventArgs ea)
	{
		popupSignIntoFacebook.gameObject.SetActiveRecursively(false);
	}
	private void RetrieveFBScores()
	{
	}
	
	private void OnFacebookScoresReceived(object response)
	{
		string responseText = response as string;
		DebugMuffin.LogBari("Score received: " + responseText);
	}
	
	private void OnRequestFailed(string msg)
	{
		DebugMuffin.LogBari("Request failed: " + msg);
	}
	
	private void OnPlayerAuthenticated()
	{
		RetrieveFriendScores();
	}
	
	private void OnScoresReceived( System.Collections.Generic.List<GameCenterScore> scores)
	{
		Dictionary<string,int> scoresLevel = new Dictionary<string, int>();
		// 10 is the fallback when the first score's category matches none of the nine IDs.
		int index = 10;
		if(scores.Count > 0)
		{
			//Find out which level we are talking about
			for(int lev=0;lev<9;lev++)
			{
				// The whole batch is assumed to belong to one leaderboard, and that leaderboard is
				// identified from the first entry.
				if(scores[0].category==Achievements.LeaderboardIDForLevel(lev + 2,false))
				{
					index=lev;
					break;
				}
			}
			
			foreach(GameCenterScore score in scores)
			{
				if(score.category==Achievements.LeaderboardIDForLevel(index + 2,false))
				{
					// Keyed by player alias, with the score truncated to int.
					scoresLevel.Add(score.alias,(int)(score.value));
				}
				else
				{
					Debug.LogError("ERRORRRRRRRR: wrong leaderboard ID");
				}
			}
			if(scoresLevel.Count > 0)
			{
				// A newer batch for the same index replaces the previous one.
				if(friendsScores.ContainsKey(index))
				{
					friendsScores.Remove(index);
				}
				friendsScores.Add(index,scoresLevel);
				// Index 8 is also copied into the global arrays. A Dictionary's Keys and Values
				// enumerate in the same order, so names[i] pairs with scores[i].
				if(index==8)
				{
					GeneralPurposeVariables.beanstalkFriendNames = new String[scoresLevel.Count];
					GeneralPurposeVariables.beanstalkFriendScores = new int[scoresLevel.Count];
					scoresLevel.Keys.CopyTo(GeneralPurposeVariables.beanstalkFriendNames,0);
					scoresLevel.Values.CopyTo(GeneralPurposeVariables.beanstalkFriendScores,0);
				}
			}   
		}
	}
	
	#endregion
	
	
	void ShowLoadingScreen (int levelToLoad)
	{
		SetMouseCursorActive (false);
		// A level with friends' scores loads behind the screen that shows them (a tip covers them).
		if (friendsScores.ContainsKey (levelToLoad)) {
			// The loadingScreen field is reassigned here, so later calls keep using the friends
			// screen.
			loadingScreen = loadingScreenFriends;
			loadingScreen.ShowScores (friendsScores [levelToLoad]);
		}
		// The feed position is chosen only in single player; every multiplayer mode uses the plain
		// position.
		if (PrefsWriter.PlayMode == PlayMode.SinglePlayer) {
			ShowGameFeed (true);
			if (OpenFeintController.GameFeedVisible) {
				
				loadingScreen.transform.position = loadingScreenPosOpenfeint.position;
				loadingScreen.transform.localScale = loadingScreenPosOpenfeint.localScale;			
			} else {
				loadingScreen.transform.position = loadingScreenPos.position;
				loadingScreen.transform.localScale = loadingScreenPos.localScale;				
			}
		} else {
			loadingScreen.transform.position = loadingScreenPos.position;
			loadingScreen.transform.localScale = loadingScreenPos.localScale;				
		}
		// Random.value lies in [0,1]. With level 2 unlocked, r < 0.45 shows monster stats, r >
		// 0.55 shows player stats, and 0.45–0.55 shows a tip. Otherwise the bands are r < 0.05, r
		// > 0.95, and everything else is a tip.
		float probabilityToShowTipLevel = UnityEngine.Random.value;
		loadingScreen.Show ();
		float playerStatsProbability=0.33f;
		float monsterStatsProbability=0.33f;
		if (PrefsWriter.GetValueCSPM<bool> ("LevelUnlocked" + 2, false)) {
			playerStatsProbability=0.45f;
			monsterStatsProbability = 0.45f;
		}
		else
		{
			playerStatsProbability = 0.05f;
			monsterStatsProbability = 0.05f;
		}
		// The pref named "5" is used as stored, as an int defaulting to 0.
		int playCount = PrefsWriter.GetValue<int> ("5", 0);

		// Branches are checked in order. Fixed multiplayer and level-6 tips take priority over the
		// random stats and tips.
		if ((PrefsWriter.PlayMode == PlayMode.MultiplayerVSLocal || PrefsWriter.PlayMode == PlayMode.MultiplayerVSOnline) && levelToLoad == 8) {
			loadingScreen.ShowTip (Language.Instance.GetText("MULTIPLAYER_TIP_BEANSTALK"));
		} else if (playCount < 5 && PrefsWriter.PlayMode == PlayMode.MultiplayerVSLocal && levelToLoad != 8) {
			loadingScreen.ShowTip (Language.Instance.GetText("MULTIPLAYER_LOADING_OBJECTIVE_VERSUS_LOCAL"));
		}else if (playCount < 5 && PrefsWriter.PlayMode == PlayMode.MultiplayerVSOnline && levelToLoad != 8) {
			loadingScreen.ShowTip (Language.Instance.GetText("MULTIPLAYER_LOADING_OBJECTIVE_VERSUS_ONLINE"));
		}else if (PrefsWriter.GetValue<int> (Prefs.SANTA_S_IN_A_HURRY,0) < 3 && levelToLoad == 6) {
			// The counter rises each time this tip is shown, so level 6 shows it only on its first
			// three loads.
			PrefsWriter.SetValue<int>(Prefs.SANTA_S_IN_A_HURRY, PrefsWriter.GetValue<int> (Prefs.SANTA_S_IN_A_HURRY,0)+1);
			loadingScreen.ShowTip (Language.Instance.GetText ("SANTA_S_IN_A_HURRY"));
		} else if (probabilityToShowTipLevel < monsterStatsProbability) {
			if (!ShowMonsterStats ()) {
				// When no stats are available, the method falls back to one of the random tips
				// LOADING_TIP_0 to LOADING_TIP_5, since the int Random.Range excludes its upper
				// bound.
				loadingScreen.ShowTip (Language.Instance.GetText ("LOADING_TIP_" + UnityEngine.Random.Range (0, 6)));
			}
		} else if (probabilityToShowTipLevel > 1 - playerStatsProbability) {
			if (!ShowPlayerStats ()) {
				loadingScreen.ShowTip (Language.Instance.GetText ("LOADING_TIP_" + UnityEngine.Random.Range (0, 6)));
			}
		} else {
			loadingScreen.ShowTip (Language.Instance.GetText ("LOADING_TIP_" + UnityEngine.Random.Range (0, 6)));
		}
	}
	
	private bool ShowPlayerStats ()
	{
		List<int> unlockedCharacters = GetUnlockedCharacter ();
		if (unlockedCharacters.Count > 0) {
			// Picks a random index into the unlocked list, then reads that character's three
			// counters, keyed by the enum's name.
			int aRand = UnityEngine.Random.Range (0,unlockedCharacters.Count);
			int aRandCharacter=unlockedCharacters[aRand];
				int amountOfTimesUsed = PrefsWriter.GetValueCSPM<int> ("UserUsed_" + (PlayerType.CharacterType)aRandCharacter, 0);
				int amountOfTimesDieOnStart = PrefsWriter.GetValueCSPM<int> ("KillerOnTheRoad_" + (PlayerType.CharacterType)aRandCharacter, 0);
				int amountOfTimesDieOnEnd = PrefsWriter.GetValueCSPM<int> ("deadManWalking_" + (PlayerType.CharacterType)aRandCharacter, 0);
	loadingScreen.ShowCharacterStats ((PlayerType.CharacterType)aRandCharacter, amountOfTimesUsed, amountOfTimesDieOnStart, amountOfTimesDieOnEnd);
			return true;
		}
		return false;
	}
	
	private List<int> GetUnlockedCharacter()
	{
		List<int> unlockedCharacters = new List<int> ();
		// Checks the first 16 names in GConst.CHARACTER_NAMES and returns the indices of those
		// unlocked; the list is empty when none are.
		for(int i=0;i<16;i++)
		{
			if(PrefsWriter.GetValueCSPM<bool> ("CharacterUnlocked" + GConst.CHARACTER_NAMES [i], false))
			{
				unlockedCharacters.Add(i);
			}
		}
		return unlockedCharacters;
	}
	private bool ShowMonsterStats ()
	{
		int lastUnlockedMonster = GetLastUnlockedMonster ();
		if (lastUnlockedMonster != -1) {
			
			// The upper bound is exclusive, so any monster from 0 up to and including the last
			// unlocked one can be picked.
			int aRandomToShow = UnityEngine.Random.Range (0, lastUnlockedMonster + 1);
			
			int gemsSpentOwnedIt = PrefsWriter.GetValueCSPM<int> ("OwnedIt_" + (MonsterType)aRandomToShow, 0);
			int timesKilled = PrefsWriter.GetValueCSPM<int> ("KilledBy_" + (MonsterType)aRandomToShow, 0);
			int timesAngry = PrefsWriter.GetValueCSPM<int> ("DyingWithAnger_" + (MonsterType)aRandomToShow, 0);
			loadingScreen.ShowMonsterStats ((MonsterType)aRandomToShow, timesKilled, timesAngry, gemsSpentOwnedIt);
			return true;
		}
		return false;
	}
	
	private int GetLastUnlockedMonster ()
	{
		int totalMonsters = 0;
		// Walks down from level 8 and sums the monster counts of locked levels until it reaches
		// the highest unlocked one. Example: if 8 and 7 are locked with counts totalling 4, the
		// result is 12 − 4 = 8. A total of 12 or more returns −1, meaning no monster stats.
		for (int i=8; i>0; i--) {
			if (!PrefsWriter.GetValueCSPM<bool> ("LevelUnlocked" + i.ToString (), false)) {
				totalMonsters += GConst.TIP_MONSTER_COUNT_ON_LEVELS [i - 1];
			} else {
				break;
			}
		}
		if (totalMonsters >= 12) {
			return -1;
		}
		return (12 - totalMonsters);
	}
	//Manual wifi connection method
	void OnButtonManualConnectClicked (object sender, System.EventArgs eventArgs)
	{
		
		// Shows the manual-IP panel (the parent) and hides only the button that opened it.
		buttonManualConnect.transform.parent.gameObject.SetActiveRecursively (true);
		buttonManualConnect.gameObject.SetActiveRecursively (false);
	}
	
	void OnButtonManualConnectEstablishConnectionClicked (object sender, System.EventArgs eventArgs)
	{
		
		// Only text that passes IsValidIP is used to connect; anything else shows a 2-second
		// error.
		if (textFieldIp.Text.IsValidIP ()) {
			textMeshNetworkRelatedMessages.DisplayTextMessage (this, 3.9f, Language.Instance.GetText ("CONNECTING_TO_SERVER"));
			ConnectToIP (textFieldIp.Text);
		} else {
			textMeshNetworkRelatedMessages.DisplayTextMessage (this, 2f, Language.Instance.GetText ("INVALID_IP"));
		}
	}
	//Level list change method
	void OnLevelScrollListSelectedItemChanged (object sender, System.EventArgs eventArgs)
	{
		LevelScrollListitem aSender = (LevelScrollListitem)sender;
		
		// The last list item never offers a force unlock. Other items offer it only while locked,
		// and only if that button exists.
		if (aSender.Index == levelSelectScrollList.Count - 1) {
			if (buttonForceUnlockLevel) {
				buttonForceUnlockLevel.gameObject.SetActiveRecursively (false);
			}
		} else if (!IsLevelUnlocked (aSender.Index, true)) {
			if (buttonForceUnlockLevel) {
				buttonForceUnlockLevel.gameObject.SetActiveRecursively (true);
			}
		} else if (buttonForceUnlockLevel) {
			buttonForceUnlockLevel.gameObject.SetActiveRecursively (false);
		}
		LvlScrollListItemChanged (aSender, buttonPlayLevelSelect, buttonGCFindMatch, textMeshLevelInfo, textMeshLevelName, levelSelectScrollList, true);
	}
	//Wifi server connected methods
	void OnServerCreated (object useLocalPrefs, System.EventArgs eventArgs)
	{
		
		
		ShowLocalMultiplayerMenu (false);
		iTween.StopByName (knightRed, "knightRedTween");
		knightRed.MoveTo (knightRedPosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "knightRedTween");
		iTween.StopByName (knightRed, "knightRedScaleTween");
		knightRed.ScaleTo (knightRedPosOutside.lossyScale, 0.5f, 0f, EaseType.easeOutExpo, "knightRedScaleTween");
		iTween.StopByName (muffinLarge, "muffinLargeTween");
		muffinLarge.MoveTo (muffinPosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "muffinLargeTween");
		iTween.StopByName (knightBlue, "knightBlueTween");
		knightBlue.MoveTo (knightBluePosOutside.position, 0.5f, 0f, EaseType.easeOutExpo, "knightBlueTween");
		// The sender parameter carries a boxed bool, which is unboxed here; any other type throws.
		ShowLevelSelectMenuWL (true, (bool)useLocalPrefs);
		levelSelectScrollListWL.touchScroll = true;
	}
	
	void OnSuccessfullyConnectedToServer ()
	{
		SetHostButtonsEnabled(true);
		ShowWifiLobby (false);
		ShowLevelSelectMenuWL (true, false);
		// The client sees the host's level list but cannot press play or scroll by touch.
		buttonPlayLevelSelectWL.gameObject.SetActiveRecursively (false);
		levelSelectScrollListWL.touchScroll = false;
		StartCoroutine (ScrollRemote ());
	}
	
	void OnConnectionToServerTimedOut (object sender, System.EventArgs eventArgs)
	{
		textMeshNetworkRelatedMessages.DisplayTextMessage (this, 2f, Language.Instance.GetText ("CANNOT_CONNECT_TO_SERVER"));
		// Re-enables the host buttons that OnButtonHostClicked disabled.
		SetHostButtonsEnabled(true);
	}
	
	void OnFailedToCreateServer (object sender, System.EventArgs eventArgs)
	{
		textMeshNetworkRelatedMessages.DisplayTextMessage (this, 2f, Language.Instance.GetText ("UNABLE_TO_CREATE_SERVER"));
	}
	
	void OnDisconnectedFromServerTooManyPlayers (object sender, System.EventArgs eventArgs)
	{
		textMeshNetworkRelatedMessages.DisplayTextMessage (this, 3f, Language.Instance.GetText ("SERVER_FULL"));
	}
	
	public void IntruderAlert ()
	{
		DebugMuffin.LogBari ("UnAuthorized user detected");
		// The handler is added on each call, so repeated alerts add extra subscriptions. A click
		// or the three-second timer both end in the same open-page-and-quit sequence.
		UnauthorizedUserMsg.clicked += OnUnauthorizedUserMsgClicked;
		StartCoroutine ("ShutdownTimer");
		UnauthorizedUserMsg.gameObject.SetActiveRecursively (true);
	}
	
	void OnUnauthorizedUserMsgClicked (object sender, EventArgs eventArgs)
	{
		Application.OpenURL ("http://www.studio.example/faq/");
		ConditionalCompile.ResetScreenTimeout ();
		Application.Quit ();
	}
	
	
	IEnumerator ShutdownTimer ()
	{
		float T = 3f;
		// Counts down by the frame's deltaTime, yielding once per frame.
		while (T > 0) {
			T -= Time.deltaTime;
			yield return null;	
		}
		Application.OpenURL ("http://www.studio.example/faq/");
		ConditionalCompile.ResetScreenTimeout ();
		Application.Quit ();
	}
	 
	void OnServerInitialized ()
	{
		serverInitialized = true;
		// The host records itself as player 0 with its device name, prestige pref and version 8.
		PrefsWriter.SetPlayerIDAndName (0, ConditionalCompile.DeviceName, PrefsWriter.GetValue<bool> ("PrestigeMode", false), 8);
	}
	
	
	
	//Wifi connection-disconection methods
	void OnPlayerDisconnected (NetworkPlayer player)
	{
		
		textServerIP.gameObject.SetActiveRecursively (true);
		// The departed player's buffered RPCs and network objects are removed before the count is
		// checked.
		Network.RemoveRPCs (player);
		
		Network.DestroyPlayerObjects (player);
		
		// When the count equals the maximum, announcing restarts and the disconnect message uses
		// the player-info entry at that count.
		if (Network.connections.Length == maxNetworkPlayers) {
			lanBroadcastService.StartAnnounceBroadCasting ();
			string aPlayerName = PrefsWriter.networkPlayersInfo [Network.connections.Length].serverName;
			textMeshNetworkRelatedMessages.DisplayTextMessage (this, 3f, aPlayerName + " - " + Language.Instance.GetText ("CLIENT_DISCONNECTED"));
		}
		textMeshMultiplayerStatus.SetText ("WAITING_FOR_CLIENT", true);
	}

	void OnPlayerConnected (NetworkPlayer player)
	{
		
		
		if (Network.isServer) {
			// Over capacity, only the new player is told to disconnect. At exactly capacity,
			// announcing stops and the IP label is hidden.
			if (Network.connections.Length > maxNetworkPlayers) {
				netView.RPC ("DisconnectFromServerRPC", player);
			} else {
				if (Network.connections.Length == maxNetworkPlayers) {
					lanBroadcastService.StopBroadCasting ();
					textServerIP.gameObject.SetActiveRecursively (false);
				}
                // The host sends its level flags before its identity. That identity is "name^8",
                // which the client splits in SendServerDataToClientRPC.
                SendLevelStatusesToPeer();                
				string aPlayerName = ConditionalCompile.DeviceName + "^" + 8;
				bool prestigeMode=PrefsWriter.GetValue<bool> ("PrestigeMode", false);
				netView.RPC ("SendServerDataToClientRPC", player, aPlayerName, Network.connections.Length, Network.player.ipAddress, prestigeMode);
				// Sent to all clients, so they align their lists to the host's current scroll
				// position.
				netView.RPC ("ScrollListIndexChangedRPC", RPCMode.Others, levelSelectScrollListWL.ScrollPosition);
				
			}
		}
	}
	
	void OnServerFound (string serverIP, string message)
	{
		bool wasAlreadyFound = false;
		// Hosts are deduplicated by IP. A repeat announcement replaces the stored info in place,
		// so list order is kept; new hosts are appended.
		for (int i=0; i<hostInfoMessagesReceived.Count; i++) {
			if (hostInfoMessagesReceived [i].serverIP.Equals (serverIP)) {
				wasAlreadyFound = true;
				hostInfoMessagesReceived [i] = GetHostInfo (message, serverIP);
				break;
			}
		}
		if (!wasAlreadyFound) {
			hostInfoMessagesReceived.Add (GetHostInfo (message, serverIP));
		}
	}
	[RPC]
	public void DisconnectFromServerRPC ()
	{
		// Acts only while connected: it disconnects and shows the server-full message.
		if (Network.peerType != NetworkPeerType.Disconnected) {
			MultiplayerDisconnect ();
			OnDisconnectedFromServerTooManyPlayers (this, null);
		} else {
			DebugMuffin.LogError ("should not receive this RPC unless one is connected... wtf ?");
		}
	}
	
	//PopUp methods
	public virtual void OnPopUpHideClicked (object sender, System.EventArgs args)
	{
		
		popUpWindow.gameObject.SetActiveRecursively (false);
		// If this popup closes while the Wi-Fi level select is open, announcing stops and the
		// player returns to the local multiplayer menu.
		if (buttonBackLevelSelectWL.gameObject.active) {
			lanBroadcastService.StopBroadCasting ();
			ShowLevelSelectMenuWL (false, false);
			ShowLocalMultiplayerMenu (true);
		}
	}
	
	public void OnPopUpRestoreTransactionsHideClicked (object sender, System.EventArgs args)
	{
		ShowMainMenu (true, false);
		popUpWindow.gameObject.SetActiveRecursively (false);
	}
	
	void ShowMultiplayerIncompatibleVersions (bool serverShouldUpgrade, string deviceName)
	{
		popUpWindow.SetBackGroundButtonAction (OnPopUpHideClicked);
		popUpWindow.SetTitle (Language.Instance.GetText ("INCOMPATIBLE_MULTIPLAYER_VERSION"));
		if (serverShouldUpgrade) {
			// Builds the message by joining localized text with the device name, without added
			// spaces.
			popUpWindow.SetMessage (Language.Instance.GetText ("SERVER") + deviceName + Language.Instance.GetText ("SHOULD_UPGRADE_TO_LATEST_VERSION"));
		} else {
			popUpWindow.SetMessage (Language.Instance.GetText ("CLIENT") + deviceName + Language.Instance.GetText ("SHOULD_UPGRADE_TO_LATEST_VERSION"));
		}
		popUpWindow.gameObject.SetActiveRecursively (true);
	}
	
	[RPC]
	public void SendServerDataToClientRPC (string serverName, int aConnectionOrderIndex, string serverIP, bool aPrestigeMode)
	{
		string cleanedServerName;int serverVersion;
		// Runs on the client. It records the host as player 0 with the version parsed from the
		// "name^version" string, but keeps the unsplit string in serverConnectedToInfo.
		ExtractNameAndVersionNumber (serverName, out cleanedServerName, out serverVersion);
		PrefsWriter.SetPlayerIDAndName (0, cleanedServerName, aPrestigeMode, serverVersion);
		serverConnectedToInfo.serverName = serverName;
		PrefsWriter.SetValue<int> ("ConnectionIndex", aConnectionOrderIndex);
		serverConnectedToInfo.notSet = false;
		PrefsWriter.SetValue<string> ("PR_LastUsedIp", serverIP);
		// Sends this client's level flags back, then announces its own name, version and
		// connection index to all peers, itself included.
		SendLevelStatusesToPeer ();
		netView.RPC ("TellEveryonePlayerInfoRPC", RPCMode.All, aConnectionOrderIndex, ConditionalCompile.DeviceName + "^" + 8, PrefsWriter.GetValue<bool> ("PrestigeMode", false));
		
	}

    void SendLevelStatusesToPeerGC(string levelStatuses)
	{
		TestGCWithRPC.Instance.SendMessageToAllPeersWithString ("UpdateRemoteLevelStatusGC", levelStatuses, false);
	}
	string GetLevelStatuses()
	{		
		StringBuilder aStringBuilder = new StringBuilder (string.Empty);
		for (int i = 0; i < 9; i++) {
			// Builds nine 0/1 flags for levels 0–8, each followed by a comma. In demo mode only
			// levels 0–2 can be 1. Example: levels 0 and 1 unlocked gives "1,1,0,0,0,0,0,0,0" once
			// the trailing comma is removed.
			aStringBuilder.Append (PrefsWriter.GetValueCSPM<bool> ("LevelUnlocked" + i, false) && (GConst.DemoModeLevels == false || i < 3) ? 1 : 0);
			aStringBuilder.Append (",");
		}
		
		if(aStringBuilder.Length>1)
		{
			aStringBuilder.Remove(aStringBuilder.Length-1,1);//remove last comma
		}
		return aStringBuilder.ToString ();
	}

	public void UpdateRemoteLevelStatusGC(string data)
	{        
		string[] paramsArray = StringUtils.GetStringParamsFromString(data);
		for (int i = 0; i < paramsArray.Length; i++)
		{
			// Position i maps back to "LevelUnlocked" + i, the reverse of GetLevelStatuses;
			// int.Parse throws on a non-numeric field.
			UpdateRemoteLevelStatusRPC("LevelUnlocked" + i, int.Parse(paramsArray[i]));
		}
		levelsReceivedFromPeer = true;
        
		// Acknowledges receipt. The peer's UpdateRemoteLevelStatusAckGC then sets
		// levelsReceivedFromPeerAck, so each side knows both transfers happened.
		TestGCWithRPC.Instance.SendMessageToAllPeersWithString("UpdateRemoteLevelStatusAckGC", string.Empty, false);
	}
	
	public void UpdateRemoteLevelStatusAckGC(string data)
	{        
		levelsReceivedFromPeerAck = true;
	}

}
