/*
 * Drives the pause, options and after-death screens of a Unity scene. Awake wires the button
 * events, each menu is shown or hidden with SetActiveRecursively, and settings, perks, muffins, XP
 * and level-up points are kept through PrefsWriter and the PrefKeeper of GamePlayController. After
 * a run, XpSet and SaveCurrentXpandHighscore work out the XP with its bonuses and
 * UpdatePointsAndStuff turns it into player levels and points. A chain of coroutines then replays
 * that gain on the XP bar stage by stage, using the display fields. Point purchases start in
 * PurchaseProduct and come back through store events or OnAndroidCB; consumable ids wait in
 * MainMenuView.consumingProducts until consumption succeeds and the points are added.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using P31RestKit;

public class PauseMenuController : MonoBehaviour
{
	/// <summary>
	/// Level-up points granted for each consumable point pack. OnConsumeProductSuccessfull,
	/// OnAndroidCB and GetPointsForProduct look them up, and the value is added straight onto the
	/// stored level-up point total.
	/// </summary>
	const int product1Points = 5;
	const int product2Points = 15;
	const int product3Points = 25;
	const int product4Points = 50;
	const int product5Points = 100;
	
	/// <summary>
	/// Its values double as indices into nextUnlockText and nextUnlockThumb, with afterDeathSmall
	/// as 0 and afterDeathLarge as 1. pauseThumb instead uses the separate pauseNext fields.
	/// </summary>
	enum NextCharacterUnlockThumb { afterDeathSmall, afterDeathLarge, pauseThumb };
	
	public GrayscaleEffect mainCameraGrayscaleEffect;
	public GameObject groupAfterDeathMenu;
	public GameObject groupBuyPointsMenu;
	public Button buttonLevelSelect;
	public Button buttonRestart;
	public Button buttonLevelUpCharacters;
	public Transform buttonsCharactersPool;
	/// <summary>
	/// Rebuilt in Awake from the children of buttonsCharactersPool. ShowNextUnlockGroup and
	/// AllCharactersHaveBeenUnlocked index it by the integer value of GConst.UNLOCK_ORDER entries,
	/// so the pool order has to line up with those values.
	/// </summary>
	public ObjectPool<CharacterCard> characterUpgradeMenus;
	public Button buttonBackFromLvlUpCharacters;
	public Button buttonBuyPoints;
	public Button buttonResumeGame;
	public Button buttonQuitToMenu;
	public Button buttonOptions;
	public Button buttonHelp;
	public Button buttonSoundToggle;
	public Button buttonMusicToggle;
	public Button buttonVoiceFXToggle;
	public Button buttonSetGameplayButtonPositions;
	public Transform draggButtonsParent;
	public Button buttonOptionsBack;
	public Button buttonHelpBack;
	public Button buttonQuitYes;
	public Button buttonQuitNo;
	public Button buttonResetButtonPositions;
	public Button buttonBackButtonPositions;
	public Button buttonBackMoga;
	public Button buttonBackMogaPro;
	public Camera pauseCamera;
	public Camera scrollListCamera;
	public Button buttonBluetoothToggle;
	public Button buttonBluetoothHelp;
	public Button buttonBluetoothHelpBack;
	public Button buttonMoreGames;
	public PlayHavenNotifierView playHavenNotifier;

	public Button buttonBuyPoints5;
	public Button buttonBuyPoints15;
	public Button buttonBuyPoints25;
	public Button buttonBuyPoints50;
	public Button buttonBuyPoints100;
	public Button buttonGetPointsFree;
	public Button buttonBuyPointsBack;
	public Button buttonBuyPointsConnectionBack;
	public Button buttonFinishTransaction;
	public Button buttonBackToMainMenuFromMultiplayerGC;

	public TextMesh textMeshUnlockCost;
	public TextMesh buyPointsMessage;
	public TextMesh buyPointsConnectionMessage;
	
	/// <summary>
	/// Copy of the last product list from OnProductListReceived. ShowTransactionStatus looks
	/// purchased ids up here, and ShowCharacterUpgradeMenu sets it back to null each time the
	/// upgrade menu opens.
	/// </summary>
	private List<StoreKitProduct> productsToBuy;
	
	public TextMesh pointsText;
	public TextMesh playerLevelText;
	public TextMesh textBelowXPBar;
	public TextMesh multiplierText;
	public Transform playerLevelTextPositionInMultiplayer;
	public TextMesh scorePlayerRed;
	public TextMesh scorePlayerBlue;
	public TextMesh currentScore;
	
	public GameObject XpProgressBarFrame;
	public ProgressBarXP XpProgressBar;
	
	public UIScrollList perkScrollList1;
	public UIScrollList perkScrollList2;
	public GameObject scrollListItemPrefab;
	
	public TextMesh textMeshRequiredSmall;
	public TextMesh textMeshRequiredLarge;
	public TextMesh[] nextUnlockText;
	public Renderer[] nextUnlockThumb;
	public TextMesh pauseNextCharacterUnlockMuffinCount;
	public TextMesh pauseNextLevelUnlockMuffinCount;
	public Renderer pauseNextUnlockThumb;
	public Material thumbLockedMaterial;
	
	public Transform notificationBadge;
	public TextMesh notificationBadgeText;
	
	public Transform restartButtonRightTransform;
	/// <summary>
	/// Captured in Awake so that SetRestartbuttonPosition(true) can return the restart button to
	/// where the scene placed it, after it was moved to the corner anchor.
	/// </summary>
	private Vector3 restartButtonInitPos;
	private Vector3 restartButtonInitScale;
	private bool restartButtonInRightCorner = false;
	public bool RestartButtonInRightCorner
	{
		get
		{
			return restartButtonInRightCorner;
		}
	}
	/// <summary>
	/// Captured in Awake before any mode moves the level text. It is exposed so callers that used
	/// playerLevelTextPositionInMultiplayer can put the text back.
	/// </summary>
	private Vector3 playerLevelTextPositionInSinglePlayer;
	public Vector3 PlayerLevelTextPositionInSinglePlayer
	{
		get
		{
			return playerLevelTextPositionInSinglePlayer;
		}
	}
	/// <summary>
	/// ShowPerkSelectionMenu resets the text to this scale every time, after stopping the
	/// high-score tween that may have left it scaled.
	/// </summary>
	private Vector3 textBelowXPBarInitialLocalScale;
	
	public AudioClip xpLoopSound;
	public AudioClip xpMultiplierSound;
	public AudioClip upgradeSound;
	public AudioClip upgradeNotPossibleSound;
	public AudioClip cardFlipSound;
	public AudioClip cardFlipBackSound;
	public AudioClip buttonClickedSound;
	
	public Material[] thumbsPerks;
	public PopUpScreenshotsLevels popupBuyAllCharactersPrefab;
	public GUITexture mouseCursorPrefab;
	private GUITexture mouseCursor;
	private PopUpScreenshotsLevels popupBuyAllCharacters;
	
	/// <summary>
	/// Label of the buy-all-characters popup. Start replaces it with the localized word, and
	/// PopulateDemoPopUpPrices appends the store price once the product list arrives.
	/// </summary>
	private string textUnlockAllCharactersPrice = "Unlock";

	/// <summary>
	/// Local position of the first perk list when both lists are visible. ShowPerkSelectionMenu
	/// sets x to 0 when only one list shows, and restores this value when two do.
	/// </summary>
	private Vector3 oldPerkSelectPoz;
	/// <summary>
	/// World position the multiplier text returns to after each MoveBy tween; see
	/// StopAnimateMultiplierMessage.
	/// </summary>
	private Vector3 multiplierTextPoz;
	
	/// <summary>
	/// Level and XP that the bar animation is currently showing, kept apart from the saved values
	/// in PrefKeeper. UpdatePointsAndStuff writes the real totals at once, while these advance
	/// stage by stage as UpdateXPBar replays each bonus.
	/// </summary>
	private int displayPlayerLevel;
	private int displayXp;
	private int displayXpFromPrefs;
	
	/// <summary>
	/// Perk types picked in the two scroll lists, with None meaning no pick. They are read from the
	/// player's active perks and written back to the PERK_ keys by WritePerksToPrefs.
	/// </summary>
	private PerkType perkSelected1 = PerkType.None;
	private PerkType perkSelected2 = PerkType.None;
	
	private void Start()
	{
		// The handlers are attached to static events, so OnDestroy removes them under matching
		// conditions. A handler left attached would keep calling into this component after it is
		// gone.
		if(!GConst.ChineseOnlyBuild && !GConst.Use3rdPartyAppStores && !GConst.UseAmazonIAP)
		{
			GoogleIABManager.purchaseSucceededEvent += OnPurchaseSuccessFullAndroid;
			GoogleIABManager.purchaseFailedEvent += OnPurchaseCancelledAndroid;
			GoogleIABManager.queryInventorySucceededEvent += OnProductQuerySuccessfullAndroid;
			GoogleIABManager.consumePurchaseSucceededEvent += OnConsumeProductSuccessfull;
		}
		else if(GConst.UseAmazonIAP)
		{
			AmazonIAPConnector.Instance.purchaseSucceededEvent += OnPurchaseSuccessfullAmazon;
			AmazonIAPConnector.Instance.purchaseFailedEvent += OnPurchaseFailed;	
		}

		// Default popup label, shown until a product list carrying the all-characters price
		// arrives.
		textUnlockAllCharactersPrice = Language.Instance.GetText("UNLOCK");	
	}
	
	private void OnDestroy()
	{
		// Detaches the same handlers Start attached, so the static store events drop their
		// references to this destroyed component.
		if(!GConst.UseAmazonIAP && !GConst.Use3rdPartyAppStores)
		{
			GoogleIABManager.purchaseSucceededEvent -= OnPurchaseSuccessFullAndroid;
			GoogleIABManager.purchaseFailedEvent -= OnPurchaseCancelledAndroid;
			GoogleIABManager.queryInventorySucceededEvent -= OnProductQuerySuccessfullAndroid;
			GoogleIABManager.consumePurchaseSucceededEvent -= OnConsumeProductSuccessfull;
		}
		else if(GConst.UseAmazonIAP)
		{
			AmazonIAPConnector.Instance.purchaseSucceededEvent -= OnPurchaseSuccessfullAmazon;
			AmazonIAPConnector.Instance.purchaseFailedEvent -= OnPurchaseFailed;
		}		
	}

	
	/// <summary>
	/// Acts only when button navigation is compiled in. It flags the list's navigation element as
	/// selected, turns off the highlight of whatever item the list reports as selected, and
	/// highlights the item from the event.
	/// </summary>
	private void LvlScrollListItemChanged(ScrollListItem aItem, UIScrollList aScrollList)
	{
		if (ConditionalCompile.UseButtonNavigation)
		{
			// Set the UI control last touched
			ScrollListNavElement scrollListNavElement = aScrollList.GetComponent<ScrollListNavElement>();
			scrollListNavElement.Selected = true;
			scrollListNavElement.UpdateAppearanceBasedOnSelected();
			if (aScrollList.SelectedItem != null) aScrollList.SelectedItem.SetHighlightEnabled(false);
			aItem.SetHighlightEnabled(true);
		}
	}
	
	/// <summary>
	/// Both list handlers cast the sender to ScrollListItem and pass their own list, because the
	/// event does not say which list raised it.
	/// </summary>
	private void OnPerkList1ItemChanged(object sender, EventArgs ea)
	{
		LvlScrollListItemChanged((ScrollListItem)sender, perkScrollList1);
	}
	
	private void OnPerkList2ItemChanged(object sender, EventArgs ea)
	{
		LvlScrollListItemChanged((ScrollListItem)sender, perkScrollList2);
	}

	
	private void Awake ()
	{
		// Builds for third-party stores remove the more-games button and its notifier.
		if (GConst.Use3rdPartyAppStores)
		{
			Destroy(buttonMoreGames.gameObject);
			Destroy(playHavenNotifier.gameObject);
		}
		// Must run before the menu is used: it briefly enables the pause camera and the menu to
		// measure button pixel bounds, then hides both again.
		InitPauseMenu();
		
		// Stored before any code moves the restart button, since SetRestartbuttonPosition(true)
		// restores exactly these values.
		restartButtonInitPos = buttonRestart.transform.position;
		restartButtonInitScale = buttonRestart.transform.localScale;
		perkScrollList1.selectedItemChanged += OnPerkList1ItemChanged;// when item is selected
		perkScrollList2.selectedItemChanged += OnPerkList2ItemChanged;// when item is selected
		pauseCamera.enabled = false;
		mainCameraGrayscaleEffect.enabled = false;
		
		characterUpgradeMenus = new ObjectPool<CharacterCard>(buttonsCharactersPool);
		
		buttonRestart.clicked += OnButtonRestartPressed;
		buttonLevelSelect.clicked += OnButtonBackToMenuPressed;
		
		buttonBuyPointsBack.clicked += OnButtonBackFromBuyPointsMenuPressed;
		buttonBuyPointsConnectionBack.clicked += OnButtonBackFromConnectionProcessMenuPressed;
		buttonFinishTransaction.clicked += OnButtonFinishTransactionPressed;
		
		buttonBuyPoints5.clicked += OnButtonBuyPoints5Pressed;
		buttonBuyPoints15.clicked += OnButtonBuyPoints15Pressed;
		buttonBuyPoints25.clicked += OnButtonBuyPoints25Pressed;
		buttonBuyPoints50.clicked += OnButtonBuyPoints50Pressed;
		buttonBuyPoints100.clicked += OnButtonBuyPoints100Pressed;
		buttonGetPointsFree.clicked += OnButtonGetPointsFreePressed;
		buttonLevelUpCharacters.clicked += OnButtonLevelUpCharactersPressed;
		buttonBackFromLvlUpCharacters.clicked += OnButtonBackFromLvlUpCharactersPressed;
		
		// In builds with this flag, the points button opens an offerwall instead of the store
		// menu.
		if(GConst.UseChineseLmMob)
		{
			buttonBuyPoints.clicked += OnButtonGetMorePointsChineseLmMobPressed;
		}
		else
		{
			buttonBuyPoints.clicked += OnButtonBuyPointsPressed;
		}
		
		buttonResumeGame.clicked += OnbuttonResumeGamePressed;
		buttonQuitToMenu.clicked += OnbuttonQuitToMenuPressed;
		buttonOptions.clicked += OnbuttonOptionsPressed;
		buttonHelp.clicked += OnButtonHelpPressed;
		buttonHelpBack.clicked += OnButtonHelpBackPressed;
		
		buttonSoundToggle.clicked += OnbuttonSoundTogglePressed;
		buttonMusicToggle.clicked += OnbuttonMusicTogglePressed;
		buttonVoiceFXToggle.clicked += OnbuttonVoiceFXTogglePressed;
		buttonSetGameplayButtonPositions.clicked += OnbuttonSetGameplayButtonPositionsPressed;
		buttonOptionsBack.clicked += OnbuttonOptionsBackPressed;
		buttonQuitYes.clicked += OnbuttonQuitYesPressed;
		buttonQuitNo.clicked += OnbuttonQuitNoPressed;
		buttonResetButtonPositions.clicked += OnbuttonResetButtonPositionsPressed;
		buttonBackButtonPositions.clicked += OnbuttonBackButtonPositionsPressed;
		buttonBackMoga.clicked += OnbuttonBackMogaPressed;
		buttonBackMogaPro.clicked += OnbuttonBackMogaPressed;
		// These buttons are optional in the scene, so each is hooked up only when assigned; a
		// missing Unity object tests as false.
		if(buttonBackToMainMenuFromMultiplayerGC)
		{
			buttonBackToMainMenuFromMultiplayerGC.clicked += OnButtonBackToMenuFromMultiGC;
		}
		if(buttonBluetoothToggle)
		{
			buttonBluetoothToggle.clicked += OnButtonBluetoothTogglePressed;
		}
		if(buttonBluetoothHelp)
		{
			buttonBluetoothHelp.clicked += OnButtonBluetoothHelpPressed;
		}
		if(buttonBluetoothHelpBack)
		{
			buttonBluetoothHelpBack.clicked += OnButtonBluetoothHelpBackPressed;
		}
		if(buttonMoreGames)
		{
			buttonMoreGames.clicked += OnButtonMoreGamesPressed;
		}

		// Applies the saved audio settings at load. Each one defaults to on when nothing is stored
		// yet.
		AudioUtils.SfxOn = PrefsWriter.GetValue<bool> ("SoundOn", true);
		MusicManager.MusicOn = PrefsWriter.GetValue<bool> ("MusicOn", true);
		VoiceManager.VfxOn = PrefsWriter.GetValue<bool>("VoiceFxOn", true);
		
		// Each label is built as a localized name, a newline and ON or OFF, the same format the
		// toggle handlers write later.
		buttonSoundToggle.buttonText.SetText(PrefsWriter.GetValue<bool> ("SoundOn", true) ? Language.Instance.GetText("SOUND") + "\n" + Language.Instance.GetText("ON")
			: Language.Instance.GetText("SOUND") + "\n" + Language.Instance.GetText("OFF"));
		buttonMusicToggle.buttonText.SetText(PrefsWriter.GetValue<bool> ("MusicOn", true) ? Language.Instance.GetText("MUSIC") + "\n" + Language.Instance.GetText("ON")
			: Language.Instance.GetText("MUSIC") + "\n" + Language.Instance.GetText("OFF"));
		buttonVoiceFXToggle.buttonText.SetText(PrefsWriter.GetValue<bool>("VoiceFxOn", true) ? Language.Instance.GetText("VOICEFX") + "\n" + Language.Instance.GetText("ON")
			: Language.Instance.GetText("VOICEFX") + "\n" + Language.Instance.GetText("OFF"));
		if(buttonBluetoothToggle)
		{
			// The bluetooth setting defaults to off here and reads ARCADE when it is enabled.
			buttonBluetoothToggle.buttonText.SetText(PrefsWriter.GetValue<bool>("BluetoothArcadeOn", false) ? Language.Instance.GetText("BLUETOOTH") + "\n" + Language.Instance.GetText("ARCADE")
				: Language.Instance.GetText("BLUETOOTH") + "\n" + Language.Instance.GetText("OFF"));
		}
		
		// Baseline scale and positions are cached now, before any menu code changes them, so later
		// code can restore them.
		textBelowXPBarInitialLocalScale = textBelowXPBar.transform.localScale;
		oldPerkSelectPoz = perkScrollList1.transform.localPosition;
		multiplierTextPoz = multiplierText.transform.position;
		playerLevelTextPositionInSinglePlayer = playerLevelText.transform.localPosition;
		
		// Settings for the AudioSource that plays the XP loop: effects bypassed and a linear
		// falloff out to 40 units. Without a source only an error is logged, and the later
		// audio.Stop and loop calls depend on it.
		if(audio)
		{
			audio.bypassEffects = true;
			audio.maxDistance = 40.0f;
			audio.rolloffMode = AudioRolloffMode.Linear;
		}
		else
		{
			DebugMuffin.LogError("Add audioSource to PauseMenuController");
		}
	}
	
	/// <summary>
	/// Reads the two picked perks from the player's active-perk flags. The first true entry from
	/// index 1 upward becomes perk 1, and the next true entry after it becomes perk 2. For example,
	/// flags [T,F,T,F,T] give perk 1 = 2 and perk 2 = 4; index 0 is skipped even when set, and
	/// flags past the second match are ignored.
	/// </summary>
	private void LoadSelectedPerksFromPrefs()
	{
		// Perks are initialized first so that ActivePerk holds the current selection when it is
		// read below.
		GamePlayController.Handler.InitializePerks();
		
		bool[] perksUnlocked = GamePlayController.Instance.playerController.ActivePerk;
		
		perkSelected1 = PerkType.None;
		perkSelected2 = PerkType.None;
					
		int i = 1; // perk 0 is noob perk
		// find the first selected perk, if any
		for (; i < perksUnlocked.Length; i++)
		{
			if(perksUnlocked[i])
			{
				perkSelected1 = (PerkType)i;
				break;
			}
		}
		
		// find the second if any
		for (int j = i + 1 ; j < perksUnlocked.Length; j++)
		{
			if (perksUnlocked[j])
			{
				perkSelected2 = (PerkType)j;
				break;
			}
		}
	}
	
	/// <summary>
	/// Scroll items sit one below their perk type, so perk type 3 scrolls to item 2. With no pick,
	/// the list is set to scroll position 1. Inactive lists are left untouched.
	/// </summary>
	private void SetPerkListToSelectedPerk()
	{
		LoadSelectedPerksFromPrefs();
		
		if (perkScrollList1.gameObject.active)
		{
			if (perkSelected1 == PerkType.None)
			{
				perkScrollList1.ScrollPosition = 1f;
			}
			else
			{
				perkScrollList1.ScrollToItemNumber((int)perkSelected1 - 1);
			}
		}
		
		if (perkScrollList2.gameObject.active)
		{
			if (perkSelected2 == PerkType.None)
			{
				perkScrollList2.ScrollPosition = 1f;
			}
			else
			{
				perkScrollList2.ScrollToItemNumber((int)perkSelected2 - 1);
			}
		}
	}
	
	
	/// <summary>
	/// Perks are saved first, then the pause camera and grayscale are turned off, the menu is
	/// hidden, and gameplay and its GUI resume through GamePlayController.
	/// </summary>
	private void OnbuttonResumeGamePressed(object sender, EventArgs ea)
	{
		SetMouseCursorActive(false);
		pauseCamera.enabled = false;
		mainCameraGrayscaleEffect.enabled = false;
		WritePerksToPrefs();
		ShowPauseMenu(false);
		GamePlayController.Instance.ShowGamePlayGUI(true);
		GamePlayController.Instance.ResumeGameFromPause();
	}
	
	private void OnbuttonQuitToMenuPressed(object sender, EventArgs ea)
	{
		ShowConfirmQuitMenu(true);
		ShowPauseMenu(false);
	}
	
	/// <summary>
	/// Each Show method toggles the parent of a known button, so that button's parent must be the
	/// root of its menu group.
	/// </summary>
	public void ShowConfirmQuitMenu(bool aValue)
	{
		buttonQuitYes.transform.parent.gameObject.SetActiveRecursively(aValue);
	}
	
	private void OnbuttonOptionsPressed(object sender, EventArgs ea)
	{
		ShowOptionsMenu(true);
		ShowPauseMenu(false);
	}
	
	private void OnButtonHelpPressed(object sender, EventArgs ea)
	{
		ShowPauseMenu(false);
		ShowHelp(true);
	}
	
	private void OnButtonHelpBackPressed(object sender, EventArgs ea)
	{
		ShowPauseMenu(true);
		ShowHelp(false);
	}
	
	public void ShowHelp(bool aValue)
	{
		buttonHelpBack.transform.parent.gameObject.SetActiveRecursively(aValue);	
	}
	
	/// <summary>
	/// The whole options group is activated first, and only then are the bluetooth toggle and help
	/// buttons hidden; the other order would bring them back.
	/// </summary>
	public void ShowOptionsMenu(bool aValue)
	{
		buttonOptionsBack.transform.parent.gameObject.SetActiveRecursively(aValue);
		if(aValue)
		{
			if(buttonBluetoothToggle)
			{
				buttonBluetoothToggle.gameObject.SetActiveRecursively(false);
			}
			if(buttonBluetoothHelp)
			{
				buttonBluetoothHelp.gameObject.SetActiveRecursively(false);
			}
		}
	}
	
	/// <summary>
	/// Flips the stored flag, then reads it back for the effects switch, the label and analytics.
	/// Turning sound off also stops the gameplay music fade and the music.
	/// </summary>
	private void OnbuttonSoundTogglePressed(object sender, EventArgs ea)
	{
		PrefsWriter.SetValue<bool> ("SoundOn", (!PrefsWriter.GetValue<bool> ("SoundOn", true)));
		
		AudioUtils.SfxOn = PrefsWriter.GetValue<bool> ("SoundOn", true);
		buttonSoundToggle.buttonText.SetText(PrefsWriter.GetValue<bool> ("SoundOn", true) ? Language.Instance.GetText("SOUND") + "\n" + Language.Instance.GetText("ON")
			: Language.Instance.GetText("SOUND") + "\n" + Language.Instance.GetText("OFF"));
		
		if(PrefsWriter.GetValue<bool> ("SoundOn", true))
		{
			Analytics.logEvent("SETTINGS", "SOUND", "ON");
		}
		else
		{
			Analytics.logEvent("SETTINGS", "SOUND", "OFF");
			GamePlayController.Instance.musicManager.StopCoroutine("FadeGameplayMusic");
			GamePlayController.Instance.musicManager.StopMusic();
		}
	}
	
	/// <summary>
	/// Turning music on restarts the gameplay fade, stopping any running copy by name first so only
	/// one runs. Turning it off stops the pause fade and the music.
	/// </summary>
	private void OnbuttonMusicTogglePressed(object sender, EventArgs ea)
	{
		bool newValue = (!PrefsWriter.GetValue<bool> ("MusicOn", true));
		PrefsWriter.SetValue<bool> ("MusicOn", newValue);
		MusicManager.MusicOn = newValue;
		
		if(newValue)
		{
			Analytics.logEvent("SETTINGS", "MUSIC", "ON");
			GamePlayController.Instance.musicManager.StopCoroutine("FadeGameplayMusic");
			GamePlayController.Instance.musicManager.StartCoroutine("FadeGameplayMusic", false);
		}
		else
		{
			Analytics.logEvent("SETTINGS", "MUSIC", "OFF");
			GamePlayController.Instance.musicManager.StopCoroutine("FadePauseMusic");
			GamePlayController.Instance.musicManager.StopMusic();
		}
		
		buttonMusicToggle.buttonText.SetText(PrefsWriter.GetValue<bool> ("MusicOn", true) ? Language.Instance.GetText("MUSIC") + "\n" + Language.Instance.GetText("ON")
			: Language.Instance.GetText("MUSIC") + "\n" + Language.Instance.GetText("OFF"));
	}
	
	/// <summary>
	/// Flips and stores the voice setting, applies it to VoiceManager, logs the change and relabels
	/// the button.
	/// </summary>
	private void OnbuttonVoiceFXTogglePressed(object sender, EventArgs ea)
	{
		bool newValue = (!PrefsWriter.GetValue<bool>("VoiceFxOn", true));
		PrefsWriter.SetValue<bool>("VoiceFxOn", newValue);
		VoiceManager.VfxOn = newValue;
		
		if(newValue)
		{
			Analytics.logEvent("SETTINGS", "VOICEFX", "ON");
		}
		else
		{
			Analytics.logEvent("SETTINGS", "VOICEFX", "OFF");
		}
		
		buttonVoiceFXToggle.buttonText.SetText(PrefsWriter.GetValue<bool> ("VoiceFxOn", true) ? Language.Instance.GetText("VOICEFX") + "\n" + Language.Instance.GetText("ON")
			: Language.Instance.GetText("VOICEFX") + "\n" + Language.Instance.GetText("OFF"));
	}
	
	/// <summary>
	/// With a controller connected, its layout screen is shown, using the Pro variant when
	/// MogaController reports Pro. Otherwise the draggable on-screen button editor opens. Options
	/// are hidden in both cases.
	/// </summary>
	private void OnbuttonSetGameplayButtonPositionsPressed(object sender, EventArgs ea)
	{
		if(MogaController.connected)
		{
			if(MogaController.Instance.Pro)
			{
				buttonBackMogaPro.transform.parent.gameObject.SetActiveRecursively(true);
			}
			else
			{
				buttonBackMoga.transform.parent.gameObject.SetActiveRecursively(true);
			}
		}
		else
		{
			ShowButtonPositioningMenu(true);
		}
		ShowOptionsMenu(false);
	}
	
	/// <summary>
	/// Opening the editor also initializes the GUILayoutCreator on the draggable buttons' parent; a
	/// missing component is only logged.
	/// </summary>
	public void ShowButtonPositioningMenu(bool aValue)
	{
		draggButtonsParent.gameObject.SetActiveRecursively(aValue);
		buttonBackButtonPositions.transform.parent.gameObject.SetActiveRecursively(aValue);
		if (aValue)
		{
			GUILayoutCreator layoutCreator = draggButtonsParent.GetComponent<GUILayoutCreator>();
			if (layoutCreator)
				layoutCreator.Init();
			else
				DebugMuffin.LogError("GUILayoutCreator not found");
		}
	}
	
	private void OnbuttonOptionsBackPressed(object sender, EventArgs ea)
	{
		ShowOptionsMenu(false);
		ShowPauseMenu(true);
	}
	
	/// <summary>
	/// Order: OnSceneExit posts the muffin total and the level high score, the cached achievements
	/// are written, and then SaveCurrentXpandHighscore adds this run's muffins and XP. OnSceneExit
	/// therefore reads MuffinCount before this run's muffins are added.
	/// </summary>
	public void SaveGameProgress()
	{
		OnSceneExit();
		AchievementManager.SaveCachedToPrefs();
		SaveCurrentXpandHighscore();
	}
	
	/// <summary>
	/// Posts the stored muffin total to its leaderboard and achievement, and posts the level high
	/// score unless the game is in local co-op.
	/// </summary>
	private void OnSceneExit()
	{
		int totalMuffinsGathered = GamePlayController.Instance.PrefKeeper.MuffinCount;
			
		AchievementManager.AchTotalMuffinsCollected(totalMuffinsGathered);
		Achievements.PostLeaderboardResult(Achievements.Leaderboard.TotalMuffins, totalMuffinsGathered, false);
		if (PrefsWriter.PlayMode != PlayMode.MultiplayerCOOPLocal)
		{
			PostLeaderBoardHighScore(GamePlayController.Instance.PrefKeeper.LevelHighScore);
		}
	}
	
	/// <summary>
	/// Saves the run without the XP bar animation. Muffins go through MuffinCountSet, then XP is
	/// scaled the same way as in XpSet and rolled into levels by UpdatePointsAndStuff.
	/// </summary>
	public void SaveCurrentXpandHighscore()
	{
		MuffinCountSet(GamePlayController.Handler.MuffinsGathered);
		int currentPlayerLevel = GamePlayController.Instance.PrefKeeper.PlayerLevel;
		
		// for current level display
		int currentXPGathered = 0;
		// for total XP in pref keeper
		int totalXpGathered = 0;
		
		// The difficulty table is indexed by the loaded level minus 2, so loaded level 2 uses
		// index 0. A multiplier below 1 shrinks both the shown and the saved XP; one of 1 or more
		// keeps the shown XP raw and boosts only the saved total. For example, 100 XP gives 80 and
		// 80 at 0.8, and 100 shown with 150 saved at 1.5.
		if(GConst.LEVEL_DIFFICULTY_XP_MULTIPLIER[GamePlayController.Instance.LEVEL_ACTUALLY_LOADED - 2] < 1)
		{
			currentXPGathered = Mathf.CeilToInt(GamePlayController.Handler.XpGathered * GConst.LEVEL_DIFFICULTY_XP_MULTIPLIER[GamePlayController.Instance.LEVEL_ACTUALLY_LOADED - 2]);
			totalXpGathered = currentXPGathered;
		}
		else
		{
			currentXPGathered = GamePlayController.Handler.XpGathered;
			totalXpGathered = Mathf.CeilToInt(currentXPGathered * GConst.LEVEL_DIFFICULTY_XP_MULTIPLIER[GamePlayController.Instance.LEVEL_ACTUALLY_LOADED - 2]);
		}
		
		// prestige mode
		if(GamePlayController.Instance.playerController.PrestigeModeLevel > 0)
		{
			totalXpGathered += Mathf.CeilToInt(GamePlayController.Handler.XpGathered * GConst.PRESTIGE_MODE_MULTIPLIER[GamePlayController.Instance.playerController.PrestigeModeLevel - 1] - GamePlayController.Handler.XpGathered);
		}
		// online bonus
		if(GamePlayController.Handler is MultiPlayerGC)
		{
			totalXpGathered += Mathf.CeilToInt(GamePlayController.Handler.XpGathered * 1.2f - GamePlayController.Handler.XpGathered);
		}
		
		
		int totalXPFromPrefs = GamePlayController.Instance.PrefKeeper.XP;
		// The saved XP plus this run's total goes to UpdatePointsAndStuff, which turns any surplus
		// into player levels and points.
		UpdatePointsAndStuff(currentPlayerLevel, totalXpGathered + totalXPFromPrefs);
	}
	
	
	/// <summary>
	/// Progress is saved before the quit is handed to the gameplay handler.
	/// </summary>
	private void OnbuttonQuitYesPressed(object sender, EventArgs ea)
	{
		SaveGameProgress();
		if(GConst.DemoOrPirated)
		{
			TapJoyController.Instance.HideAd();
		}
		GamePlayController.Handler.OnbuttonQuitYesPressed(sender, ea);
	}
	
	private void OnbuttonQuitNoPressed(object sender, EventArgs ea)
	{
		ShowConfirmQuitMenu(false);
		ShowPauseMenu(true);
	}
	
	/// <summary>
	/// Loads the default button layout into the editor; nothing is saved until the back button is
	/// pressed.
	/// </summary>
	private void OnbuttonResetButtonPositionsPressed(object sender, EventArgs ea)
	{
		GUILayoutCreator layoutCreator = draggButtonsParent.GetComponent<GUILayoutCreator>();
		if (layoutCreator)
			layoutCreator.LoadDefaultButtonPosFromPref();
		else
			DebugMuffin.LogError("GUILayoutCreator not found");
	}
	
	/// <summary>
	/// Saving comes first: the positions are written, the custom layout at index 2 of
	/// mainGUILayouts reads them back, and input bounds are recomputed so touches match the new
	/// places. Then the editor closes and the options reopen.
	/// </summary>
	private void OnbuttonBackButtonPositionsPressed(object sender, EventArgs ea)
	{
		GUILayoutCreator layoutCreator = draggButtonsParent.GetComponent<GUILayoutCreator>();
		if (layoutCreator)
		{
			layoutCreator.CalculateColidersAndSaveButtonsPositions();
			((CustomGUILayout)GamePlayController.Instance.inputController.mainGUILayouts[2]).ReadPostionFromPrefs();
			GamePlayController.Instance.inputController.InitUIControlsBounds();
		}
		else
			DebugMuffin.LogError("Layout manager not found");		
		
		ShowButtonPositioningMenu(false);
		ShowOptionsMenu (true);
	}
	
	/// <summary>
	/// Closes both controller layout screens, whichever one was open.
	/// </summary>
	private void OnbuttonBackMogaPressed(object sender, EventArgs ea)
	{
		buttonBackMoga.transform.parent.gameObject.SetActiveRecursively(false);
		buttonBackMogaPro.transform.parent.gameObject.SetActiveRecursively(false);
		ShowOptionsMenu(true);
	}
	
	/// <summary>
	/// Closes the popup, opens the game's store page through a market URL, and logs the page view.
	/// </summary>
	private void OnButtonBuyFullGamePressed(object sender,EventArgs args)
	{
		ShowBuyMoreCharactersPopUp(false);
		Application.OpenURL("market://details?id=com.zenvavo.muffinknight");
		Analytics.logPageView("PURCHASE", "FULL_GAME");
	}
	
	/// <summary>
	/// Starts the 30-second wait timer by name so that later callbacks can stop it. It swaps the
	/// upgrade menu and popup for the connection message, then requests the all-characters product
	/// from Google billing. When billing is unsupported, the message says payments are not allowed
	/// and the back button appears.
	/// </summary>
	private void OnButtonBuyOtherCharactersPressed(object sender,EventArgs args)
	{
		StartCoroutine("BuyPointsTimer");
		ShowCharacterUpgradeMenu(false);
		ShowBuyMoreCharactersPopUp(false);
		ShowConnectionProgressMenu(true);
		
		if(GConst.ChinaMobile)
		{
		}
		else if(GoogleIABManager.billSuported)
		{
			GoogleIAB.purchaseProduct ("com.zenvavo.muffinknightfree.allcharacters");
		}
		else
		{
			buyPointsConnectionMessage.SetText(Language.Instance.GetText("YOU_ARE_NOT_ALLOWED_TO_MAKE_PAYMENTS"));
			buttonBuyPointsConnectionBack.gameObject.SetActiveRecursively(true);
		}
		
	}	
	
	private void OnButtonBuyLaterPressed(object sender,EventArgs args)
	{
		ShowBuyMoreCharactersPopUp(false);
	}
	
	/// <summary>
	/// Button pixel bounds are computed through the pause camera while that camera and the menu are
	/// enabled; both are switched off again afterwards. This lets the bounds exist before the menu
	/// is ever shown.
	/// </summary>
	public void InitPauseMenu()
	{
		pauseCamera.enabled = true;
		buttonResumeGame.transform.parent.gameObject.SetActiveRecursively(true);
		buttonQuitToMenu.ButtonPixelBoundaries = InputManager.TranslateButtonPoz(buttonQuitToMenu.collider, pauseCamera);
		buttonResumeGame.ButtonPixelBoundaries = InputManager.TranslateButtonPoz(buttonResumeGame.collider, pauseCamera);
		buttonOptions.ButtonPixelBoundaries = InputManager.TranslateButtonPoz(buttonOptions.collider, pauseCamera);
		buttonHelp.ButtonPixelBoundaries = InputManager.TranslateButtonPoz(buttonHelp.collider, pauseCamera);
		pauseCamera.enabled = false;
		buttonResumeGame.transform.parent.gameObject.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Showing the menu writes pending achievements, shows the mouse cursor and refreshes the
	/// next-unlock counters. Hiding it only deactivates the group.
	/// </summary>
	public void ShowPauseMenu(bool aValue)
	{
		buttonResumeGame.transform.parent.gameObject.SetActiveRecursively(aValue);
		if(aValue)
		{
			GamePlayController.Instance.PrefKeeper.WriteAch2Prefs();
			SetMouseCursorActive(true);
			ShowNextUnlockProgress();
		}
	}
	
	/// <summary>
	/// Opens the buy menu only when the network is reachable; otherwise it shows a connection
	/// message with a back button. The Google path first initializes billing with the product list,
	/// and the ChinaMobile path opens the menu without any check.
	/// </summary>
	private void OnButtonBuyPointsPressed(object sender, EventArgs ea)
	{
		ShowCharacterUpgradeMenu(false);
		if(GConst.UseAmazonIAP)
		{
			if(Application.internetReachability != NetworkReachability.NotReachable)
			{
				ShowBuyPointsMenu(true);
			}
			else
			{
				buttonBuyPointsConnectionBack.gameObject.SetActiveRecursively(true);
				buyPointsConnectionMessage.SetText(Language.Instance.GetText("CHECK_NETWORK_REACHABILITY"));
				ShowConnectionProgressMenu(true);
			}
		}
		else if (GConst.ChinaMobile)
		{
			ShowBuyPointsMenu(true);
		}
		else
		{
			if(Application.internetReachability != NetworkReachability.NotReachable)
			{
				MainMenuView.InitGoogleBillingWithProducts();
				ShowBuyPointsMenu(true);
			}
			else // if no internet access
			{
				buttonBuyPointsConnectionBack.gameObject.SetActiveRecursively(true);
				buyPointsConnectionMessage.SetText(Language.Instance.GetText("CHECK_NETWORK_REACHABILITY"));
				ShowConnectionProgressMenu(true);
			}
		}
	}
	
	/// <summary>
	/// Opens the offerwall when online. Offline, it hides the upgrade menu and shows the connection
	/// message with its back button.
	/// </summary>
	private void OnButtonGetMorePointsChineseLmMobPressed(object sender, EventArgs ea)
	{
		// show chinese offerwall
		if(Application.internetReachability != NetworkReachability.NotReachable)
		{
			LmMobAndroidConnector.Instance.ShowOfferWall();
		}
		else // if no internet access
		{
			ShowCharacterUpgradeMenu(false);
			buttonBuyPointsConnectionBack.gameObject.SetActiveRecursively(true);
			buyPointsConnectionMessage.SetText(Language.Instance.GetText("CHECK_NETWORK_REACHABILITY"));
			ShowConnectionProgressMenu(true);
		}
	}
	
	/// <summary>
	/// A card still zoomed in is zoomed out first, so the pool is in its normal state when the
	/// full-house achievement reads it. Control then returns to the handler's perk selection menu.
	/// </summary>
	private void OnButtonBackFromLvlUpCharactersPressed(object sender, EventArgs ea)
	{
		if(CharacterCard.theMenuThatIsZooming != null)
		{
			CharacterCard.theMenuThatIsZooming.QuickZoomOut();
		}
		AchievementManager.AchCheckFullHouse(characterUpgradeMenus);
		ShowCharacterUpgradeMenu(false);
		GamePlayController.Handler.ShowPerkSelectionMenu();
	}
	
	/// <summary>
	/// Every show or hide first runs CheckSoundReactivation. Showing syncs offer-wall points in
	/// demo builds, refreshes the points label, clears productsToBuy so old prices are not reused,
	/// and collapses each card's zoomed-in level group.
	/// </summary>
	public void ShowCharacterUpgradeMenu(bool aValue)
	{
		CheckSoundReactivation();
		buttonBackFromLvlUpCharacters.transform.parent.gameObject.SetActiveRecursively(aValue);
		if(aValue)
		{
			if(GConst.DemoOrPirated)
			{
				TapJoyController.Instance.TapJoyPointsToPrefs();
			}
			
			RefreshPointsText();
			
			productsToBuy = null;
			for(int i = 0; i < characterUpgradeMenus.Items.Count; i++)
			{
				characterUpgradeMenus[i].textLevelZoomedIn.transform.parent.parent.gameObject.SetActiveRecursively(false);
			}
			
			if(GConst.Use3rdPartyAppStores && !GConst.UseChineseLmMob && buttonBuyPoints)
			{
				buttonBuyPoints.gameObject.SetActiveRecursively(false);
			}
		}
	}
	
	private void ShowConnectionProgressMenu(bool aValue)
	{
		buyPointsConnectionMessage.gameObject.SetActiveRecursively(aValue);	
	}
	
	/// <summary>
	/// With a product list, products are sorted by numeric price ascending and their labels go to
	/// the buttons in the order 5, 15, 25, 50, 100. For example, prices 4.99, 0.99 and 1.99 land on
	/// the first three buttons as 0.99, 1.99 and 4.99; products past the fifth are ignored. Without
	/// a list, only the first three buttons get default labels.
	/// </summary>
	public void ShowBuyPointsMenu(bool b,List<StoreKitProduct> l = null)
	{
		CheckSoundReactivation();
		if(l != null)
		{
			l.Sort (delegate(StoreKitProduct p1, StoreKitProduct p2) {	return (Convert.ToDouble(p1.price)).CompareTo(Convert.ToDouble(p2.price));});
			
			for(int i = 0; i < l.Count; i++)
			{
				string message = Language.Instance.GetText("BUY") +" " + l[i].title + "\n" + GetPriceAndCurrency(l[i].price, l[i].currencyCode);
				if(i == 0)
				{
					buttonBuyPoints5.buttonText.SetText(message);
				}
				
				else if(i == 1)
				{
					buttonBuyPoints15.buttonText.SetText(message);
				}
				
				else if(i == 2)
				{
					buttonBuyPoints25.buttonText.SetText(message);
				}
				
				else if(i == 3)
				{
					buttonBuyPoints50.buttonText.SetText(message);
				}
				
				else if(i == 4)
				{
					buttonBuyPoints100.buttonText.SetText(message);
				} // end if
				
			} // end for
		} // end if(l != null)
		else
		{
			buttonBuyPoints5.buttonText.SetText(Language.Instance.GetText("BUY") +" 5\n" + Language.Instance.GetText("POINTS"));
			buttonBuyPoints15.buttonText.SetText(Language.Instance.GetText("BUY") +" 15\n" + Language.Instance.GetText("POINTS"));
			buttonBuyPoints25.buttonText.SetText(Language.Instance.GetText("BUY") +" 25\n" + Language.Instance.GetText("POINTS"));
		}
		
		groupBuyPointsMenu.SetActiveRecursively(b);
		// Outside demo builds the free-points button is hidden on every call, including calls that
		// hide the menu.
		if(!GConst.DemoOrPirated) // disable get points for free if user has full game
		{
			buttonGetPointsFree.gameObject.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// A plain dollar code is put in front, so "$" and "0.99" give "$0.99". Any other code is put
	/// after the price and a space, as its symbol from CurrencyTable.
	/// </summary>
	private string GetPriceAndCurrency(string price,string currencyString)
	{
		if(currencyString.Equals("$"))
		{
			return currencyString+price;
		}
		else
		{
			return price + " " +CurrencyTable.GetSymbolStringforCurrency(currencyString);	
		}
	}
	
	/// <summary>
	/// Stops the connection timer, keeps a copy of the list for ShowTransactionStatus, and logs
	/// each product. More than two products is taken as the point packs and opens the buy menu; two
	/// or fewer only fill the price in the upgrade popup.
	/// </summary>
	private void OnProductListReceived(List<StoreKitProduct> productList)
	{
		
		StopCoroutine("BuyPointAppleTimer");
		productsToBuy = new List<StoreKitProduct>(productList);
		DebugMuffin.Log("total products Received: " + productList.Count);
		foreach (StoreKitProduct p in productList)
		{
			DebugMuffin.Log(p + "\n");
		}
		
		if(productList.Count > 2)
		{
			ShowConnectionProgressMenu(false);
			ShowBuyPointsMenu(true,productList);
		}
		else // FULL GAME TO UPGRADE
		{
			PopulateDemoPopUpPrices(productList);
		}
	}
	
	/// <summary>
	/// Store transaction path: the two unlock products clear their demo flags and show a purchase
	/// message. Any other id is looked up by ShowTransactionStatus to grant points.
	/// </summary>
	private void OnPurchaseSuccessful(StoreKitTransaction transaction)
	{
		Analytics.logPageView("PURCHASE", transaction.productIdentifier);
		
		if(transaction.productIdentifier.Equals("com.zenvavo.muffinknightfree.alllevels"))
		{
			// enable demo purchase levels
			PrefsWriter.SetValue<bool>("DEMO_MODE_LVLS", false);
			ShowTransactionStatusDemoUpgrade("Levels");
		}
		else if(transaction.productIdentifier.Equals("com.zenvavo.muffinknightfree.allcharacters"))
		{
			// enable demo purchase characters
			PrefsWriter.SetValue<bool>("DEMO_MODE_CHARACTERS", false);
			ShowTransactionStatusDemoUpgrade("Characters");
		}
		else
		{
			ShowTransactionStatus(transaction.productIdentifier,true);
		}
	}
	
	/// <summary>
	/// Queues the id and calls OnConsumeProductSuccessfull at once. That call takes the oldest id
	/// in the queue, which is this one when the queue was empty.
	/// </summary>
	private void OnPurchaseSuccessfullAmazon(string productId)
	{
		if(productId.Equals("com.zenvavo.muffinknightfree.alllevels"))
		{
			// enable demo purchase levels
			PrefsWriter.SetValue<bool>("DEMO_MODE_LVLS", false);
			ShowTransactionStatusDemoUpgrade("Levels");
		}
		else if(productId.Equals("com.zenvavo.muffinknightfree.allcharacters"))
		{
			// enable demo purchase characters
			PrefsWriter.SetValue<bool>("DEMO_MODE_CHARACTERS", false);
			ShowTransactionStatusDemoUpgrade("Characters");
		}
		else
		{
			//because amazon iap has a different process I need to consume product id the same way as in the android case
			MainMenuView.consumingProducts.Add(productId);
			
			OnConsumeProductSuccessfull();
		}
	}
	
	/// <summary>
	/// Unlock products only clear demo flags. Point packs are queued and consumed, and their points
	/// are granted later in OnConsumeProductSuccessfull once consumption succeeds.
	/// </summary>
	private void OnPurchaseSuccessFullAndroid(GooglePurchase purchase)
	{
		if(purchase.productId.Equals("com.zenvavo.muffinknightfree.alllevels"))
		{
			// enable demo purchase levels
			PrefsWriter.SetValue<bool>("DEMO_MODE_LVLS", false);
			ShowTransactionStatusDemoUpgrade("Levels");
		}
		else if(purchase.productId.Equals("com.zenvavo.muffinknightfree.allcharacters"))
		{
			// enable demo purchase characters
			PrefsWriter.SetValue<bool>("DEMO_MODE_CHARACTERS", false);
			ShowTransactionStatusDemoUpgrade("Characters");
		}
		else
		{
			//consumate the product
			MainMenuView.consumingProducts.Add(purchase.productId);
			GoogleIAB.consumeProduct(purchase.productId);
		}
	}
	
	/// <summary>
	/// Takes the oldest id from the shared queue and grants its points. The consume callback
	/// carries no id, so queue order decides which pack is credited. An id that matches no pack is
	/// removed without points, and an empty queue reports a failed purchase.
	/// </summary>
	private void OnConsumeProductSuccessfull()
	{
		if(MainMenuView.consumingProducts.Count > 0)
		{
			string prodConsumed = MainMenuView.consumingProducts[0];
			MainMenuView.consumingProducts.RemoveAt(0);
			
			if(prodConsumed.Equals("com.zenvavo.muffinknightfree.5points.m"))
			{
				ShowTransactionStatusAndroid(5,true); // returns the points
			}
			
			if(prodConsumed.Equals("com.zenvavo.muffinknightfree.15points.m"))
			{
				ShowTransactionStatusAndroid(product2Points,true); // returns the points
			}
			
			if(prodConsumed.Equals("com.zenvavo.muffinknightfree.25points.m"))
			{
				ShowTransactionStatusAndroid(product3Points,true); // returns the points
			}
			
			if(prodConsumed.Equals("com.zenvavo.muffinknightfree.50points.m"))
			{
				ShowTransactionStatusAndroid(product4Points,true); // returns the points
			}
			
			if(prodConsumed.Equals("com.zenvavo.muffinknightfree.100points.m"))
			{
				ShowTransactionStatusAndroid(product5Points,true); // returns the points
			}
			
		}
		else
		{
			OnPurchaseFailed("product not purchased");
		}
	
	}
	
	/// <summary>
	/// For each owned purchase, unlock products clear their demo flags and every other product is
	/// queued and consumed. Point packs that were never consumed are therefore credited through
	/// OnConsumeProductSuccessfull.
	/// </summary>
	private void OnProductQuerySuccessfullAndroid(List<GooglePurchase> purchases,List<GoogleSkuInfo> inventory)
	{
		foreach (GooglePurchase purchase in purchases)
		{
			if(purchase.productId.Equals("com.zenvavo.muffinknightfree.alllevels"))
			{
				// enable demo purchase levels
				PrefsWriter.SetValue<bool>("DEMO_MODE_LVLS", false);
			}
			
			else if(purchase.productId.Equals("com.zenvavo.muffinknightfree.allcharacters"))
			{
				// enable demo purchase characters
				PrefsWriter.SetValue<bool>("DEMO_MODE_CHARACTERS", false);
			}
			else
			{
				//consumate the product received on the play store
				MainMenuView.consumingProducts.Add(purchase.productId);
				GoogleIAB.consumeProduct(purchase.productId);
			}
		}
	}
	
	/// <summary>
	/// Ignores the error text and shows the fixed cancel message through OnPurchaseCancelled.
	/// </summary>
	private void OnPurchaseCancelledAndroid(string error)
	{
		OnPurchaseCancelled(error);
	}
	
	/// <summary>
	/// The error is not shown; with success false, ShowTransactionStatus displays the fixed text
	/// unchanged and shows the finish button.
	/// </summary>
	private void OnPurchaseCancelled(string error)
	{
		ShowTransactionStatus("Transaction cancelled.",false);
	}
	
	private void OnPurchaseFailedAndroid(string product, string payload)
	{
		OnPurchaseFailed(product);
	}
	
	/// <summary>
	/// The Amazon path shows a fixed text; the other paths show a localized hint to try a restore.
	/// </summary>
	private void OnPurchaseFailed(string error)
	{
		if(GConst.UseAmazonIAP)
		{
			ShowTransactionStatus ("Purchase failed", false);
		}
		else
		{
			ShowTransactionStatus(Language.Instance.GetText("PURCHASE_FAILED_TRY_RESTORE"),false);
		}
	}
	
	/// <summary>
	/// Parses a status string from the Android side by substring, checking PURCHASED first, then
	/// the point pack ids, then the unlock ids. PURCHASED with no known id shows the failure text.
	/// CANCELED goes back to the buy menu, SENT restarts the 30-second timer, and FAILED shows the
	/// failure text; the point counts passed on failure are not used.
	/// </summary>
	public void OnAndroidCB(String msg)
	{
		if(msg.Contains("PURCHASED"))
		{
			if(msg.Contains("com.zenvavo.muffinknightfree.5points.m") )
			{
				ShowTransactionStatusAndroid(5,true); // returns the points
				Analytics.logPageView("PURCHASE", "com.zenvavo.muffinknightfree.5points.m");
			}
			else if(msg.Contains("com.zenvavo.muffinknightfree.15points.m") )
			{
				ShowTransactionStatusAndroid(product2Points,true); // returns the points
				Analytics.logPageView("PURCHASE", "com.zenvavo.muffinknightfree.15points.m");
			}
			else if(msg.Contains("com.zenvavo.muffinknightfree.25points.m") )
			{
				ShowTransactionStatusAndroid(product3Points,true); // returns the points
				Analytics.logPageView("PURCHASE", "com.zenvavo.muffinknightfree.25points.m");
			}
			else if(msg.Contains("com.zenvavo.muffinknightfree.50points.m") )
			{
				ShowTransactionStatusAndroid(product4Points,true); // returns the points
				Analytics.logPageView("PURCHASE", "com.zenvavo.muffinknightfree.50points.m");
			}
			
			else if(msg.Contains("com.zenvavo.muffinknightfree.100points.m") )
			{
				ShowTransactionStatusAndroid(product5Points,true); // returns the points
				Analytics.logPageView("PURCHASE", "com.zenvavo.muffinknightfree.100points.m");
			}
			
			else if(msg.Contains("com.zenvavo.muffinknightfree.allcharacters"))
			{
				PrefsWriter.SetValue<bool>("DEMO_MODE_CHARACTERS", false);
				ShowTransactionStatusDemoUpgrade("Characters");
				Analytics.logPageView("PURCHASE", "com.zenvavo.muffinknightfree.allcharacters");
			}
			else if(msg.Contains("com.zenvavo.muffinknightfree.alllevels"))
			{
				// enable demo purchase levels
				PrefsWriter.SetValue<bool>("DEMO_MODE_LVLS", false);
				ShowTransactionStatusDemoUpgrade("Levels");
				Analytics.logPageView("PURCHASE", "com.zenvavo.muffinknightfree.alllevels");
			}
			
			else
			{
				ShowTransactionStatusAndroid(5,false);
			}  
		}
		
		else if(msg.Contains("CANCELED"))
		{
			ShowConnectionProgressMenu(false);
			ShowBuyPointsMenu(true);
		}
		
		else if (msg.Contains ("SENT"))
		{
			StopCoroutine("BuyPointsTimer");
			StartCoroutine("BuyPointsTimer");
		}
		
		else if(msg.Contains ("FAILED"))
		{
			ShowTransactionStatusAndroid(product3Points,false);
		}
		
		
	}
	
	/// <summary>
	/// Stops the wait timer so its timeout text cannot overwrite the purchase message, then shows
	/// the finish button.
	/// </summary>
	private void ShowTransactionStatusDemoUpgrade(string p)
	{
		StopCoroutine("BuyPointsTimer");
		buyPointsConnectionMessage.SetText(Language.Instance.GetText("YOU_HAVE_PURCHASED") + "\n" + p);
		buttonFinishTransaction.gameObject.SetActiveRecursively(true);
		
	}
	
	/// <summary>
	/// Counts down 30 seconds by frame delta. In the last 15 seconds the message shows the
	/// remaining whole seconds rounded up, so 14.3 shows 15. On timeout it reports a slow purchase
	/// and shows the finish button. It is started by name so that StopCoroutine with the same name
	/// can cancel it.
	/// </summary>
	private IEnumerator BuyPointsTimer()
	{
		buyPointsConnectionMessage.SetText("WAIT_FOR_TRANSACTION_TO_FINISH");
		float timer = 30;
		
		while(timer > 0.0f)
		{
			timer -= Time.deltaTime;
			if(timer < 15)
			{
				buyPointsConnectionMessage.SetText(Language.Instance.GetText("WAIT_FOR_TRANSACTION_TO_FINISH") + " : " +Mathf.CeilToInt(timer));
			}
			yield return null;
		}
		buyPointsConnectionMessage.SetText(Language.Instance.GetText("PURCHASE_TAKING_TO_LONG"));
		buttonFinishTransaction.gameObject.SetActiveRecursively(true);
	}
	
	/// <summary>
	/// Another 30-second wait, stopped by OnProductListReceived; if it runs out, it reports that
	/// the server cannot be reached and shows the back button.
	/// </summary>
	private IEnumerator BuyPointAppleTimer()
	{
		buyPointsConnectionMessage.SetText(Language.Instance.GetText("CONNECTING_TO_SERVER"));
		float timer = 30.0f;
		while(timer > 0)
		{
			timer -= Time.deltaTime;
			yield return null;
		}
		buyPointsConnectionMessage.SetText(Language.Instance.GetText("CANNOT_CONNECT_TO_SERVER"));
		buttonBuyPointsConnectionBack.gameObject.SetActiveRecursively(true);
	}
	
	/// <summary>
	/// On success, message holds the product id. The id is looked up in productsToBuy, its points
	/// are added to the level-up points in both prefs and the PrefKeeper property, and message is
	/// replaced. On failure, message is shown as given. The finish button appears in both cases.
	/// </summary>
	private void ShowTransactionStatus(string message, bool success)
	{
		if(success)
		{
			StoreKitProduct product = GetStoreKitProductForProdId(message);
			if(product != null)
			{
				int pointToGive = GetPointsForProduct(product);
				int lup = GamePlayController.Instance.PrefKeeper.LevelUpPoints;
				lup += pointToGive;
				GamePlayController.Instance.PrefKeeper.SetValueCS<int>("L.U.P.", lup);	
				GamePlayController.Instance.PrefKeeper.LevelUpPoints = lup;	
				RefreshPointsText();
				message = "You have received level up points: "+product.title;
			}
			else
			{
				message = "There is no product matching that Product Identifier";
			}
		}
		buttonFinishTransaction.gameObject.SetActiveRecursively(true);
		buyPointsConnectionMessage.SetText(message);
	}
	
	/// <summary>
	/// Stops the timer and shows the finish button only while the connection message is visible. On
	/// success, pt is added to the level-up points in prefs and in PrefKeeper, then formatted into
	/// the success text; for example, 40 stored points plus a 15 pack gives 55.
	/// </summary>
	private void ShowTransactionStatusAndroid(int pt,bool success)
	{
		StopCoroutine("BuyPointsTimer");
		if ( buyPointsConnectionMessage.gameObject.active )
		{
			buttonFinishTransaction.gameObject.SetActiveRecursively(true);
		}
		if(success)
		{
			// adding quantity of points to the level up points
			int lup = GamePlayController.Instance.PrefKeeper.LevelUpPoints;
			lup += pt;
			GamePlayController.Instance.PrefKeeper.SetValueCS<int>("L.U.P.", lup);	
			GamePlayController.Instance.PrefKeeper.LevelUpPoints = lup;
			
			RefreshPointsText();
				
			buyPointsConnectionMessage.SetText(string.Format(Language.Instance.GetText("YOU_HAVE_RECEIVED_LEVEL_UP_POINTS"),pt));
		}
		else
		{
			buyPointsConnectionMessage.SetText("PURCHASE_NOT_MADE");
		}
		
	}
	
	/// <summary>
	/// Linear search by id. Returns null when no list has arrived or nothing matches.
	/// </summary>
	private StoreKitProduct GetStoreKitProductForProdId(string prodId)
	{
		if(productsToBuy != null)
		{
			foreach (StoreKitProduct p in productsToBuy)
			{	
				if(p.productIdentifier.Equals(prodId))
				{
					return p;
				}
			}
			
			return null;
		}
		
		return null;
	}
	
	/// <summary>
	/// Maps each point pack id to its point count; any unknown id gives 0.
	/// </summary>
	private int GetPointsForProduct(StoreKitProduct product)
	{
		if(product.productIdentifier.Equals("com.zenvavo.muffinknightfree.5points.m"))
		{
			return 5;
		}
		else if(product.productIdentifier.Equals("com.zenvavo.muffinknightfree.15points.m"))
		{
			return product2Points;
		}
		else if(product.productIdentifier.Equals("com.zenvavo.muffinknightfree.25points.m"))
		{
			return product3Points;
		}
		else if(product.productIdentifier.Equals("com.zenvavo.muffinknightfree.50points.m"))
		{
			return product4Points;
		}
		else if(product.productIdentifier.Equals("com.zenvavo.muffinknightfree.100points.m"))
		{
			return product5Points;
		}
		else 
		{
			return 0;
		}
	}
	
	
	/// <summary>
	/// Shows the store's message with a back button so the player can leave the connection screen.
	/// </summary>
	public void OnProductListRequestFailed(string message)
	{
		buyPointsConnectionMessage.SetText(message);
		buttonBuyPointsConnectionBack.gameObject.SetActiveRecursively(true);
	}
	
	/// <summary>
	/// The handler decides how the upgrade menu opens and receives this controller to do it.
	/// </summary>
	private void OnButtonLevelUpCharactersPressed(object sender, EventArgs ea)
	{
		GamePlayController.Handler.OnCharacterUpgradeMenuPressed(this);		
	}
	
	private void OnButtonRestartPressed(object sender, EventArgs ea)
	{

		SetMouseCursorActive(false);
		GamePlayController.Handler.OnButtonRestartPressed();
		
	}
	
	/// <summary>
	/// Counts this run's muffins plus the stored ones. The character group shows the next
	/// character's remaining cost until every character is unlocked.
	/// </summary>
	public void ShowNextUnlockProgress()
	{
		int currentMuffins = GamePlayController.Handler.MuffinsGathered + GamePlayController.Instance.PrefKeeper.MuffinCount;
		
		if (!AllCharactersHaveBeenUnlocked(currentMuffins))
		{
			pauseNextCharacterUnlockMuffinCount.transform.parent.gameObject.SetActiveRecursively(true);
			ShowNextUnlockGroup(NextCharacterUnlockThumb.pauseThumb, currentMuffins);
		}
		else
		{
			pauseNextCharacterUnlockMuffinCount.transform.parent.gameObject.SetActiveRecursively(false);
		}
		
		// The level group shows run muffins over the next level's cost while that level's
		// LevelUnlocked key, built from the loaded level minus 1, is still false and the loaded
		// level is below 7. For example, loaded level 3 checks LevelUnlocked2.
		if (!GamePlayController.Instance.PrefKeeper.GetLevelUnlock("LevelUnlocked" + (GamePlayController.Instance.LEVEL_ACTUALLY_LOADED - 1))
			&& GamePlayController.Instance.LEVEL_ACTUALLY_LOADED < 7)
		{
			pauseNextLevelUnlockMuffinCount.SetText(GamePlayController.Handler.MuffinsGathered + "/" + DifficultyManager.MuffinsRequierdToUnlockLevel(GamePlayController.Instance.LEVEL_ACTUALLY_LOADED - 1));
			pauseNextLevelUnlockMuffinCount.transform.parent.parent.gameObject.SetActiveRecursively(true);
		}
		else
		{
			pauseNextLevelUnlockMuffinCount.transform.parent.parent.gameObject.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// Writes only while the first perk list is active. All six PERK_ keys are cleared first, then
	/// each visible list's pick is set to 1.
	/// </summary>
	public void WritePerksToPrefs()
	{
		if (perkScrollList1.gameObject.active)
		{
			//putting none to all perks first
			for (int i = 0; i < 6; i++)
				GamePlayController.Handler.OnWritePerksToPrefs("PERK_" + i, 0);
			
			//if all perk slots are not unlocked then that is fine
			int perksUnlocked = PerksUnlocked();
			//correcting perksUnlocked to perkIndex with adding 1
			if(perksUnlocked != 0)
			{
				// Raised by one when nonzero so it can be compared with perk types, which start at
				// 1. With 2 slots it becomes 3, which allows perk types 1 and 2.
				perksUnlocked++;
			}
			if (perkScrollList1.gameObject.active)
			{
				// No selection, or a selected index equal to the list's Count, counts as None;
				// otherwise the item index plus one is the perk type.
				if (perkScrollList1.SelectedItem == null || perkScrollList1.SelectedItem.Index == perkScrollList1.Count)
				{
					perkSelected1 = PerkType.None;
				}
				else
				{
					perkSelected1 = (PerkType)(perkScrollList1.SelectedItem.Index + 1);
				}
				if (perksUnlocked > (int)perkSelected1)
				{
					GamePlayController.Handler.OnWritePerksToPrefs("PERK_" + ((int)perkSelected1), 1);
				}
			}
			if (perkScrollList2.gameObject.active)
			{
				if (perkScrollList2.SelectedItem == null || perkScrollList2.SelectedItem.Index == perkScrollList2.Count)
				{
					perkSelected2 = PerkType.None;
				}
				else
				{
					perkSelected2 = (PerkType)(perkScrollList2.SelectedItem.Index + 1);
				}
				if (perksUnlocked > (int)perkSelected2)
				{
					GamePlayController.Handler.OnWritePerksToPrefs("PERK_" + ((int)perkSelected2), 1);
				}
			}
		}
	}
	
	
	/// <summary>
	/// Works like SaveGameProgress but skips SaveCurrentXpandHighscore, so this run's muffins and
	/// XP are not added here.
	/// </summary>
	private void OnButtonBackToMenuPressed(object sender, EventArgs ea)
	{
		OnSceneExit();
		
		AchievementManager.SaveCachedToPrefs();
		if(GConst.DemoOrPirated)
		{
			TapJoyController.Instance.HideAd();
		}
		GamePlayController.Handler.OnButtonBackToMenuPressed();
	}
	
	private void OnButtonBackToMenuFromMultiGC(object sender, EventArgs ea)
	{
		GamePlayController.Handler.OnButtonBackToMenuFromGCPressed();
	}
	
	private void OnButtonBluetoothHelpBackPressed(object sender, EventArgs ea)
	{
		buttonBluetoothHelpBack.transform.parent.gameObject.SetActiveRecursively(false);
		ShowOptionsMenu(true);
	}
	
	private void OnButtonMoreGamesPressed(object sender, EventArgs ae)
	{
	}
	
	/// <summary>
	/// Flips and stores the bluetooth flag, then relabels the button.
	/// </summary>
	private void OnButtonBluetoothTogglePressed(object sender, EventArgs ea)
	{
		bool newValue = (!PrefsWriter.GetValue<bool>("BluetoothArcadeOn", false));
		PrefsWriter.SetValue<bool>("BluetoothArcadeOn", newValue);
		
		buttonBluetoothToggle.buttonText.SetText(PrefsWriter.GetValue<bool> ("BluetoothArcadeOn", true) ? Language.Instance.GetText("BLUETOOTH") + "\n" + Language.Instance.GetText("ARCADE") : Language.Instance.GetText("BLUETOOTH") + "\n" + Language.Instance.GetText("OFF"));
	}
	
	private void OnButtonBluetoothHelpPressed(object sender, EventArgs ea)
	{
		buttonBluetoothHelpBack.transform.parent.gameObject.SetActiveRecursively(true);
		ShowOptionsMenu(false);
	}
	
	private void OnButtonBackFromBuyPointsMenuPressed(object sender,EventArgs ea)
	{
		ShowCharacterUpgradeMenu(true);
		ShowBuyPointsMenu(false);
	}
	
	/// <summary>
	/// Cancels the wait timer and hides the connection message and its back button before returning
	/// to the upgrade menu.
	/// </summary>
	private void OnButtonBackFromConnectionProcessMenuPressed(object sender,EventArgs ea)
	{
		StopCoroutine("BuyPointsTimer");
		ShowConnectionProgressMenu(false);
		buttonBuyPointsConnectionBack.gameObject.SetActiveRecursively(false);
		ShowCharacterUpgradeMenu(true);
	}
	
	/// <summary>
	/// Ends a finished or timed-out purchase: the timer stops, the message and finish button hide,
	/// and the upgrade menu returns with refreshed points.
	/// </summary>
	private void OnButtonFinishTransactionPressed(object sender,EventArgs ea)
	{
		StopCoroutine("BuyPointsTimer");
		ShowConnectionProgressMenu(false);
		buttonFinishTransaction.gameObject.SetActiveRecursively(false);
		ShowCharacterUpgradeMenu (true);
	}
	
	private void OnButtonBuyPoints5Pressed(object sender, EventArgs ea)
	{
		PurchaseProduct("com.zenvavo.muffinknightfree.5points.m");
	}
	
	private void OnButtonBuyPoints15Pressed(object sender, EventArgs ea)
	{
		PurchaseProduct ("com.zenvavo.muffinknightfree.15points.m");
		
	}
	
	private void OnButtonBuyPoints25Pressed(object sender, EventArgs ea)
	{
		PurchaseProduct("com.zenvavo.muffinknightfree.25points.m");
	}
	
	private void OnButtonBuyPoints50Pressed(object sender, EventArgs ea)
	{
		PurchaseProduct("com.zenvavo.muffinknightfree.50points.m");
	}
	
	private void OnButtonBuyPoints100Pressed(object sender, EventArgs ea)
	{
		PurchaseProduct("com.zenvavo.muffinknightfree.100points.m");
	}
	
	private void OnButtonGetPointsFreePressed(object sender, EventArgs ea)
	{
		TapJoyController.Instance.ShowOffers();
	}
	
	/// <summary>
	/// Each store path starts the purchase, hides the buy menu and shows the waiting text. When
	/// billing is unavailable, it shows the not-allowed message with a back button instead. The
	/// ChinaMobile branch does nothing. The result arrives later through the store events or
	/// OnAndroidCB.
	/// </summary>
	private void PurchaseProduct(string productId)
	{
		if(GConst.UseAmazonIAP)
		{
			if(AmazonIAPConnector.Instance.IsBillingAvailable())
			{
				AmazonIAPConnector.Instance.PurchaseProduct(productId);
				ShowBuyPointsMenu(false);
				buyPointsConnectionMessage.SetText(Language.Instance.GetText("WAIT_FOR_TRANSACTION_TO_FINISH"));
				ShowConnectionProgressMenu(true);
			}
			else
			{
				buttonBuyPointsConnectionBack.gameObject.SetActiveRecursively(true);
				buyPointsConnectionMessage.SetText(Language.Instance.GetText("YOU_ARE_NOT_ALLOWED_TO_MAKE_PAYMENTS"));
				ShowBuyPointsMenu(false);
				ShowConnectionProgressMenu(true);
			}
		}
		else if(GConst.ChinaMobile)
		{
		}
		else // not using amazon iap game version
		{
			if(GoogleIABManager.billSuported)
			{
				GoogleIAB.purchaseProduct(productId);
				ShowBuyPointsMenu(false);
				buyPointsConnectionMessage.SetText(Language.Instance.GetText("WAIT_FOR_TRANSACTION_TO_FINISH"));
				ShowConnectionProgressMenu(true);
			}
			else
			{
				buttonBuyPointsConnectionBack.gameObject.SetActiveRecursively(true);
				buyPointsConnectionMessage.SetText(Language.Instance.GetText("YOU_ARE_NOT_ALLOWED_TO_MAKE_PAYMENTS"));
				ShowBuyPointsMenu(false);
				ShowConnectionProgressMenu(true);
			}
		}
	}
	
	/// <summary>
	/// Perk slots are stored per character under the name of its PerkSlots value. The result is
	/// clamped to 0..5, so 7 gives 5 and -1 gives 0.
	/// </summary>
	public int PerksUnlocked()
	{
		int result = GamePlayController.Instance.PrefKeeper.GetValueCSPM<int> (PlayerType.CharacterType.PerkSlots.ToString(), 0);// getting perk slots for the character chosen
		return Mathf.Clamp(result, 0, 5); // get up to 5 possible slots, in a case where on some point there are more then what is possible
	}
	
	
	private void HideNextUnlockGroup()
	{
		nextUnlockText[(int)NextCharacterUnlockThumb.afterDeathSmall].transform.parent.gameObject.SetActiveRecursively(false);
		nextUnlockText[(int)NextCharacterUnlockThumb.afterDeathLarge].transform.parent.gameObject.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Walks UNLOCK_ORDER from the last entry back and stops at the latest character the muffins
	/// already cover; the entry after it in the order is the next unlock. If none is covered, card
	/// 0 is used. The remaining cost is the requirement minus the muffins owned, so 300 required
	/// with 120 owned gives 180.
	/// </summary>
	private void ShowNextUnlockGroup(NextCharacterUnlockThumb nextCharacterUnlockThumb, int totalMuffins)
	{
		CharacterCard nextUnlockCard = null;
		
		for (int i = GConst.UNLOCK_ORDER.Length -1; i >= 0; i--)
		{
			if (totalMuffins >= characterUpgradeMenus[(int)GConst.UNLOCK_ORDER[i]].muffinsRequiredToUnlock)
			{
				if ((int)GConst.UNLOCK_ORDER[i + 1] < characterUpgradeMenus.Items.Count)
				{
					nextUnlockCard = characterUpgradeMenus[(int)GConst.UNLOCK_ORDER[i + 1]];
				}
				break;
			}
		}
		if (nextUnlockCard == null)
		{
			nextUnlockCard = characterUpgradeMenus[0];
		}
		
		int muffinRequired = nextUnlockCard.muffinsRequiredToUnlock - totalMuffins;
		
		switch(nextCharacterUnlockThumb)
		{
		// The afterDeathSmall case writes to the entries at index afterDeathLarge and shows that
		// group while hiding the other; the next case does the reverse.
		case NextCharacterUnlockThumb.afterDeathSmall:
			nextUnlockThumb[(int)NextCharacterUnlockThumb.afterDeathLarge].material.mainTexture = ResourceLoader.LoadCharacterTexture(nextUnlockCard.playerType, true);
			
			nextUnlockText[(int)NextCharacterUnlockThumb.afterDeathLarge].SetText(Language.Instance.GetText("NEXT_UNLOCK") + " : ");
			GConst.SetRequiredText(textMeshRequiredSmall, textMeshUnlockCost, muffinRequired);
			
			nextUnlockText[(int)NextCharacterUnlockThumb.afterDeathLarge].transform.parent.gameObject.SetActiveRecursively(true);
			nextUnlockText[(int)NextCharacterUnlockThumb.afterDeathSmall].transform.parent.gameObject.SetActiveRecursively(false);
			break;
			
		case NextCharacterUnlockThumb.afterDeathLarge:
			nextUnlockThumb[(int)NextCharacterUnlockThumb.afterDeathSmall].material.mainTexture = ResourceLoader.LoadCharacterTexture(nextUnlockCard.playerType, true);
			GConst.SetRequiredTextLarge(nextUnlockText[(int)NextCharacterUnlockThumb.afterDeathSmall], textMeshRequiredLarge, muffinRequired);
			nextUnlockText[(int)NextCharacterUnlockThumb.afterDeathSmall].transform.parent.gameObject.SetActiveRecursively(true);
			nextUnlockText[(int)NextCharacterUnlockThumb.afterDeathLarge].transform.parent.gameObject.SetActiveRecursively(false);
			break;
			
		// The pause variant only sets the remaining count and the thumbnail;
		// ShowNextUnlockProgress handles its visibility.
		case NextCharacterUnlockThumb.pauseThumb:
			pauseNextCharacterUnlockMuffinCount.SetText(muffinRequired.ToString());
			pauseNextUnlockThumb.material.mainTexture = ResourceLoader.LoadCharacterTexture(nextUnlockCard.playerType, true);
			break;
		}
	}
	
	/// <summary>
	/// Hiding also stops the high-score tween and this component's AudioSource, which plays the XP
	/// loop.
	/// </summary>
	public void HidePerkSelectionMenu()
	{
		CheckSoundReactivation();
		groupAfterDeathMenu.SetActiveRecursively(false);
		if(buttonBackToMainMenuFromMultiplayerGC)
		{
			buttonBackToMainMenuFromMultiplayerGC.gameObject.SetActiveRecursively(false);
		}
		iTween.StopByName(textBelowXPBar.gameObject, "HighScoreTextAnimation");
		if(GConst.DemoOrPirated)
		{
			TapJoyController.Instance.HideAd();
		}
		audio.Stop();
	}
	
	/// <summary>
	/// True puts the button at its scene position with the start label. False moves and scales it
	/// to restartButtonRightTransform, uses the other label and sets RestartButtonInRightCorner.
	/// </summary>
	public void SetRestartbuttonPosition(bool toCenterPosition)
	{
		if(toCenterPosition)
		{
			restartButtonInRightCorner = false;
			buttonRestart.buttonText.SetText("TAP_HERE_TO_START");
			buttonRestart.transform.position = restartButtonInitPos;
			buttonRestart.transform.localScale = restartButtonInitScale;
		}
		else
		{
			restartButtonInRightCorner = true;
			buttonRestart.buttonText.SetText("TAP_HERE_TO_START_SP");
			buttonRestart.transform.position = restartButtonRightTransform.position;
			buttonRestart.transform.localScale = restartButtonRightTransform.localScale;
		}
	}
	
	
	
	/// <summary>
	/// Rebuilds the after-death screen: resets the restart button and XP bar, updates the points
	/// badge, then picks a perk layout from the slot count. Zero slots hide both lists and show the
	/// large next-unlock group. Otherwise the small group or a choose-perk text is shown, then one
	/// centred list or both lists, filled by AddPerksInList and scrolled to the saved picks.
	/// </summary>
	public void ShowPerkSelectionMenu()
	{
		SetMouseCursorActive(true);
		CheckSoundReactivation();
		groupAfterDeathMenu.SetActiveRecursively(true);
		if (!playHavenNotifier.ValueSet)
		{
			playHavenNotifier.hideBadge();
		}
		iTween.StopByName(textBelowXPBar.gameObject, "HighScoreTextAnimation");
		
		if(GConst.DemoOrPirated)
		{
			TapJoyController.Instance.ShowAd(0, Screen.height - 100);
		}
		textBelowXPBar.transform.localScale = textBelowXPBarInitialLocalScale;
		SetRestartbuttonPosition(true);
		XpProgressBar.gameObject.SetActiveRecursively(true);
		multiplierText.gameObject.SetActiveRecursively(false);
		
		AnimateLevelSelectIfNeeded();
		int lupPoints = GamePlayController.Instance.PrefKeeper.LevelUpPoints;
		
		// With zero points the badge is hidden; otherwise only its text is set and its visibility
		// is left as it is.
		if(lupPoints > 0)
		{
			notificationBadgeText.SetText(lupPoints.ToString());
		}
		else
		{
			notificationBadge.gameObject.SetActiveRecursively(false);
		}

		int totalMuffins = GamePlayController.Instance.PrefKeeper.MuffinCount;
		
		int perksUnlocked = PerksUnlocked();
		
		// Uses the raw stored slot count, not the clamped value from PerksUnlocked, so both lists
		// appear only when exactly 6 is stored.
		bool allPerkSlotsUnlocked = GamePlayController.Instance.PrefKeeper.GetValueCSPM<int> (PlayerType.CharacterType.PerkSlots.ToString(), 0) == 6;

		if (perksUnlocked == 0)
		{
			//no perk slots unlocked
			perkScrollList1.gameObject.SetActiveRecursively(false);
			perkScrollList2.gameObject.SetActiveRecursively(false);
			
			if (!AllCharactersHaveBeenUnlocked(totalMuffins))
				ShowNextUnlockGroup(NextCharacterUnlockThumb.afterDeathLarge, totalMuffins);
			else
				HideNextUnlockGroup();
			
			textBelowXPBar.gameObject.SetActiveRecursively(false);
	    }
		else
		{
			if (!AllCharactersHaveBeenUnlocked(totalMuffins))
			{
				ShowNextUnlockGroup(NextCharacterUnlockThumb.afterDeathSmall, totalMuffins);
				textBelowXPBar.gameObject.SetActiveRecursively(false);
			}
			else
			{
				HideNextUnlockGroup();
				textBelowXPBar.gameObject.SetActiveRecursively(true);
				if (!allPerkSlotsUnlocked)
				{
					textBelowXPBar.SetText("CHOOSE_YOUR_PERK");
				}
				else
				{
					textBelowXPBar.SetText("CHOOSE_YOUR_PERKS");
				}
			}

			if (!allPerkSlotsUnlocked)
			{
				// no more then 1 perk unlocked
				Vector3 oldPoz = perkScrollList1.transform.localPosition;
				oldPoz.x = 0;
				perkScrollList1.transform.localPosition = oldPoz;
				
				perkScrollList1.gameObject.SetActiveRecursively(true);
				perkScrollList2.gameObject.SetActiveRecursively(false);
				
				AddPerksInList(perksUnlocked, perkScrollList1);
			}
			else
			{
				//unlocked both perks
				perkScrollList1.transform.localPosition = oldPerkSelectPoz;
				perkScrollList1.gameObject.SetActiveRecursively(true);
				perkScrollList2.gameObject.SetActiveRecursively(true);
				
				AddPerksInList(perksUnlocked, perkScrollList1);
				AddPerksInList(perksUnlocked, perkScrollList2);
			}
			
			// Runs after the lists are filled so that ScrollToItemNumber has items to reach.
			SetPerkListToSelectedPerk();
		
		}

		GamePlayController.Instance.PrefKeeper.WriteAch2Prefs();
	}
	
	/// <summary>
	/// One-shot: when the game is waiting to reactivate sound, the flag is cleared and music and
	/// effects restart according to the stored settings. A setting left off stays off.
	/// </summary>
	private static void CheckSoundReactivation()
	{
		if(GamePlayController.Instance.WaitingSoundReactivation)
		{
			GamePlayController.Instance.WaitingSoundReactivation = false;
			
			if(PrefsWriter.GetValue<bool>("MusicOn", true))
			{
				GamePlayController.Instance.musicManager.StopCoroutine("FadeGameplayMusic");
				GamePlayController.Instance.musicManager.StartCoroutine("FadeGameplayMusic", false);
			}
			if(PrefsWriter.GetValue<bool>("SoundOn", true))
			{
				AudioUtils.SfxOn = true;
			}
		}
	}
	
	/// <summary>
	/// All characters count as unlocked once the muffins cover the last entry of UNLOCK_ORDER.
	/// </summary>
	private bool AllCharactersHaveBeenUnlocked(int totalMuffins)
	{
		int length = GConst.UNLOCK_ORDER.Length;
		
			return (totalMuffins >= characterUpgradeMenus[(int)GConst.UNLOCK_ORDER[length - 1]].muffinsRequiredToUnlock);
	}
	
	/// <summary>
	/// The level-select pulse runs only in single player, and only when the
	/// AnimateLevelSelectButton flag is set.
	/// </summary>
	private void AnimateLevelSelectIfNeeded()
	{
		if (GamePlayController.Instance.eventsHandler is SinglePlayer && ((SinglePlayer)GamePlayController.Instance.eventsHandler).AnimateLevelSelectButton)
		{
			StartCoroutine("LevelSelectAnimate");
		}
	}

	/// <summary>
	/// Pulses the button once a second and ends on its own once the after-death group is
	/// deactivated.
	/// </summary>
	private IEnumerator LevelSelectAnimate()
	{
		while (groupAfterDeathMenu.active)
		{
			buttonLevelSelect.gameObject.PunchScale(Vector3.one * 0.2f,1, 1.0f);
			yield return new WaitForSeconds(1.0f);
		}
	}
	
	/// <summary>
	/// Waits one second first, then pulses the level-up button each second while the after-death
	/// group stays active.
	/// </summary>
	public IEnumerator LvlUpCharactersAnimate()
	{
		yield return new WaitForSeconds(1.0f);
		while (groupAfterDeathMenu.active)
		{

				buttonLevelUpCharacters.gameObject.PunchScale(Vector3.one * 0.2f, 1,1.0f);
			
			yield return new WaitForSeconds(1.0f);
		}
	}
	
	/// <summary>
	/// Adds only missing items, so repeat calls do not duplicate. An empty list first gets
	/// PERK_NAME_0, then the loop starts at Count minus 1. If each CreateItem adds one to Count, 3
	/// unlocked perks on an empty list add names 0 to 3 with thumbs 0 to 3, and a second call
	/// starts at 3 and adds nothing. thumbsPerks needs at least perksUnlocked + 1 entries.
	/// </summary>
	private void AddPerksInList(int perksUnlocked, UIScrollList scrollList)
	{
		if (perksUnlocked > 0 && scrollList.Count == 0)
		{
			scrollList.CreateItem(scrollListItemPrefab, 0, Language.Instance.GetText("PERK_NAME_0"), thumbsPerks[0]);
		}
		
		for (int i = scrollList.Count - 1; i < perksUnlocked; i++)//items start from 0, and perksUnlocked start from 1, hence the -1
		{
			scrollList.CreateItem(scrollListItemPrefab, i, Language.Instance.GetText("PERK_NAME_" + (i + 1)), thumbsPerks[i + 1]);
		}
	}
	
	/// <summary>
	/// The high score key uses the loaded level minus 2. A run beats it only when strictly greater
	/// and not in local co-op; it is then stored, checked for achievements and posted. The run's
	/// muffins always join the stored total. Returns whether a new high score was set.
	/// </summary>
	public bool MuffinCountSet(int muffinsGathered)
	{
		bool newHighScore = false;
	
		string highscoreString = "LevelHighScore_" + (GamePlayController.Instance.LEVEL_ACTUALLY_LOADED - 2);
		int prefsHighScore = GamePlayController.Instance.PrefKeeper.LevelHighScore;
	
		if (prefsHighScore < muffinsGathered && PrefsWriter.PlayMode != PlayMode.MultiplayerCOOPLocal)
		{
			DebugMuffin.LogBari("New Highcore: " + muffinsGathered);
			newHighScore = true;
			GamePlayController.Instance.PrefKeeper.SetValueCSPM<int> (highscoreString, muffinsGathered);
			GamePlayController.Instance.PrefKeeper.LevelHighScore = muffinsGathered;
			AchievementManager.AchLevelHighscoreCheck(GamePlayController.Instance.LEVEL_ACTUALLY_LOADED, muffinsGathered);
			
			PostLeaderBoardHighScore(muffinsGathered);
		}
	
		int totalMuffins = GamePlayController.Instance.PrefKeeper.MuffinCount + muffinsGathered;
		GamePlayController.Instance.PrefKeeper.SetValueCSPM<int> ("TOTAL_COUNT", totalMuffins);
		GamePlayController.Instance.PrefKeeper.MuffinCount = totalMuffins;
	
		return newHighScore;
	}
	
	/// <summary>
	/// Maps the loaded level number to its leaderboard for cases 2 to 10; any other number posts
	/// nothing. The flag marks online co-op results.
	/// </summary>
	private void PostLeaderBoardHighScore(int muffinsGathered)
	{
		bool multiplayerOnline = (PrefsWriter.PlayMode == PlayMode.MultiplayerCOOPOnline);
		switch (GamePlayController.Instance.LEVEL_ACTUALLY_LOADED)
		{
			case 2:
				Achievements.PostLeaderboardResult(Achievements.Leaderboard.TotalMuffinsOnLevelBridge, muffinsGathered, multiplayerOnline);
				break;
			
			case 3:
				Achievements.PostLeaderboardResult(Achievements.Leaderboard.TotalMuffinsOnLevelForest, muffinsGathered, multiplayerOnline);
				break;
			
			case 4:
				Achievements.PostLeaderboardResult(Achievements.Leaderboard.TotalMuffinsOnLevelGraveyard, muffinsGathered, multiplayerOnline);
				break;
			
			case 5:
				Achievements.PostLeaderboardResult(Achievements.Leaderboard.TotalMuffinsOnLevelWindMill, muffinsGathered, multiplayerOnline);
				break;
			
			case 6:
				Achievements.PostLeaderboardResult(Achievements.Leaderboard.TotalMuffinsOnLevelCastle, muffinsGathered, multiplayerOnline);
				break;
			
			case 7:
				Achievements.PostLeaderboardResult(Achievements.Leaderboard.TotalMuffinsOnLevelGhostTown, muffinsGathered, multiplayerOnline);
				break;
			
			case 9:
				Achievements.PostLeaderboardResult(Achievements.Leaderboard.TotalMuffinsOnLevelLavaPit, muffinsGathered, multiplayerOnline);
				break;
			
			case 8:
				Achievements.PostLeaderboardResult(Achievements.Leaderboard.TotalMuffinsOnLevelChristmas, muffinsGathered, multiplayerOnline);
				break;
			
			case 10:
				Achievements.PostLeaderboardResult(Achievements.Leaderboard.TotalMuffinsOnLevelBeanstalk, muffinsGathered, multiplayerOnline);
				break;
		}
	}
	
	/// <summary>
	/// Called with the run's raw XP. The bonuses match SaveCurrentXpandHighscore, the saved values
	/// update at once, and the bar animation starts separately from the old saved XP.
	/// </summary>
	public void XpSet(int gatheredXP)
	{
		int currentPlayerLevel = GamePlayController.Instance.PrefKeeper.PlayerLevel;
		
		// for current level display
		int currentXPGathered = 0;
		// for total XP in pref keeper
		int totalXpGathered = 0;
		
		
		
		if(GConst.LEVEL_DIFFICULTY_XP_MULTIPLIER[GamePlayController.Instance.LEVEL_ACTUALLY_LOADED - 2] < 1)
		{
			currentXPGathered = Mathf.CeilToInt(gatheredXP * GConst.LEVEL_DIFFICULTY_XP_MULTIPLIER[GamePlayController.Instance.LEVEL_ACTUALLY_LOADED - 2]);
			totalXpGathered = currentXPGathered;
		}
		else
		{
			currentXPGathered = gatheredXP;
			totalXpGathered = Mathf.CeilToInt(currentXPGathered * GConst.LEVEL_DIFFICULTY_XP_MULTIPLIER[GamePlayController.Instance.LEVEL_ACTUALLY_LOADED - 2]);
		}
		
		// prestige mode
		if(GamePlayController.Instance.playerController.PrestigeModeLevel > 0)
		{
			totalXpGathered += Mathf.CeilToInt(gatheredXP * GConst.PRESTIGE_MODE_MULTIPLIER[GamePlayController.Instance.playerController.PrestigeModeLevel - 1] - gatheredXP);
		}
		// online bonus
		if(GamePlayController.Handler is MultiPlayerGC)
		{
			totalXpGathered += Mathf.CeilToInt(gatheredXP * 1.2f - gatheredXP);
		}
		
		int totalXPFromPrefs = GamePlayController.Instance.PrefKeeper.XP;
		int finalXP = totalXpGathered + totalXPFromPrefs;
		// In demo character mode, players at level 20 or above get no XP: the bar is drawn full
		// and the text reads max player level.
		if( !GConst.DemoModeCharacters || (currentPlayerLevel < 20) )
		{
			UpdatePointsAndStuff(currentPlayerLevel,finalXP);
			StartCoroutine(UpdateXPBarWithMultipliers(currentPlayerLevel,currentXPGathered,totalXPFromPrefs));
		}
		else
		{
		
			XpProgressBar.SetValues(0, DifficultyManager.PlayerLevelUpAt(currentPlayerLevel), DifficultyManager.PlayerLevelUpAt(currentPlayerLevel));
			playerLevelText.SetText(Language.Instance.GetText("MAX") + " " + Language.Instance.GetText("PLAYER_LEVEL"));
		}
		
		// Checks each level from index 1 against the player level that UpdatePointsAndStuff has
		// just saved. A level reached for the first time is stored as unlocked, reported to the
		// handler, queued as a popup and logged.
		for (int i = 1; i < GConst.LEVELS_UNLOCK_AT_PLAYERLEVEL.Length; i++)
		{
			string label = "LevelUnlocked" + i;
			if (!GamePlayController.Instance.PrefKeeper.GetLevelUnlock(label) &&
				GamePlayController.Instance.PrefKeeper.PlayerLevel >= DifficultyManager.PlayerLevelRequierdToUnlockLevel(i))
			{
				StartCoroutine("LevelSelectAnimate");
				GamePlayController.Instance.PrefKeeper.SetValueCSPM<bool>(label, true);
				GamePlayController.Instance.PrefKeeper.SetLevelUnlock(label, true);
				GamePlayController.Handler.OnUpdateRemoteLevelStatus(label, ((byte)1));
				
				Texture levelTexture = GamePlayController.Instance.levelThumbsMaterials[i-1].GetTexture("_MainTex");
				string unlockedTitle = Language.Instance.GetText("LEVEL_NAME_" + i) +"\n" + Language.Instance.GetText("LEVEL_UNLOCKED");
				
				if( (GamePlayController.Instance.eventsHandler is SinglePlayer) )
				{
					SinglePlayer sp = (SinglePlayer)GamePlayController.Instance.eventsHandler;
					// if to true the "here" button will be animated
					if(!GConst.UseChineseLmMob)
						sp.AnimateLevelSelectButton = true;
				
					// The tutorial variant of the popup adds a button that visits the newly
					// unlocked level.
					if(sp.TutorialMode)
					{
						GamePlayController.Instance.popUpSystem.AddLevelUnlockWithButtonsMessage(
							levelTexture,i,
							Language.Instance.GetText("TUTORIAL_FOREST_UNLOCKED_POPUP"),
							unlockedTitle,
							sp.OnVisitLevelForestClicked,OnPopUpHideOnClickClicked,
							GamePlayController.Instance.popUpSystem.popupWithThumbAndConfirmButtons,
							GamePlayController.Instance.popUpSystem.soundUnlock);
					}
					else
					{
						GamePlayController.Instance.popUpSystem.AddLevelUnlockedMessage(levelTexture,i,unlockedTitle,
						OnPopUpHideOnClickClicked,
						GamePlayController.Instance.popUpSystem.popupLevelUnlocked,
						GamePlayController.Instance.popUpSystem.soundUnlock);
					}
					
					GamePlayController.Instance.PrefKeeper.SetValueCS<bool>("noob at device", false);
				}
				else
				{
					GamePlayController.Instance.popUpSystem.AddLevelUnlockedMessage(levelTexture,i,unlockedTitle,
							OnPopUpHideOnClickClicked,
							GamePlayController.Instance.popUpSystem.popupLevelUnlocked,
							GamePlayController.Instance.popUpSystem.soundUnlock);
				}
				// tracks which level was played when another level got unlocked through XP
				Analytics.logEvent("LEVEL",GConst.LEVEL_NAMES[GamePlayController.Instance.LEVEL_ACTUALLY_LOADED - 2],"UNLOCK","XP UNLOCK",GConst.LEVEL_NAMES[i],1);
			}
		}
		// Run points are reset after saving, and the queued unlock popups are shown at once.
		GamePlayController.Handler.ResetPlayerPoints();
		GamePlayController.Instance.popUpSystem.ShowAllMessages();
	}

	

	
	
	
	public void OnPopUpHideOnClickClicked(object sender, EventArgs args)
	{
		GamePlayController.Instance.popUpSystem.HidePopUpMessage();
	}
		
	public void OnNewCharacterUnlockedAnyButtonPressed(object sender, EventArgs ea)
	{
	}

	/// <summary>
	/// Waits until the XP bar is active, then replays the gain in stages: base XP, the level
	/// difficulty bonus, the prestige bonus and the online bonus. Each stage gets a message, sounds
	/// and an UpdateXPBar run, and continues from the displayPlayerLevel and displayXpFromPrefs the
	/// previous stage left. Nothing animates when xpGathered is 0 or less; at the end the handler
	/// is told which level the bar reached.
	/// </summary>
	private IEnumerator UpdateXPBarWithMultipliers(int playerlevel,int xpGathered,int xpFromPrefs)
	{
		while(!XpProgressBar.gameObject.active)
		{
			yield return null;
		}
		
		
		displayPlayerLevel = playerlevel;
		displayXpFromPrefs = xpFromPrefs;
		
		XpProgressBar.SetValues(0, DifficultyManager.PlayerLevelUpAt(playerlevel), xpFromPrefs);
		playerLevelText.SetText(string.Format(Language.Instance.GetText("LEVEL_CHARACTER"), playerlevel.ToString()));
		
		
		if(xpGathered > 0) // adding multipliers play text if xp gathered non null
		{
			AnimateMultiplierMessage(xpGathered,"+" + xpGathered.ToString());
			AudioUtils.PlayClipAtPoint(xpMultiplierSound,transform.position);
			AudioUtils.PlayLoopingSound(audio,xpLoopSound);
			yield return StartCoroutine( UpdateXPBar(displayPlayerLevel,xpGathered) );
			AudioUtils.StopLoopingSound(audio,xpLoopSound);
			StopAnimateMultiplierMessage();
			
			// hide player level text if in another mode but single player
			if(!(GamePlayController.Handler is SinglePlayer))
			{
				playerLevelText.gameObject.SetActiveRecursively(false);
			}
			
			yield return new WaitForSeconds(0.5f);
			// level difficulty xp multiplier xp
			int multiplierXp = Mathf.CeilToInt(xpGathered * GConst.LEVEL_DIFFICULTY_XP_MULTIPLIER[GamePlayController.Instance.LEVEL_ACTUALLY_LOADED - 2] -xpGathered);
			int percent = Mathf.RoundToInt((GConst.LEVEL_DIFFICULTY_XP_MULTIPLIER[GamePlayController.Instance.LEVEL_ACTUALLY_LOADED - 2] - 1) * 100);
		
			if(  (multiplierXp > 0) && XpProgressBar.gameObject.active )
			{	
				AudioUtils.PlayClipAtPoint(xpMultiplierSound,transform.position);
				AnimateMultiplierMessage(multiplierXp,"+" + percent + Language.Instance.GetText("XP_BAR_MSG_LEVEL"));
				AudioUtils.PlayLoopingSound(audio,xpLoopSound);
				yield return StartCoroutine( UpdateXPBar(displayPlayerLevel,multiplierXp) );
				AudioUtils.StopLoopingSound(audio,xpLoopSound);
				StopAnimateMultiplierMessage();
				yield return new WaitForSeconds(0.1f);
			}
			
			// Prestige mode
			if(GamePlayController.Instance.playerController.PrestigeModeLevel > 0)
			{
				int prestigeXp = Mathf.CeilToInt(xpGathered * GConst.PRESTIGE_MODE_MULTIPLIER[GamePlayController.Instance.playerController.PrestigeModeLevel - 1] - xpGathered);
				percent = Mathf.RoundToInt((GConst.PRESTIGE_MODE_MULTIPLIER[GamePlayController.Instance.playerController.PrestigeModeLevel -1] - 1) * 100);
				if( (prestigeXp > 0) && XpProgressBar.gameObject.active)
				{
					AudioUtils.PlayClipAtPoint(xpMultiplierSound,transform.position);
					AnimateMultiplierMessage(prestigeXp,"+" + percent + "% " + GamePlayController.Handler.CurrentPrestigeModeTitle() + " " + Language.Instance.GetText("MULTIPLIER"));
					AudioUtils.PlayLoopingSound(audio,xpLoopSound);
					yield return StartCoroutine( UpdateXPBar(displayPlayerLevel,prestigeXp) );
					AudioUtils.StopLoopingSound(audio,xpLoopSound);
					StopAnimateMultiplierMessage();
					yield return new WaitForSeconds(0.1f);
				}
			}
			
			// online play
			if( !(GamePlayController.Handler is SinglePlayer ) )
			{
				// Fixed 20 percent online bonus; for example, 100 XP adds 20.
				int onlineXp = Mathf.CeilToInt(xpGathered * 1.2f - xpGathered);
				percent = Mathf.RoundToInt(20);
				if( (onlineXp > 0) && XpProgressBar.gameObject.active)
				{
					AudioUtils.PlayClipAtPoint(xpMultiplierSound,transform.position);
					AnimateMultiplierMessage(onlineXp,"+" + percent + Language.Instance.GetText("XP_BAR_MSG_ONLINE"));
					AudioUtils.PlayLoopingSound(audio,xpLoopSound);
					yield return StartCoroutine( UpdateXPBar(displayPlayerLevel,onlineXp) );
					AudioUtils.StopLoopingSound(audio,xpLoopSound);
					StopAnimateMultiplierMessage();
					yield return new WaitForSeconds(0.1f);
				}
				playerLevelText.gameObject.SetActiveRecursively(true);
			}
			GamePlayController.Handler.OnFinishedUpdatingXPBar(this, displayPlayerLevel);
		}
	}
	
	/// <summary>
	/// Shows the message and slides it 1 unit to the left over 2 seconds under a named tween that
	/// StopAnimateMultiplierMessage can stop. multiplierXp is not used.
	/// </summary>
	public void AnimateMultiplierMessage(int multiplierXp, string message)
	{
		multiplierText.SetText(message);
		multiplierText.gameObject.SetActiveRecursively(true);
		multiplierText.gameObject.MoveBy(new Vector3(-1.0f,0,0),2.0f,0.0f,"MultiTextMoveByAnime");
	}
	
	public void StopAnimateMultiplierMessage()
	{
		iTween.StopByName(multiplierText.gameObject, "MultiTextMoveByAnime");
		multiplierText.gameObject.SetActiveRecursively(false);
		multiplierText.transform.position = multiplierTextPoz;
	}
	
	/// <summary>
	/// Animates xpGathered on top of the XP already shown. If the sum stays below the level
	/// threshold, the bar fades to it; otherwise OnPlayerLevelChangedXpUpdate fills the bar and
	/// rolls over levels. The display fields advance afterwards. For example, 80 shown plus 50
	/// gained with a threshold of 100 takes the level-up path and leaves 30 on the next level.
	/// </summary>
	public IEnumerator UpdateXPBar(int currentPlayerLevel, int xpGathered)
	{
		XpProgressBar.RelativeSpeed = xpGathered;
		if (XpProgressBar.gameObject.active)
		{
			if ((xpGathered + displayXpFromPrefs) < DifficultyManager.PlayerLevelUpAt(currentPlayerLevel))
			{
				XpProgressBar.StopCoroutine("SetBarToValueFade");
				yield return XpProgressBar.StartCoroutine("SetBarToValueFade", (xpGathered + displayXpFromPrefs));
			}
			else
			{
				yield return StartCoroutine(OnPlayerLevelChangedXpUpdate(xpGathered + displayXpFromPrefs,currentPlayerLevel));
			}
			
			UpdateDisplayPointsAndStuffAfterXpBar(currentPlayerLevel,(xpGathered + displayXpFromPrefs));	
		}
		RefreshPointsText();
	}

	private void SetMouseCursorActive(bool value)
	{
		if (mouseCursor)
			mouseCursor.gameObject.active = value;
	}
	
	/// <summary>
	/// Creates the cursor only once, hides the system cursor, and leaves the new cursor inactive.
	/// </summary>
	private void InitializeMouseCursor()
	{
		if (!mouseCursor)
		{
			mouseCursor = (GUITexture)Instantiate(mouseCursorPrefab);
			Screen.showCursor = false;
			SetMouseCursorActive(false);
		}
	}
	
	private void Update()
	{
		// Polls controller input only while timeScale is 0, as it is during pause.
		if(Time.timeScale == 0.0f) // hopefully just for pause
		{
			DebugMuffin.LogBari("3");
			InputPoller.UpdateMogaState();
		}
	}
	
	private void OnApplicationPause(bool pause)
	{
		// When the app returns from the background in demo builds outside the Korean and Chinese
		// builds, offer-wall currency is copied into prefs.
		if(GConst.DemoOrPirated && !GConst.KoreanOnlyBuild && !GConst.ChineseOnlyBuild && pause == false)// on resume application from background update the tapjoy currency
		{
			if(TapJoyController.Instance)
			{
				TapJoyController.Instance.TapJoyPointsToPrefs();
			}
		}
	}
	
	/// <summary>
	/// Rolls the shown XP over level thresholds to find the level and XP the bar now shows; for
	/// example, level 4 with 150 XP and a threshold of 100 gives level 5 with 50. At level 350 with
	/// a full bar nothing changes.
	/// </summary>
	private void UpdateDisplayPointsAndStuffAfterXpBar(int currentPlayerLevel, int currentDisplayXP)
	{
		if( (currentPlayerLevel == 350) && (currentDisplayXP >= DifficultyManager.PlayerLevelUpAt(currentPlayerLevel)) )
		{
			return;
		}
		
		while (currentDisplayXP >= DifficultyManager.PlayerLevelUpAt(currentPlayerLevel))
		{
			currentDisplayXP -= DifficultyManager.PlayerLevelUpAt(currentPlayerLevel);
			currentPlayerLevel++;
		}
		
		displayPlayerLevel = currentPlayerLevel;
		displayXpFromPrefs = currentDisplayXP;
	}
	
	/// <summary>
	/// For each threshold crossed while the bar is active, it fills the bar, subtracts the
	/// threshold, raises the level, plays the level-up animation, empties the bar, updates the
	/// points badge and starts filling the remainder. At level 350 it fills the bar and stops.
	/// </summary>
	private IEnumerator OnPlayerLevelChangedXpUpdate(int xp, int pLevel)
	{
		while(xp >= DifficultyManager.PlayerLevelUpAt(pLevel) && XpProgressBar.gameObject.active)
		{
			if(pLevel == 350)
			{
				yield return XpProgressBar.StartCoroutine("SetBarToValueFade",DifficultyManager.PlayerLevelUpAt(pLevel));
				yield break;
			}
			XpProgressBar.changing = true;
			XpProgressBar.StopCoroutine("SetBarToValueFade");
			yield return XpProgressBar.StartCoroutine("SetBarToValueFade", DifficultyManager.PlayerLevelUpAt(pLevel));
			xp -= DifficultyManager.PlayerLevelUpAt(pLevel);
			pLevel++;
			XpBarLevelUpAnimation(pLevel);
			XpProgressBar.SetValues(0, DifficultyManager.PlayerLevelUpAt(pLevel), 0);
			NotificationBadgeAnimation(GamePlayController.Instance.PrefKeeper.LevelUpPoints.ToString());
			XpProgressBar.StopCoroutine("SetBarToValueFade");
			XpProgressBar.StartCoroutine("SetBarToValueFade", xp);
		}
	}
	
	/// <summary>
	/// Stores the result of adding XP. While XP reaches the current level's threshold, the
	/// threshold is subtracted, the level rises and one level-up point is gained. For example,
	/// level 3 with 250 XP and thresholds 100 and 120 ends at level 5 with 30 XP and 2 more points.
	/// Level, XP and points go to both prefs and the PrefKeeper properties.
	/// </summary>
	public void UpdatePointsAndStuff(int currentPlayerLevel, int currentXP)
	{
		int pointsGain = GamePlayController.Instance.PrefKeeper.LevelUpPoints;
		
		// In the single-player tutorial, a coming level-up shows tutorial message 5 before the
		// loop runs.
		if( (GamePlayController.Instance.eventsHandler is SinglePlayer)
			&& ((SinglePlayer)GamePlayController.Instance.eventsHandler).TutorialMode
			&& (currentXP >= DifficultyManager.PlayerLevelUpAt(currentPlayerLevel)) )
		{
			((SinglePlayer)GamePlayController.Instance.eventsHandler).CheckAndShowTutorialMessage(5);
		}
		
		while (currentXP >= DifficultyManager.PlayerLevelUpAt(currentPlayerLevel))
		{
			// At level 350 the XP is capped at that level's threshold and no further points are
			// given.
			if(currentPlayerLevel >= 350)
			{
				currentXP = DifficultyManager.PlayerLevelUpAt(currentPlayerLevel);
				break;
			}
		
			pointsGain++;
			currentXP -= DifficultyManager.PlayerLevelUpAt(currentPlayerLevel);
			currentPlayerLevel ++;
			currentPlayerLevel = Mathf.Clamp (currentPlayerLevel, 0, 350);
			
			// Single player shows the rating popup on reaching level 20, 30, 35, 40, 45 or 50.
			if(GamePlayController.Handler is SinglePlayer)
			{
				if(currentPlayerLevel == 20 || currentPlayerLevel == 30 || currentPlayerLevel == 35 || currentPlayerLevel == 40 || currentPlayerLevel == 45 || currentPlayerLevel == 50)
				{
					SinglePlayer sp =  (SinglePlayer)GamePlayController.Instance.eventsHandler;
					sp.ShowRateTheGamePopup();
				}
			}
		}
		
		GamePlayController.Instance.PrefKeeper.SetValueCS<int>("L.U.P.",pointsGain);
		GamePlayController.Instance.PrefKeeper.LevelUpPoints = pointsGain;
		GamePlayController.Instance.PrefKeeper.SetValueCSPM<int>("PLAYER_LEVEL",currentPlayerLevel);
		GamePlayController.Instance.PrefKeeper.PlayerLevel = currentPlayerLevel;
		GamePlayController.Instance.PrefKeeper.SetValueCSPM<int>("XP",currentXP);
		GamePlayController.Instance.PrefKeeper.XP = currentXP;
		
		
		AchievementManager.AchPlayerLvlNrCheck(currentPlayerLevel);
		
	}
	
	/// <summary>
	/// Shows the queued popups after half a second.
	/// </summary>
	private IEnumerator DelayedShowUnlockMessage()
	{
		yield return new WaitForSeconds(0.5f);
		GamePlayController.Instance.popUpSystem.ShowAllMessages();
	}
	
	/// <summary>
	/// Punches the bar frame and the level text, and writes the max-level text at 350 or above,
	/// otherwise the new level number.
	/// </summary>
	private void XpBarLevelUpAnimation(int newPlayerLevel)
	{
		XpProgressBarFrame.gameObject.PunchScale(Vector3.one * 0.18f, 1,0);
		
		if(newPlayerLevel >= 350)
		{
			playerLevelText.SetText(Language.Instance.GetText("MAX") + " " + Language.Instance.GetText("LEVEL"));
		}
		else
		{
			playerLevelText.SetText(string.Format(Language.Instance.GetText("LEVEL_CHARACTER"), newPlayerLevel.ToString()));
		}
		playerLevelText.gameObject.PunchScale(Vector3.one * 0.18f, 1,1.0f);
	}
	
	/// <summary>
	/// Makes the badge visible even if it was hidden for zero points, then punches it and sets the
	/// count.
	/// </summary>
	private void NotificationBadgeAnimation(string lupPoints)
	{
		notificationBadge.gameObject.SetActiveRecursively(true);
		notificationBadge.gameObject.PunchScale(Vector3.one * 0.18f, 1,0);
		
		notificationBadgeText.SetText(lupPoints);
	}
	
	/// <summary>
	/// Reads the current level-up points from PrefKeeper, so it must run after every change to
	/// them.
	/// </summary>
	public void RefreshPointsText()
	{
		pointsText.SetText(Language.Instance.GetText("POINTS") + ": \n" + GamePlayController.Instance.PrefKeeper.LevelUpPoints);
	}
	
	/// <summary>
	/// Showing the popup disables the character cards behind it, and hiding re-enables them. The
	/// popup is instantiated once, with its buttons wired and its text meshes registered for
	/// language updates; later calls reuse it. In ChinaMobile builds, showing just leaves the
	/// upgrade menu instead.
	/// </summary>
	public void ShowBuyMoreCharactersPopUp(bool value)
	{
		if(!GConst.Use3rdPartyAppStores)
		{
			MainMenuView.InitGoogleBillingWithProducts();
		}
		if(!GConst.ChinaMobile)
		{
			GamePlayController.Instance.SetEnableCharCardsInBackground(!value, null);
		}
		
		if(value)
		{
			if(GConst.ChinaMobile)
			{
				OnButtonBackFromLvlUpCharactersPressed(this,EventArgs.Empty);
			}
			else
			{
				if(popupBuyAllCharacters)
				{
					popupBuyAllCharacters.gameObject.SetActiveRecursively(true);
				}
				else
				{
					popupBuyAllCharacters = (PopUpScreenshotsLevels)Instantiate(popupBuyAllCharactersPrefab);
					popupBuyAllCharacters.gameObject.AddNewTextMeshesToLanguageUpdates();
					popupBuyAllCharacters.buttonGetFullVersion.clicked += OnButtonBuyFullGamePressed;
					popupBuyAllCharacters.buttonDismissPopup.clicked += OnButtonBuyLaterPressed;
					popupBuyAllCharacters.buttonUnlockAllLevels.clicked += OnButtonBuyOtherCharactersPressed;
					GConst.PrepForKorean(popupBuyAllCharacters.buttonGetFullVersion.transform.parent,popupBuyAllCharacters.buttonUnlockAllLevels.transform.parent.gameObject,-1.023897f);
				}
				
				popupBuyAllCharacters.buyLevelsText.SetText(textUnlockAllCharactersPrice);
			}
		}
		else
		{
			if(popupBuyAllCharacters)
			{
				popupBuyAllCharacters.gameObject.SetActiveRecursively(false);
			}
		}
	}
	
	/// <summary>
	/// Caches the all-characters price so that a popup created later also shows it, and updates a
	/// popup that already exists.
	/// </summary>
	private void  PopulateDemoPopUpPrices(List<StoreKitProduct> productList)
	{
		foreach (StoreKitProduct p in productList)
		{	
			if(p.productIdentifier == "com.zenvavo.muffinknightfree.allcharacters")
			{
				textUnlockAllCharactersPrice = (Language.Instance.GetText("UNLOCK") + "\n" + p.price + " " + p.currencyCode);
				if(popupBuyAllCharacters)
				{
					popupBuyAllCharacters.buyLevelsText.SetText(textUnlockAllCharactersPrice);
				}
			}
		}
	}
	
}
