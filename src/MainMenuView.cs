/*
 * Holds the main menu's editor-wired references (buttons, text meshes, pools, marker transforms,
 * audio clips) along with fixed purchase point amounts, LAN connection constants and the flags
 * that track a multiplayer session. Every frame it reapplies screen orientation and polls
 * controller state. Shared objects are found or created lazily and cached in private fields on
 * first access: the single menu instance, every DraggButton in the scene, and the Chinese logo.
 * Language clicks load a language, relabel the options button and return to the options menu.
 * PolliCloud reads a stored slot value from iCloud and falls back to -1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using P31RestKit.JSON;
using JsonFx.Json;
using System.Timers;
using System.Linq;

/// <summary>
/// Main menu view.
/// </summary>
public partial class MainMenuView : MonoBehaviour {
	
	/// <summary>
	/// Point amounts for the five purchasable products, rising from 5 to 100; they line up with the
	/// five buyPoints buttons declared further down.
	/// </summary>
	private const int product1Points = 5;
	private const int product2Points = 15;
	private const int product3Points = 25;
	private const int product4Points = 50;
	private const int product5Points = 100;
	
	private const int LISTEN_PORT = 25000;
	private const bool USE_NAT = false;
	private const float CONNECTION_TIMEOUT_LIMIT = 4f;
	private const float SERVER_SLOT_TIMEOUT_LIMIT = 0.9f;
	private const float HOST_LIST_REFRESH_RATE = 0.1f;
	
	#region Public variables exposed to editor	
	public LoadAssetBundles assetLoader;
	public GUITexture mouseCursorPrefab;
	
	//Korean warning rating sign gameObject
	public GameObject koreanRatingSignPrefab;
	
	//Loading screen
	public LoadingScreen loadingScreen;
	public LoadingScreen loadingScreenFriends;
	
	//Knights Positons in MainScreen
	public GameObject knightRed;
	public GameObject knightBlue;
	public GameObject muffinLarge;
	public PopUpWithConfirmButtons popupWithDescriptionAndConfirmButtons;
	
	//Loading Screen Picture Position
	public Transform loadingScreenPos;
	public Transform loadingScreenPosOpenfeint;
	
	//Positons
	public Transform knightRedPosMainEnd;
	public Transform knightRedPosMainEndOpenfeint;
	
	public Transform knightRedPosOutside;
	
	public Transform knightRedPosMulti;
	public Transform knightRedPosMultiOpenfeint;
	public Transform knightBluePosOutside;
	
	public Transform knightBluePosMulti;
	public Transform knightBluePosMultiOpenfeint;
	
	public GameObject iCloudSyncIcon;
	
	//Sprites
	public Transform logoMuffinKnight;
	public GameObject logoMuffinKnightChinesePrefab;
	GameObject logoMuffinKnightChinese;
	
	public Transform muffinPosMain;
	public Transform muffinPosMulti;
	
	public Transform muffinPosOutside;
	
	// The name of the game
	private const string GAME_NAME = "Muffin Knight";
	
	/// <summary>
	/// Defaults to 1 but is public, so the value set in the Unity inspector takes precedence.
	/// </summary>
	public int maxNetworkPlayers = 1;
	public PlayHavenNotifierView playHavenNotifier;
  public SliderMenu slidingMenuMultiplayer;
        //GameCenter matches
        public SliderMenu slidingMenuGameCenter;
	
	//Menu: Main 
	public SliderMenu slidingMenuExtras;
    public Transform slidingMenuExtrasGFPosition;
    private Vector3 slidingMenuExtrasInitialPosition;
	
	//Menu: Single player button
	public Button buttonSinglePlayer;
	
	// Menu: Multiplayer button
	public Button buttonMultiplayer;	
	
	// Menu: Options button
	public Button buttonOptions;
	public Button buttonOptionsTopRight;
	public Button buttonOptionsTopLeft;
	public Button buttonOptionsLowerRight;
	
	public Button buttonAchievements;
	public Button buttonLeaderboards;
	public Button buttonOpenfeint;
	public Button buttonNearMe;
	public Button buttonMoreGamesChinaMobile;
	
	// Menu: More Apps button
	public Button buttonTheApps;
	
	public Button buttonGameCenter;
	
	public PopUpScreenshotsLevels popupBuyAllLevelsPrefab;
	
	// Menu: Multiplayer submenu
	
	// Online
	public Button buttonMultiplayerOnline;
	
	// Online: Other player's level
	public Button buttonOtherPlayerLevel;
	
	// Local
	public Button buttonMultiplayerLocal;
	
	// Local: Versus
	public Button buttonLocalVersus;

	// Local: Coop
	public Button buttonLocalCoop;

	// Local: Back
	public Button buttonBackLocalModeMenu;	
	
	// Online: Versus
	public Button buttonOnlineVersus;

	// Online: Coop
	public Button buttonOnlineCoop;

	// Online: Back
	public Button buttonBackOnlineModeMenu;	
	
	public GameObject mainMenuLowerBar;
	
	public Transform logoPositionAndroid;
	
	/////////////////////////////////////////////
	// Options menu Buttons:
	
	// Back in menu
	public Button buttonBackOptions;
	
	// The credits ! 
	public Button buttonCredits;
	public Button buttonSoundToggle;
	public Button buttonMusicToggle;
	public Button buttonGameFeedToggle;
	
	// Restore app purchases
	public Button buttonRestorePurchases;
	public Button buttonPurchaseFullVersionKorean;
	
	// Bluetooth help
	public Button buttonBluetoothHelp;
	
	// Languages
	public Button buttonLanguage;
	public Button buttonBackLanguages;
	public LanguageButton[] languageButtons;
	public TextMesh textNumberPlayerSlot;
	
	
	/////////////////////////////////////////////
	// Options sub-menu buttons
	
	// Bluetooth arcade mode
	public Button buttonBluetoothToggle;
	public Button buttonBluetoothHelpBack;
  
  // Wii Controls
  public Button buttonJoystickUpToggle;
  public Button buttonJoystickUpToggleMac;
  
  // VFX
	public Button buttonVfxToggle;
	
	// Move Joystick, Fire/Jump buttons
  public Button buttonCustomizeButtonPositions; 
  
  // Character slots
  public Button buttonCharacterSlots; 
  public Button buttonBackCharacterSlots;
  
  // Back Mode Slots
  public Button buttonBackPlayerModes;
  
  // Back from Credits
  public Button buttonBackCredits;
  
  // Back Camera to show buttons
  public Camera buttonPostionCamera;
  
  // Reset touch button positions
  public Button buttonResetButtonPositions;  
  
  // Back in joystick customization 
  public Button buttonBackButtonPositions;
	
	// Back from Moga Pro tutorial
	public Button buttonBackMoga;

	// Back from Moga Pro tutorial
	public Button buttonBackMogaPro;
	
	
	// Play levels select
	public Button buttonBackLevelSelect; 
  public Button buttonPlayLevelSelect;

  public Button buttonGCFindMatch;
  public GameObject checkmarkAcceptMultiplayerMatches;
  public TextMesh textAcceptMultiplayerMatches;
  public GameObject checkmarkLoadingAnimation;
  
	public Button buttonBackLevelSelectWL; 
  public Button buttonPlayLevelSelectWL;
  public Button buttonPlayLevelSelectGC;
  public Button buttonBackLevelSelectGC;
  
  /////////////////////////////////////////////
	// Multiplayer 
 
	// Join host
	public Button buttonJoin;

	// Create wi-fi server
	public Button buttonCreateWifiServer;
	
	// Back from multiplayer (local)
	public Button buttonBackLocalMultiplayer;
	
  // Multiplayer about
  public Button butonAboutMultiplyer;
	
	// Back from multiplayer Help
	public Button buttonBackMultiplayerHelp;
	
	// Establish manual connection
	public Button buttonManualConnect; 
	public Button buttonManualConnectEstablishConnection;
	public TextMesh textManualConnectMessage;
	
	
	// Back from lobby
	public Button buttonBackLobby;
	
  /////////////////////////////////////////////
	// More apps
  
  public Button buttonAwesomeGames;
  public TextMesh textAwesomeGames;
	public Button buttonBackAwesomeGames;
	public Button buttonPredators;
	public Button buttonSuperCrateBox;
	public Button buttonGB;
	public Button buttonPocketRPG;
	public Button buttonMoreGames;
	
	
	// Social button
	public Button buttonYouTube; 
	public Button buttonFacebook; 
	public Button buttonTwitter;
	
	
	// Exit button
	public Button buttonQuit;
	public Button UnauthorizedUserMsg;
	
	// Popup window
	public PopUpWindow popUpWindow;
	public PopUpStatusWindow popupStatusMessage;
	public PopUpWithConfirmButtons popupSignIntoFacebook;
	
	//Pools
	public Transform characterSlotsPool;
	ObjectPool<Button> characterSlots;
	public Transform playerModesPool;
	ObjectPool<Button> playerModes;
	public UIScrollList levelSelectScrollList;
  public UIScrollList levelSelectScrollListWL;
  public UIScrollList levelSelectScrollListGC;
  
	// Multiplayer
	public TextField textFieldIp;
	
	//Audio
	public MusicManager musicManager;
	public AudioClip soundPop;
	public AudioClip soundUnlock;
	public AudioClip soundFairydust;
	
	public Transform hostButtonsPool;
	public ObjectPool<HostButton> hostArray;
	public TextMesh purchaseStatusMessage;
	public Button buttonPurchaseFinish;
	
	public TextMesh textCurrentLanguage;
	public TextMesh textMeshSearchingForServers;
	public TextMesh textMeshNetworkRelatedMessages;
	public TextMesh textMeshMultiplayerStatus;
	public TextMesh textMeshLevelName;
	public TextMesh textMeshLevelInfo;
  public TextMesh textMeshLevelInfoWL;
  public TextMesh textMeshLevelInfoGC;
  public TextMesh textMeshPlayerInfoGC;
  public TextMesh textMeshServerInfoGC;
	public TextMesh textRennetixCredits;
	public TextMesh textServerIP;
	public TextMesh textLevelXpMultiplier;
	
	// how many muffins does it take to unlock each level
	public int[] levelsUnlockAMuffin;
	
	// at what level a player unlocks each level
	public int[] levelUnclockAtPlayerLevel;
	public Material[] levelMaterials;
	public Material levelLockMaterial;
	public Material starFullMaterial;
	public Material starEmptyMaterial;
  public TextMesh inGameMessageTextCentered;
	#endregion
	public float checkmarkHideDelay = 3f;
	/// <summary>
	/// Starts at -1, below any non-negative level number, so any real level compares higher than
	/// it.
	/// </summary>
	int maxLevelUnlocked = -1;
	public TextMesh buyPointsMenuCurrentPoints;
	
	string textUnlockAllLevelsPrice = "Unlock";
	private MeshRenderer checkmarkSoundFx;
	private MeshRenderer checkmarkMusic;
	private MeshRenderer checkmarkVoiceFx;
	private MeshRenderer checkmarkGameFeed;
	private MeshRenderer checkmarkJoystickUp;
	private MeshRenderer checkmarkJoystickUpMac;
	private MeshRenderer checkmarkBluetoothArcade;
	
	/// <summary>
	/// Unlike the other popups, which are assigned in the editor, this message object is created
	/// when the component is constructed, so it is never null.
	/// </summary>
	private PopUpMessageWithConfirmButtons popUpMessage = new PopUpMessageWithConfirmButtons();
	private PopUpScreenshotsLevels popupBuyAllLevels;
	
	private GUITexture mouseCursor;
	
	/// <summary>
	/// Nested lookup: an outer int key maps to a table of string keys with int scores. It is only
	/// declared here and stays null until something assigns it.
	/// </summary>
	Dictionary<int, Dictionary<string, int>> friendsScores;
	
	/// <summary>
	/// Runs once per frame. Orientation is enforced on every frame rather than once, so a later
	/// orientation change is overridden on the next frame. Moga controller state is refreshed here,
	/// so reads elsewhere see at most one frame of delay.
	/// </summary>
	void Update() {
		ConditionalCompile.SetScreenOrientation(true);
    // Moga Pro implementation
		InputPoller.UpdateMogaState();
	}
	
  private static MainMenuView singleInstance = null;
  /// <summary>
  /// Lazy singleton. The first access searches the scene with FindObjectOfType and caches the
  /// result. Unity's == null is also true for a destroyed object, so a destroyed instance triggers
  /// a new search. If no MainMenuView exists, null is returned, nothing is cached, and the search
  /// repeats on the next access.
  /// </summary>
  public static MainMenuView Instance
    {
    get {
        if(singleInstance == null)
        {
            singleInstance = (MainMenuView)FindObjectOfType(typeof(MainMenuView));
        }
        return singleInstance;
        }
    }
	
	/// <summary>
	/// Caches every active DraggButton found on first access. FindObjectsOfType returns an empty
	/// array rather than null, so even an empty result is cached and never searched again. Buttons
	/// created or activated afterwards are not included.
	/// </summary>
	DraggButton[] DraggButtons {
		get {
			if(draggButtons == null) {
				draggButtons = (DraggButton[]) FindObjectsOfType(typeof(DraggButton));
			}
			return draggButtons;
		}
	}
	DraggButton[] draggButtons;
	float receivedScrollPos;
	
	  bool showingMatchMakingLoadingAnimation = false;
	  /// <summary>
	  /// Static, so one list is shared by all instances and outlives scene reloads of this view.
	  /// </summary>
	  public static List<string> consumingProducts = new List<string>();
	
	private Renderer otherPlayerLevelRenderer;
	
	/// <summary>
	/// Creates the Chinese logo from its prefab on first use and then reuses it. Unity's bool
	/// conversion treats a destroyed logo as missing, so a destroyed logo is re-instantiated.
	/// Without a prefab this returns null each time.
	/// </summary>
	GameObject LogoMuffinKnightChinese	{
		get {
			if (logoMuffinKnightChinese) {
				return logoMuffinKnightChinese;
			}
			
			if (logoMuffinKnightChinesePrefab) {
				logoMuffinKnightChinese = (GameObject)Instantiate(logoMuffinKnightChinesePrefab);
			}
			
			return logoMuffinKnightChinese;
		}
	}
	
	/// <summary>
	/// Unity calls this when the app is paused or resumed; nothing happens here in either case.
	/// </summary>
	void OnApplicationPause(bool pause) {
	}
	
	public Button buttonBuyPoints5;
	public Button buttonBuyPoints15;
	public Button buttonBuyPoints25;
	public Button buttonBuyPoints50;
	public Button buttonBuyPoints100;
	
	bool findMatchPressed = false;
	bool isProgrammaticRequest;
	
	public Button buttonBackFromBuyPointsMenu;
	
	public Button buttonForceUnlockLevel;
  public Button buttonBuyMorePoints;
  public TextMesh availablePoints;
	
	public GameObject groupBuyPointsMenu;
	
	/// <summary>
	/// The language is loaded before the label is set, so GetText resolves through the new
	/// language. The label key is the enum name in capitals, for example English gives "ENGLISH".
	/// If the sender is not a LanguageButton, nothing is loaded or relabelled, but the menu still
	/// closes and options still reopen.
	/// </summary>
	public void OnButtonLanguageClicked(object sender, EventArgs ea) {
		LanguageButton languageButton = sender as LanguageButton;
		if (languageButton) {
			Language.Instance.LoadLanguage(languageButton.language);
			TextMeshExtensions.SetText(buttonLanguage.buttonText, Language.Instance.GetText(Language.Instance.CurrentLanguage.ToString().ToUpper()), true);
		}
		// Deactivates the parent of the back button, which hides the whole language menu group and
		// not just the button.
		buttonBackLanguages.transform.parent.gameObject.SetActiveRecursively(false);
		ShowOptionsMenu(true);
	}
	
	/// <summary>
	/// Repeat calls do nothing once the cursor exists. The system cursor is hidden only when the
	/// texture cursor is created, so only the instantiated GUITexture shows.
	/// </summary>
	void InitializeMouseCursor() {
		if (!mouseCursor) {
			mouseCursor = (GUITexture)Instantiate(mouseCursorPrefab);
    		Screen.showCursor = false;
		}
	}
	
  int selectedLevel;
  
	/// <summary>
	/// The sender must be a boxed int holding a SystemLanguage value; any other type makes the
	/// unboxing cast throw InvalidCastException.
	/// </summary>
	void OnFinishedUpdatingTexts(object sender, EventArgs ea) {
		SystemLanguage language = (SystemLanguage)((int)sender);
	} 

	List<StoreKitProduct> productsToBuy;
	bool inPurchase = false;

	bool serverInitialized = false;
	
	LanBroadcastService lanBroadcastService;
	NetworkView netView;
	List<HostInfo> hostInfoMessagesReceived;
	HostInfo serverConnectedToInfo;
	
	bool mustPollHostList;
		
	/// <summary>
	/// These flags hold session progress between frames and callbacks. Each of the
	/// otherEnteredMainMenu, levelsReceivedFromPeer and showLevelSelect flags has a matching Ack
	/// flag declared below.
	/// </summary>
	bool waitingUntilClientReceivesServerPlayerType = false;
	bool levelsReceivedFromPeer = false;
    bool invitedToPlay = false;
	bool initiatedOnlineMultiplayer = false;
	
	bool serverDecided = false;
	
	double connectionTime;
	
	bool isOnlineServer = false;
	bool sentDevicePerformance = false;
	bool otherEnteredMainMenu = false;
	bool showLevelSelect = false;
	bool otherEnteredMainMenuAck = false;
	bool levelsReceivedFromPeerAck = false; 
	bool showLevelSelectAck = false;
	
	bool waitingForMusicRestart = false;
	
	/// <summary>
	/// Stays -1 until a value from the other device is stored, so any non-negative value means one
	/// has arrived.
	/// </summary>
	int otherDevicePerformance = -1;
	
	bool isGCInterface = false;
	
	
	/// <summary>
	/// Returns the int stored under the slot 0 key only when iCloud is available and the key
	/// exists. Otherwise it returns -1, so callers cannot tell an unavailable iCloud from a missing
	/// key.
	/// </summary>
	int PolliCloud() {
		if (iCloudPrefsManager.ICloudAvailable) {
			if (iCloudBinding.hasKey("PrestigeModeSlot_0")) {
	      return iCloudBinding.intForKey("PrestigeModeSlot_0");
	    }
		}
		
    return -1;
	}
}
