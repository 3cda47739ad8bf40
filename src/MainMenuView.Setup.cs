/*
 * Sets up the main menu MonoBehaviour in Unity's two start-up stages. Awake removes buttons a
 * given build does not use, fills the object pools for character slots, player modes and host
 * buttons, applies the saved or billing-provided audio settings, and subscribes almost every
 * button and scroll list to its handler. Start, which Unity runs after Awake, syncs cloud prefs,
 * sets the check marks, hooks the store and Game Center events, and chooses the first menu from
 * flags a previous scene left in GeneralPurposeVariables. The check-mark renderers must be fetched
 * before any check mark is set, and Awake does this early. The small handlers below switch between
 * submenus, and a coroutine eases the Game Center level list toward receivedScrollPos.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using P31RestKit;
using JsonFx.Json;

#pragma warning disable 0618 // disable the 'this function is obsolete' warning

public partial class MainMenuView : MonoBehaviour
{
    private void Awake()
    {
		
        Language.Instance.onFinishedUpdatingTexts += OnFinishedUpdatingTexts;
		
		//make core changes
        GeneralPurposeVariables.CanReceiveCloudUpdates = false;
        GeneralPurposeVariables.ReceivedUpdatesFromICloud = false;
        
        //register language listeners
        GConst.AddLanguageListeners(this);

        FacebookConnector.Instance.init();

        // The two buttons are removed only for third-party store builds that use neither Amazon
        // IAP nor the Chinese LmMob store. Destroy takes effect at the end of the frame, so the
        // null checks later in Awake still see these buttons and still subscribe their handlers;
        // those subscriptions go away with the objects.
        if (GConst.Use3rdPartyAppStores)
        {
            if (!GConst.UseAmazonIAP)
            {
                if (!GConst.UseChineseLmMob)
                {
                    if (buttonForceUnlockLevel)
                    {
                        Destroy(buttonForceUnlockLevel.gameObject);
                    }
                    if (buttonBuyMorePoints)
                    {
                        Destroy(buttonBuyMorePoints.gameObject);
                    }
                }
            }
        }
        // The apps button survives only in builds with UseTheAppsInKoreanBuild set.
        if (!GConst.UseTheAppsInKoreanBuild)
        {
            if (buttonTheApps)
            {
                Destroy(buttonTheApps.gameObject);
            }
        }
        // Only a Korean demo build keeps the top-left options button: it drops the regular options
        // button instead and shifts Quit up by 100 units to fill the gap. Every other build, the
        // full Korean one too, drops the top-left button and keeps the regular one.
        if (!GConst.KoreanOnlyBuild)
        {
            if (buttonOptionsTopLeft)
            {
                Destroy(buttonOptionsTopLeft.gameObject);
            }
        }
        else if (GConst.DemoBuild)
        {
            // Neither buttonOptions nor buttonQuit is null-checked here, so a Korean demo scene
            // must assign both. buttonOptions is still subscribed further down because the Destroy
            // is deferred.
            Destroy(buttonOptions.gameObject);
            buttonQuit.transform.Translate(0, 100, 0);
        }
        else
        {
            // This path runs for the full Korean build and has no null check, so that scene must
            // assign buttonOptionsTopLeft.
            Destroy(buttonOptionsTopLeft.gameObject);
        }

        otherEnteredMainMenu = false;

        // Asks Unity to aim for 60 frames per second.
        Application.targetFrameRate = 60;

        friendsScores = new Dictionary<int, Dictionary<string, int>>();

        // The pools are built from the scene's pool objects, and their Items are iterated below
        // for event wiring and slot texts.
        characterSlots = new ObjectPool<Button>(characterSlotsPool);
        hostArray = new ObjectPool<HostButton>(hostButtonsPool);

        ConditionalCompile.CheckSecurity();

        // timeScale is global and survives scene loads. A zero left by a paused game scene would
        // otherwise freeze Time.deltaTime, which ScrollListCR and the tweens rely on.
        Time.timeScale = 1;

        // Must run before any SetCheckMarkEnabled call; it reads child 0 of every toggle button,
        // so the sound, music and voice toggles must be assigned in the scene (the game-feed,
        // joystick and bluetooth toggles are optional).
        GetCheckMarkReferences();


        ConditionalCompile.SetScreenOrientation(false);

        foreach (Button b in characterSlots.Items)
        {
            b.clicked += OnCharacterSlotPressed;
        }

        playerModes = new ObjectPool<Button>(playerModesPool);

        foreach (Button b in playerModes.Items)
        {
            b.clicked += OnPlayerModePressed;
        }

        // The five buy-points buttons have no null checks, so every scene must assign them.
        buttonBuyPoints5.clicked += OnButtonBuyPoints5Pressed;
        buttonBuyPoints15.clicked += OnButtonBuyPoints15Pressed;
        buttonBuyPoints25.clicked += OnButtonBuyPoints25Pressed;
        buttonBuyPoints50.clicked += OnButtonBuyPoints50Pressed;
        buttonBuyPoints100.clicked += OnButtonBuyPoints100Pressed;


        if (buttonForceUnlockLevel)
            buttonForceUnlockLevel.clicked += OnButtonForceUnlockPressed;
        if (buttonMoreGamesChinaMobile)
            buttonMoreGamesChinaMobile.clicked += OnButtonMoreGamesChinaMobilePressed;

        if (buttonBuyMorePoints)
            buttonBuyMorePoints.clicked += OnButtonBuyPointsPressed;

        // initialise sound and all that
        if (!GConst.ChinaMobile)
        {
            // With no saved value, each audio channel defaults to on.
            AudioUtils.SfxOn = PrefsWriter.GetValue<bool>("SoundOn", true);
            MusicManager.MusicOn = PrefsWriter.GetValue<bool>("MusicOn", true);
            VoiceManager.VfxOn = PrefsWriter.GetValue<bool>("VoiceFxOn", true);
        }
        else // china mobile
        {
            DebugMuffin.LogBari("Billing initialize Start");
            // The China Mobile branch takes one setting from the billing SDK and applies it to all
            // three channels: sound effects, music and voice.
            CmBillingAndroid.Instance.InitializeApp("松饼骑士", "示例游戏公司", "000-00000000");
            DebugMuffin.LogBari("Billing initialize End");
            bool MusicEnabled = CmBillingAndroid.Instance.IsMusicEnabled();
            DebugMuffin.LogBari("Sound Set");
            AudioUtils.SfxOn = MusicEnabled;
            MusicManager.MusicOn = MusicEnabled;
            VoiceManager.VfxOn = MusicEnabled;

            // Set PrefsWriter Also, since it is the data used in SetCheckMarkEnabled ...
            PrefsWriter.SetValue<bool>("SoundOn", MusicEnabled);
            PrefsWriter.SetValue<bool>("MusicOn", MusicEnabled);
            PrefsWriter.SetValue<bool>("VoiceFxOn", MusicEnabled);
        }

        // In the default branch these lines repeat the reads just made. In the China Mobile branch
        // they read back the values just written.
        MusicManager.MusicOn = PrefsWriter.GetValue<bool>("MusicOn", true);
        VoiceManager.VfxOn = PrefsWriter.GetValue<bool>("VoiceFxOn", true);

        if (buttonGameFeedToggle)
        {
        	// Only the game-feed and bluetooth check marks are set in Awake. The sound, music,
        	// voice and joystick marks are set in Start.
        	SetCheckMarkEnabled(checkmarkGameFeed, GameFeedActive());
        }

        if (buttonBluetoothToggle)
        {
            // Bluetooth arcade mode defaults to off when it has never been saved.
            SetCheckMarkEnabled(checkmarkBluetoothArcade, PrefsWriter.GetValue<bool>("BluetoothArcadeOn", false));
        }

        Achievements.SocialNetworkInitialize();
        
        GeneralPurposeVariables.OtherPlayerFinishedLoading = false;
        
        buttonSinglePlayer.clicked += OnButtonSinglePlayerClicked;

        // When the optional Android anchor is assigned, the logo takes both its position and its
        // scale.
        if( logoPositionAndroid )
        {
            logoMuffinKnight.position = logoPositionAndroid.position;
            logoMuffinKnight.localScale = logoPositionAndroid.localScale;
        }

        if( buttonPurchaseFinish )
        {
            buttonPurchaseFinish.clicked += OnButtonPurchaseFinishClicked;
        }
        
        if( buttonBackFromBuyPointsMenu )
        {
            buttonBackFromBuyPointsMenu.clicked += OnButtonBackFromBuyPointsMenuPressed;
        }
        
        // languageButtons has no null check and must be assigned, though it may be empty. The back
        // button from the language picker uses the same OnButtonLanguageClicked handler.
        foreach( LanguageButton lb in languageButtons )
        {
            lb.clicked += OnButtonLanguageClicked;
        }
        
        if( buttonBackLanguages )
        {
            buttonBackLanguages.clicked += OnButtonLanguageClicked;
        }

        if( buttonLanguage )
        {
            buttonLanguage.clicked += OnButtonLanguagePickerPressed;
        }
        
        // those are variable to allow newer scenes of MainMenuView to work with some older UI variants
        // for old android version, and for slading menu, you want 1 button to be present in the extra area of sliding menu
        buttonOptionsTopRight.clicked += OnButtonOptionsClicked;
        // Up to four options buttons share OnButtonOptionsClicked, so any of them opens the same
        // menu.
        buttonOptions.clicked += OnButtonOptionsClicked;
        
        if( buttonOptionsLowerRight  )
        {
            buttonOptionsLowerRight.clicked += OnButtonOptionsClicked;
        }
        
        if( buttonOptionsTopLeft )
        {
            buttonOptionsTopLeft.clicked += OnButtonOptionsClicked;
        }
        
        
        if( buttonMultiplayer )
        {
            buttonMultiplayer.clicked += OnButtonMultiplayerClicked;
        }
        
        if( buttonMultiplayerLocal )
        {
            buttonMultiplayerLocal.clicked += ShowMultiplayerLocalModeMenu;
        }
        
        if( buttonMultiplayerOnline )
        {
            buttonMultiplayerOnline.clicked += ShowMultiplayerOnlineModeMenu;
        }
        
        if( buttonLocalVersus )
        {
            buttonLocalVersus.clicked += OnButtonLocalVersusClicked;
        }
        
        if( buttonLocalCoop )
        {
            buttonLocalCoop.clicked += OnButtonLocalCoopClicked;
        }
        
        if( buttonBackLocalModeMenu )
        {
            buttonBackLocalModeMenu.clicked += OnButtonBackLocalModeMenuClicked;
        }
        
        if( buttonOnlineVersus )
        {
            buttonOnlineVersus.clicked += OnButtonOnlineVersusClicked;
        }
        
        if( buttonOnlineCoop )
        {
            buttonOnlineCoop.clicked += OnButtonOnlineCoopClicked;
        }
        
        if( buttonBackOnlineModeMenu )
        {
            buttonBackOnlineModeMenu.clicked += OnButtonBackOnlineModeMenuClicked;
        }
        
        if( buttonOtherPlayerLevel )
        {
            buttonOtherPlayerLevel.clicked += OnButtonOtherPlayerLevelClicked;
        }
        
        // social native integration
        if( buttonGameCenter )
        {
            buttonGameCenter.clicked += OnButtonGameCenterClicked;
        }
        
        if( buttonAchievements )
        {
            buttonAchievements.clicked += OnButtonAchievementsClicked;
        }
        
        if( buttonLeaderboards )
        {
            buttonLeaderboards.clicked += OnButtonLeaderboardsClicked;
        }
        
        if( buttonOpenfeint )
        {
            // The Openfeint button is hidden and gets no handler. SetActiveRecursively is marked
            // obsolete, which is why warning 0618 is disabled at the top of the file.
            buttonOpenfeint.gameObject.SetActiveRecursively(false);
        }
        
        if( buttonNearMe )
        {
            buttonNearMe.clicked += OnButtonNearMeClicked;
        }

        if (buttonTheApps)
        {
            buttonTheApps.clicked += OnButtonTheAppsClicked;
        }
        
        // end social
        buttonBackOptions.clicked += OnButtonBackOptionsClicked;
        
        buttonMusicToggle.clicked += OnButtonMusicTogglePressed;
        
        if( buttonRestorePurchases )
        {
            buttonRestorePurchases.clicked += OnButtonRestorePurchasesClicked;
        }
        
        // buttonVfxToggle controls the voice channel, not sound effects.
        buttonVfxToggle.clicked += OnbuttonVoiceFXTogglePressed;

        if( buttonGameFeedToggle )
        {
            buttonGameFeedToggle.clicked += OnbuttonGameFeedTogglePressed;
        }

        if( buttonBluetoothToggle )
        {
            buttonBluetoothToggle.clicked += OnButtonBluetoothTogglePressed;
        }
        
        if( buttonJoystickUpToggle )
        {
            // The standard and Mac joystick toggles share one handler and one pref key,
            // JoystickUpJumps.
            buttonJoystickUpToggle.clicked += OnButtonJoystickUpTogglePressed;
        }     
        
        if( buttonJoystickUpToggleMac )
        {
            buttonJoystickUpToggleMac.clicked += OnButtonJoystickUpTogglePressed;
        }

        if ( buttonBluetoothHelp )
        {
            buttonBluetoothHelp.clicked += OnButtonBluetoothHelpPressed;
        }

        if (buttonBluetoothHelpBack)
        {
            buttonBluetoothHelpBack.clicked += OnButtonBluetoothHelpBackPressed;
        }

        buttonSoundToggle.clicked += OnButtonSoundTogglePressed;
        
        buttonCustomizeButtonPositions.clicked += OnButtonCustomizeButtonPositionsClicked;
        buttonCredits.clicked += OnButtonCreditsClicked;
        
        buttonBackCredits.clicked += OnButtonBackCreditsClicked;
        
        if( buttonFacebook )
        {
            buttonFacebook.clicked += OnButtonFacebookClicked;
        } 
        
        if( buttonYouTube )
        {
            buttonYouTube.clicked += OnButtonYouTubeClicked;
        }
        
        if( buttonTwitter )
        {
            buttonTwitter.clicked += OnButtonTwitterClicked;
        }
        
        if( buttonQuit )
        {
            buttonQuit.clicked += OnButtonQuitClicked;
        }
        
        buttonResetButtonPositions.clicked += OnButtonResetButtonPositionsClicked;
        buttonBackButtonPositions.clicked += OnButtonBackButtonPositionsClicked;
        
        // Both Moga back buttons share OnMogaBackClicked, and both must be assigned.
        buttonBackMoga.clicked += OnMogaBackClicked;
        buttonBackMogaPro.clicked += OnMogaBackClicked;
        
        buttonPlayLevelSelect.clicked += OnButtonPlayLevelSelectClicked;
        buttonBackLevelSelect.clicked += OnButtonBackLevelSelectClicked;

        if (buttonGCFindMatch)
        { 
            buttonGCFindMatch.clicked += OnButtonGCFindMatchClicked;
        }
        // The WL level-select buttons are required. The GC ones below are optional.
        buttonPlayLevelSelectWL.clicked += OnButtonPlayLevelSelectClickedWL;
        buttonBackLevelSelectWL.clicked += OnButtonBackLevelSelectClickedWL;

        if( buttonPlayLevelSelectGC )
        {
            buttonPlayLevelSelectGC.clicked += OnButtonPlayLevelSelectClickedGC;
        }

        if( buttonBackLevelSelectGC )
        {
            buttonBackLevelSelectGC.clicked += OnButtonBackLevelSelectClickedGC;
        }
        
        //networking menu
        buttonCreateWifiServer.clicked += OnButtonCreateClicked;
        buttonBackLocalMultiplayer.clicked += OnButtonBackLocalMultiplayerClicked;
        buttonJoin.clicked += OnButtonJoinClicked;
        buttonBackMultiplayerHelp.clicked += OnButtonBackMultiplayerHelpClicked;    
        butonAboutMultiplyer.clicked += OnButtonAboutMultiplyerClicked;
        buttonBackLobby.clicked += OnButtonBackLobbyClicked;
        buttonManualConnect.clicked += OnButtonManualConnectClicked;
        buttonManualConnectEstablishConnection.clicked += OnButtonManualConnectEstablishConnectionClicked;
        // The IP field shows the last IP the player used. If none is saved, it shows this device's
        // own address from Network.player.ipAddress.
        textFieldIp.Text = PrefsWriter.GetValue<string>("PR_LastUsedIp", Network.player.ipAddress );
        // end networking menu
        
        // awesome games menu
        buttonAwesomeGames.clicked += OnButtonAwesomeGamesClicked;
        buttonBackAwesomeGames.clicked += OnButtonBackAwesomeGamesClicked;
        
        if( buttonPredators )
        {
            buttonPredators.clicked += OnButtonAwesomeGamesPredatorsClicked;
        }
        
        if( buttonSuperCrateBox )
        {
            buttonSuperCrateBox.clicked += OnButtonAwesomeGamesSuperCrateBoxClicked;
        }
        
        // buttonGB is the only awesome-games entry without a null check.
        buttonGB.clicked += OnButtonAwesomeGamesGBClicked;

        if( buttonPocketRPG )
        {
            buttonPocketRPG.clicked += OnButtonAwesomeGamesPocketRPGClicked;
        }

        if( buttonMoreGames )
        {
            buttonMoreGames.clicked += OnButtonMoreGamesClicked;
        }

        // end awesome games menu
        
        buttonBackCharacterSlots.clicked += OnButtonBackCharacterSlotsPressed;
        buttonBackPlayerModes.clicked += OnButtonBackPlayerModesPressed;
        
        buttonCharacterSlots.clicked += OnButtonCharacterSlotsPressed;
        
        // Both the normal and WL scroll lists must exist. The GC list is optional here, but
        // ScrollListCR uses it without a check.
        levelSelectScrollList.selectedItemChanged += OnLevelScrollListSelectedItemChanged;
        levelSelectScrollListWL.selectedItemChanged += OnLevelScrollListSelectedItemChangedWL;

        if( levelSelectScrollListGC )
        {
            levelSelectScrollListGC.selectedItemChanged += OnLevelScrollListSelectedItemChangedGC;
        }

        // Character slots were already subscribed to OnCharacterSlotPressed earlier in Awake; this
        // loop fills in the slot texts.
        foreach (Button b in characterSlots.Items)
        {
            SetCharacterSlotText(b);
        }

        foreach (HostButton b in hostArray.Items)
        {
            b.clicked += OnButtonHostClicked;
        }

        // The loop scans from level 9 down and stops at the first unlocked one, giving the highest
        // unlocked index. For example, with levels 0 to 4 unlocked it tests 9, 8, 7, 6 and 5, then
        // stores 4. If no level is unlocked, maxLevelUnlocked keeps its previous value.
        for (int i = 9; i >= 0; --i)
        {
            if (IsLevelUnlocked(i, true))
            { 
                maxLevelUnlocked = i;
                break; 
            }
        }
    
        // An anonymous delegate is used here, so no reference remains that could remove it later.
        // The button is subscribed in every build and must be assigned.
        buttonPurchaseFullVersionKorean.clicked +=
            delegate(object sender, EventArgs ea)
            {
                Application.OpenURL("market://details?id=com.example.muffinknight");
            };

        if (GConst.KoreanOnlyBuild)
        {
			
            // The rating sign is parented to the single-player button's grandparent, so it moves
            // and hides with that part of the menu.
            GameObject theRatingSignOnMainMenu = (GameObject)Instantiate(koreanRatingSignPrefab);
            theRatingSignOnMainMenu.transform.parent = buttonSinglePlayer.transform.parent.parent;
        }
		
		GConst.HandleRestorePurchasesAndFullVersionButtonKorean (this);
    }

    /// <summary>
    /// The main menu is hidden first, then the multiplayer tween runs, and then the online mode
    /// submenu opens.
    /// </summary>
    void ShowMultiplayerOnlineModeMenu(System.Object sender, EventArgs e)
    {
        ShowMainMenu(false, false);
        TweenMultiplayer();
        ShowOnlineModeMenu( true );
    }

    void ShowMultiplayerLocalModeMenu(System.Object sender, EventArgs e)
    {
        ShowMainMenu(false, false);
        TweenMultiplayer();
        
        // When co-op is off there is nothing to choose, so the mode submenu is skipped. The
        // handler sets versus as the play mode and forwards the same sender and arguments to the
        // local multiplayer handler.
        if( GConst.UseCoopMultiplayer == true )
            ShowLocalModeMenu( true );
        else
        {
            PrefsWriter.PlayMode = PlayMode.MultiplayerVSLocal;
            OnButtonLocalMultiplayerClicked(sender, e);
        }
    }

    /// <summary>
    /// Maps prestige modes 0 to 4 to the text keys for their titles, so 3 returns the DARK_LORD
    /// text. Any other value, negatives included, falls back to the mode 0 name.
    /// </summary>
    string GetPlayerMode(int prestigeMode)
    {
        switch (prestigeMode)
        {
            case 0: { return Language.Instance.GetText("CHARACTER_NAME_0"); }
            case 1: { return Language.Instance.GetText("PRINCE"); }
            case 2: { return Language.Instance.GetText("KING"); }
            case 3: { return Language.Instance.GetText("DARK_LORD"); }
            case 4: { return Language.Instance.GetText("EMPEROR"); }
            default: { return Language.Instance.GetText("CHARACTER_NAME_0"); }
        }
    }

    void OnButtonBackFromBuyPointsMenuPressed(System.Object sender, System.EventArgs ea)
    {
        // Going back from the buy-points menu returns to level select, not the main menu.
        ShowBuyPointsMenu(false, null);
        ShowLevelSelectMenu(true);
    }

    void OnButtonOtherPlayerLevelClicked(System.Object sender, EventArgs e)
    {
        // The coroutine is started by name, so it can be stopped by name. Stopping first keeps two
        // runs from lerping ScrollPosition against each other.
        StopCoroutine("ScrollListCR");
        StartCoroutine("ScrollListCR", receivedScrollPos);
    }

	// purchase complete
    void OnButtonPurchaseFinishClicked(System.Object sender, EventArgs e)
    {
        // The waiting timer is stopped first so it cannot report a timeout after the purchase has
        // finished.
        StopCoroutine("PurchaseWaitingTimer");
        ShowWaitingForTransaction(false);
        ShowBuyPointsMenu(false, null);
        ShowMainMenu(true, false);
    }

    public void DisconnectFromGameGC( string s )
    {
        // The loading screen is hidden, and a popup reports the disconnect. Tapping the popup
        // background calls OnLoadMainMenu to reload the menu, and the online multiplayer state is
        // reset straight away.
        loadingScreen.gameObject.SetActiveRecursively( false );
        popUpWindow.SetBackGroundButtonAction( OnLoadMainMenu );
        popUpWindow.SetTitle( string.Empty );
        popUpWindow.SetMessage( Language.Instance.GetText( "OTHER_PLAYER_HAS_DISCONNECTED" ) );
        popUpWindow.gameObject.SetActiveRecursively( true );
        
        ResetOnlineMultiplayerVariables();
    }

    public void OnLoadMainMenu( object sender, EventArgs args )
    {
        // The loading screen object is destroyed before the main menu scene is reloaded.
        Destroy( loadingScreen.gameObject );
        ApplicationTools.LoadLevelMainMenu( false );
    }
    
    
    /// <summary>
    /// The lerp factor is Time.deltaTime * 15, so at 60 fps each frame closes about a quarter of
    /// the remaining gap. After about 30 frames, roughly 0.0002 of the starting distance remains.
    /// The 0.5 second budget counts down only while the GC level-select back button is active.
    /// While that menu is hidden, the coroutine keeps yielding without moving the list.
    /// </summary>
    IEnumerator ScrollListCR(float position)
    {
        float scrollTime = 0.5f;

        while (scrollTime >= 0.0f)
        {
            if (buttonBackLevelSelectGC.gameObject.active)
            {
                levelSelectScrollListGC.ScrollPosition = Mathf.Lerp( levelSelectScrollListGC.ScrollPosition, position, Time.deltaTime * 15 );

                scrollTime -= Time.deltaTime;
            }
            yield return null;
        }
    }



    /// <summary>
    /// Saves player progress through the cloud prefs manager.
    /// </summary>
    virtual public IEnumerator SendPlayerPrefs()
    {
        // Runs as a coroutine started by name in Start. After saving it yields one frame, and it
        // is virtual so subclasses can replace the save.
        iCloudPrefsManager.SetPlayerPrefs();
        yield return null;
    }
    public void OnPhoneSlidClose( object sender, EventArgs ea )
    {
        // Both slide handlers assume Button.focusedButton is set. They deselect it when the phone
        // slides closed and reselect it when the phone slides open.
        Button.focusedButton.Selected = false;
    }
    
    public void OnPhoneSlidOpen( object sender, EventArgs ea )
    {
        Button.focusedButton.Selected = true;
    }

    bool CacheLevelsAssetBundles()
    {
        // Starts a cached download, passing 13 as the bundle version, and stores the request in
        // LoadAssetBundles.Download. It returns true when the bundle is not cached and the
        // assetLoader prefab is spawned, or when it is cached and the request has no error. It
        // returns false when the loader reference is missing or the request has an error.
        LoadAssetBundles.Download = WWW.LoadFromCacheOrDownload("http://www.muffin-assets.example/assetbundles/MKCompiledScenes_u_3_5_3.unity3d", 13);

        if (!Caching.IsVersionCached("http://www.muffin-assets.example/assetbundles/MKCompiledScenes_u_3_5_3.unity3d", 13))
        {
            if (assetLoader)
            {
                Instantiate(assetLoader);

                return true;
            }
            else
            {
                DebugMuffin.LogError("asset loader reference missing in main menu");
            }
        }
        else
        {
            if (LoadAssetBundles.Download.error != null)
            {
                print(LoadAssetBundles.Download.error);
            }
            else
            {
                AssetBundle asset = LoadAssetBundles.Download.assetBundle;

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Called when we couldn't download the bundled levels
    /// </summary>
    private void ShowLoadBundledLevelsError()
    {       
        // These popup texts are literal strings, not Language lookups, so they are not translated.
        popUpWindow.SetTitle("Error downloading extra scenes");
        popUpWindow.SetMessage("Please check internet connection");
        popUpWindow.SetBackGroundButtonAction(OnPopUpHideClicked);

        popUpWindow.gameObject.SetActiveRecursively(true);
    }

	/// <summary>
	/// Each check mark is the MeshRenderer on the toggle's first child. An optional toggle that is
	/// absent leaves its check-mark field unassigned, and SetCheckMarkEnabled is only called for
	/// toggles that passed the same check.
	/// </summary>
	void GetCheckMarkReferences () {
		
        checkmarkSoundFx = buttonSoundToggle.transform.GetChild(0).GetComponent<MeshRenderer>();
        checkmarkMusic = buttonMusicToggle.transform.GetChild(0).GetComponent<MeshRenderer>();
        checkmarkVoiceFx = buttonVfxToggle.transform.GetChild(0).GetComponent<MeshRenderer>();
        if (buttonGameFeedToggle)
            checkmarkGameFeed = buttonGameFeedToggle.transform.GetChild(0).GetComponent<MeshRenderer>();
        if (buttonJoystickUpToggle)
            checkmarkJoystickUp = buttonJoystickUpToggle.transform.GetChild(0).GetComponent<MeshRenderer>();
        if (buttonJoystickUpToggleMac)
            checkmarkJoystickUpMac = buttonJoystickUpToggleMac.transform.GetChild(0).GetComponent<MeshRenderer>();
        if (buttonBluetoothToggle)
            checkmarkBluetoothArcade = buttonBluetoothToggle.transform.GetChild(0).GetComponent<MeshRenderer>();
	}

    void Start()
    {
        // Cloud polling and synchronising run before SendPlayerPrefs starts.
        PolliCloud();
        
        if (GConst.UseNearMe)
        {
            NearMeHandler.Instance.Initialize();
        }

        iCloudPrefsManager.Synchronize();

        // first load from the server, then save..
        StopCoroutine("SendPlayerPrefs");
        StartCoroutine("SendPlayerPrefs");

        // The sliding menu's position is recorded before any tween moves it.
        slidingMenuExtrasInitialPosition = slidingMenuExtras.transform.position;

        // The joystick pref is applied to input even when neither joystick toggle exists in the
        // scene.
        InputPoller.jumpWithJoystickUp = PrefsWriter.GetValue<bool>("JoystickUpJumps", false);
        if (buttonJoystickUpToggle)
        {
            SetCheckMarkEnabled(checkmarkJoystickUp, PrefsWriter.GetValue<bool>("JoystickUpJumps", false));
        }

        if (buttonJoystickUpToggleMac)
        {
            SetCheckMarkEnabled(checkmarkJoystickUpMac, PrefsWriter.GetValue<bool>("JoystickUpJumps", false));
        }

        SetCheckMarkEnabled(checkmarkSoundFx, PrefsWriter.GetValue<bool>("SoundOn", true));
        SetCheckMarkEnabled(checkmarkMusic, PrefsWriter.GetValue<bool>("MusicOn", true));
        SetCheckMarkEnabled(checkmarkVoiceFx, PrefsWriter.GetValue<bool>("VoiceFxOn", true));

        textUnlockAllLevelsPrice = Language.Instance.GetText("UNLOCK");

        if (ConditionalCompile.IS_PLAYSTATION_PHONE)
        {
            StartCoroutine(ConditionalCompile.CheckForPhoneSlidedStatus(new EventHandler(OnPhoneSlidOpen), new EventHandler(OnPhoneSlidClose), this));
        }
        
        // Google billing is used only when the build is not Chinese-only, not a third-party store
        // build and not Amazon. The Amazon branch runs whenever UseAmazonIAP is set, even in a
        // Chinese-only build. Other third-party store builds hook neither store.
        if (!GConst.ChineseOnlyBuild && !GConst.Use3rdPartyAppStores && !GConst.UseAmazonIAP)
        {
            InitGoogleBillingWithProducts();

            //when purchases are completed
            GoogleIABManager.purchaseSucceededEvent += OnPurchaseSuccessfullAndroid;
            GoogleIABManager.purchaseFailedEvent += OnPurchaseFailedAndroid;
            GoogleIABManager.queryInventorySucceededEvent += OnQueryProductsSuccessfull;
            GoogleIABManager.consumePurchaseSucceededEvent += OnConsumeSuccessfull;
        }
        else if( GConst.UseAmazonIAP )
        {
            AmazonIAPConnector.Instance.purchaseFailedEvent += OnPurchaseFailed;
            AmazonIAPConnector.Instance.purchaseSucceededEvent += OnPurchaseSuccessfullAmazon;
            AmazonIAPConnector.Instance.restoreTransactionsFailedEvent += OnRestoreTransactionFailed;
            AmazonIAPConnector.Instance.onrestoreTransactionSuccessfulEvent += OnRestoreTransactionFinishedSuccessfull;
        }

        // The Game Center events are subscribed in every build, whatever the store.
        GameCenterMultiplayerManager.matchmakerFoundMatch += OnMatchmakerFoundMatch;
        GameCenterMultiplayerManager.matchmakerWasCancelled += OnMatchmakerCancelled;
        GameCenterMultiplayerManager.inviteRequestWasReceived += OnInviteRequestWasReceived;
        GameCenterMultiplayerManager.playerConnected += OnPlayerConnectedGC;
        GameCenterMultiplayerManager.playerDisconnected += OnPlayerDisconnectedGC;
        GameCenterManager.playerAuthenticated += OnPlayerAuthenticated;

        musicManager.StartMusic();

        lanBroadcastService = GetComponent<LanBroadcastService>();

        netView = networkView;

        // networkView is null when no NetworkView component is attached, so the group is only set
        // when one exists.
        if (netView != null)
        {
            netView.group = 5;
        }

        hostInfoMessagesReceived = new List<HostInfo>();
		
        // The flag is cleared as soon as it is read, so the next main-menu load shows the normal
        // menu. The knight and muffin tween off-screen over 0.5 seconds. The running scale tween
        // is stopped by name first, so the new one with the same name does not fight it.
        if( GeneralPurposeVariables.skipToLevelSelectMenuInMainMenu )
        {
            GeneralPurposeVariables.skipToLevelSelectMenuInMainMenu = false;
            ShowMainMenu( false, false );

            iTweenExtensions.MoveTo( knightRed, knightRedPosOutside.position, 0.5f, 0, EaseType.easeOutExpo, "knightRedTween");			
            iTweenExtensions.MoveTo( muffinLarge, muffinPosOutside.position, 0.5f, 0, EaseType.easeOutExpo, "muffinLargeTween" );
            iTween.StopByName( knightRed, "knightRedScaleTween" );
            iTweenExtensions.ScaleTo( knightRed, knightRedPosOutside.lossyScale, 0.5f, 0, EaseType.easeOutExpo, "knightRedScaleTween" );
            
            if ( PrefsWriter.PlayMode == PlayMode.MultiplayerVSOnline || PrefsWriter.PlayMode == PlayMode.MultiplayerCOOPOnline )
            {
                // An invite skips level select and starts the match directly. The invite flag is
                // cleared only after StartMatch returns.
                if ( GeneralPurposeVariables.GcIsInvited == true )
                {
                    invitedToPlay = true;
                    StartMatch();
                    GeneralPurposeVariables.GcIsInvited = false;
                }
                else
                {
                    // Without an invite, the saved pref decides whether this device acts as the
                    // online server. It defaults to server.
                    IsOnlineMultiPlayerServer = PrefsWriter.GetValue<bool>("OnlineMultiplayerServer", true );
                    ShowLevelSelectMenuGC( true, false );
                }
            }
            else
            {
                // If a local network session survived the previous scene, the menu resumes as
                // server or client. Otherwise the play mode falls back to single player.
                if( Network.peerType != NetworkPeerType.Disconnected )
                {
                    if(Network.isServer == true)
                    {
                        OnServerCreated(false, null);
                    }
                    else
                    {
                        OnSuccessfullyConnectedToServer();
                    }
                }
                else
                {
                    PrefsWriter.PlayMode = PlayMode.SinglePlayer;
                    ShowLevelSelectMenu( true );
                }
            }
        }
        else if ( GeneralPurposeVariables.skipToPrestigeModeSelectInMainMenu )
        {
            // The prestige-mode flag is handled like the level-select one: it is cleared, the menu
            // is hidden and the characters tween off-screen. The player-mode picker then opens in
            // single-player mode.
            GeneralPurposeVariables.skipToPrestigeModeSelectInMainMenu = false;
            
            ShowMainMenu( false, false );
            
            iTweenExtensions.MoveTo(knightRed, knightRedPosOutside.position, 0.5f, 0, EaseType.easeOutExpo, "knightRedTween");            
            iTweenExtensions.MoveTo(muffinLarge, muffinPosOutside.position, 0.5f, 0, EaseType.easeOutExpo, "muffinLargeTween");
            iTween.StopByName(knightRed, "knightRedScaleTween");
            iTweenExtensions.ScaleTo(knightRed, knightRedPosOutside.lossyScale, 0.5f, 0, EaseType.easeOutExpo, "knightRedScaleTween");

            PrefsWriter.PlayMode = PlayMode.SinglePlayer;
            ShowPlayerModes(true);
        }
        else
        {
            ShowMainMenu(true, true);
			
            // The sign-in prompt appears only once, using a pref key that defaults to true, and
            // never in third-party store builds. The key is set to false before the popup shows,
            // so declining does not bring it back.
            if (GConst.UseFacebookIntegration && PrefsWriter.GetValue<bool>("FIRST_TIME_RUNNING_LATEST_VERSION_v1.7.0", true) && GConst.Use3rdPartyAppStores == false)
            {
                PrefsWriter.SetValue<bool>("FIRST_TIME_RUNNING_LATEST_VERSION_v1.7.0", false);				
                popupSignIntoFacebook.SetMessage("\n\n New! Get social\nand show your friends who's\nthe best muffin collector! \n \n ");
                popupSignIntoFacebook.SetTitle("Sign in to Facebook\nto get started!");
                popupSignIntoFacebook.SetPostitiveButtonAction( OnSignIntoFacebookPressed );
                popupSignIntoFacebook.SetNegativeButtonAction( OnSignIntoFacebookLaterPressed );
                popupSignIntoFacebook.gameObject.SetActiveRecursively( true );
            }
        }
    }
} // end class
