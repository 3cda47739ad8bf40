/*
 * Runs the gameplay scene as a singleton MonoBehaviour, so other code reaches it through Instance
 * and reaches the active game mode through the static Handler. Awake registers the instance, works
 * out the level number, and adds one BaseGameMode component chosen by PlayMode and by whether the
 * beanstalk level is loaded. It then loads that level additively and logs a page view. Start and
 * OnDestroy attach and detach the Game Center match events. Those events lead to
 * StartMultiplayerGCMatch, which either asks the peer for its play mode and waits for the answer,
 * or picks online co-op, and then reloads the main menu. The many static ...GC methods pass
 * incoming byte payloads to the mode only when it is the expected multiplayer type. The rest of
 * the class drives the HUD: extra-life icons, rage and boss bars, the perk slowdown cooldown and
 * the real-time countdown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FenveDor.InappPurchasing;
using System.Linq;

using FenveDor.Common;
using FenveDor.GameCenter;

using Advertisements.iAd;

using System;
using UnityEngine.AnalyticsDLL;

public class GamePlayController : MonoBehaviour
{
    #region debugVariables
    /// <summary>
    /// When this is not -1, Awake loads level DebugLoadLevel + 1 and skips the saved "LevelToLoad"
    /// pref. With the default of 1, LEVEL_ACTUALLY_LOADED becomes 2.
    /// </summary>
    public int DebugLoadLevel = 1;  //is different from LEVEL_ACTUALLY_LOADED to compensate for tutorial debug. //debug only
    /// <summary>
    /// This field and the two below it are written into the prefs only when greater than 0. Awake
    /// then overwrites all three with the stored values, so after Awake they show the saved player
    /// level, muffin total and level-up points.
    /// </summary>
    public int debugMuffinCount = -1;
    public int debugPoints = -1;
    public int debugPlayerLevel = -1;
    #endregion

    /// <summary>
    /// Singleton patern
    /// </summary>
    static GamePlayController singleInstance = null;
    /// <summary>
    /// Reads the field directly, so it never triggers the FindObjectOfType fallback or its warning
    /// in Instance. It returns true once Awake has run or a fallback search has found a controller.
    /// </summary>
    public static bool Exists()
    {
        return singleInstance != null;
    }

    /// <summary>
    /// Normally returns the object registered in Awake. If called before that, it logs a warning,
    /// searches the loaded scene, and caches whatever it finds, which can still be null when no
    /// controller exists.
    /// </summary>
    public static GamePlayController Instance
    {
        get
        {
            if (singleInstance == null)
            {
                DebugMuffin.LogWarning("this call should be made only from editor mode");
                singleInstance = (GamePlayController)FindObjectOfType(typeof(GamePlayController));
            }
            return singleInstance;
        }
    }

    /// <summary>
    /// Goes through Instance, so it depends on Awake having chosen a mode. If PlayMode matches no
    /// case in Awake's switch, it returns whatever eventsHandler already held.
    /// </summary>
    public static BaseGameMode Handler
    {
        get
        {
            return Instance.eventsHandler;
        }
    }

    #region GP Controller References

    public PauseMenuController pauseMenuController;
    public InputController inputController;

    #endregion

    #region Level Management

    /// <summary>
    /// Describes the level actually loaded
    /// intended for saving player unlocks when in the last level
    /// playmode might be online or local multiplayer
    /// </summary>
    [HideInInspector]
    public int LEVEL_ACTUALLY_LOADED;

    /// <summary>
    /// if the remote player leaves the online session of GameCenter make this visible
    /// </summary>
    public Transform badConnectionIcon;

    public Transform suppedDeathIcon;

    /// <summary>
    /// Useful in non local multiplayer,after unlocking someything the double rainbow
    /// effect is played and the other player is frozen until the effect is over, GamePlayController
    /// is responsible for detecting this condition and freezing the other player, as well as resuming
    /// the other player game if the local player resumes the game by hitting continue
    /// </summary>
    public bool WaitingSoundReactivation { get; set; }

    private bool waitSoundFxActive = true;

    #endregion

    #region Player variables
    /// <summary>
    /// Encapsulates movement and attack mechanics
    /// </summary>
    public PlayerController playerController;
    /// <summary>
    /// Contains all children objects mapped to each character player controller 
    /// Different character view hierarchies are enabled and disabled according
    /// to the character the player chooses in the level up character menu
    /// </summary>
    public Transform playerControllerMeshes;

    public Color[] playersColors;

    /// <summary>
    /// Used for retrieving and setting the position of the camera
    /// </summary>
    public Camera2D currCamera;


    public Camera cameraShowingOnlyPlayer;

    /// <summary>
    /// Cached from Camera.main in Awake; MainCamera returns null before then.
    /// </summary>
    private Camera mainCamera;

    public Camera MainCamera
    {
        get { return mainCamera; }
    }

    public AudioSource oldLadyAudioSource;
    public AudioClip soundPop;

    #endregion

    #region Events variables

    #region radar dots

    public Transform playerRadarDotTransform;
    public Transform muffinRadarDotTransform;
    public Transform enemyRadarDotTransform;
    public Transform enemyLargeRadarDotTransform;

    public RadarDot muffinRadarDot;
    public RadarDot muffinRadarDotRed;
    public RadarDot muffinRadarDotBlue;
    public RadarDot enemySmallRadarDot;
    public RadarDot enemyLargeRadarDot;
    public RadarDot playerRadarDot;

    #endregion

    #region multiplayer variables

    public TextMesh textMultiplayerNotifications;
    public TextMesh multiplayerLoadingTextMesh;

    #endregion

    #region play GUI variables

    /// <summary>
    /// UpdateExtraLivesUI and HideAllExtraLives index entries 0 to 2, so this array needs at least
    /// three icons. Awake reads the parent position and the scale of entry 0.
    /// </summary>
    public GameObject[] playerLivesUI;
    public Transform playerLivesPositionInMultiplayer;
    /// <summary>
    /// Awake overwrites this with the local position of the lives icons' parent, so any inspector
    /// value is replaced at startup.
    /// </summary>
    public Vector3 initialPlayerLivesParentPosition;
    public GameObject inGameMuffinIcon;
    public GameObject highscoreMuffinIcon;
    public GameObject inGameMuffinIconBlue;
    public Material[] muffinIconMaterials;
    public TextMesh inGameMuffinCount;
    public TextMesh inGameMessageTextCentered;

    public ProgressBar RageProgressBar;
    public ProgressBar BossHealthBar;

    public PopUpSystem popUpSystem;

    #endregion

    #endregion

    #region VariousObjectPreloads

    public List<Material> characterMaterials;
    public List<Material> levelThumbsMaterials;

    #endregion
    #region Music

    public MusicManager musicManager;

    #endregion

    #region player spawn positions
    /// <summary>
    /// Represents potential spawn points for the player
    /// </summary>
    public ObjectPool<Transform> playerSpawnPositions;

    /// <summary>
    /// List of the original spawn positions
    /// </summary>
    public List<Vector3> initialPlayerSpawnPositions;

    public GameObject testGC;
    #endregion

    #region Lava boss variables

    /// <summary>
    /// Holds the animation objects that deliver the particles from side to side
    /// </summary>
    private ParticleEmitter flamesPitOneShotLeft, flamesPitOneShotRight;

    /// <summary>
    /// reference to the lava boss script
    /// </summary>
    private LavaBoss lavaBoss;

    /// <summary>
    /// The maximum enemies allowed in an active screen at a time
    /// </summary>
    private int maxEnemiesAtATime;

    #endregion

    #region Powerup variables

    private int unlockedCharacterIndex = -1;

    /// <summary>
    /// Saves the radius for the IsMineAtDistance which is the same for all characters 
    /// </summary>
    private float playerControllerRadius;

    #endregion

    #region Rage mode info

    /// <summary>
    /// Determines whether the player has sufficient Levelup level to engage in it
    /// </summary>
    private bool rageModeEnabled;


    #endregion

    #region Rainbow effect

    /// <summary>
    /// Object reference to the rainbow effect
    /// </summary>
    private DoubleRainbow doubleRainbow;

    #endregion

    #region extra lives effect handling

    /// <summary>
    /// The icon count last set by UpdateExtraLivesUI (0, 1 or 2), or -1 before the first call. It
    /// decides whether a drop in lives shrinks the lost icon with HideExtraLife or hides it at
    /// once.
    /// </summary>
    private int currentExtraLivesToShow = -1;
    /// <summary>
    /// Taken from icon 0's x scale in Awake. It restores icons that a hide tween has scaled toward
    /// zero.
    /// </summary>
    private float extraLivesInitialScale = 1.0f;
    #endregion

    #region Slow down variables

    /// <summary>
    /// this is the timestamp registered when the slowdown ended
    /// </summary>
    private float lastSlowDownTime = -10f;

    #endregion

    #region tutorial gui ref
    private TutorialGUI tutorialGUI;
    public TutorialGUI TutorialGUIManager
    {
        get
        {
            return tutorialGUI;
        }
    }
    #endregion

    #region loading screen
    private LoadingScreen loadingScreen;
    public LoadingScreen LoadingScreenObject
    {
        get
        {
            return loadingScreen;
        }
    }
    #endregion

    #region portals
    /// <summary>
    /// Created in Awake and filled only through RegisterPortals, so it is null before Awake.
    /// </summary>
    private List<Portal> portals;
    public List<Portal> Portals
    {
        get
        {
            return portals;
        }
    }

    private Dracula dracula;
    public Dracula Dracula
    {
        get
        {
            return dracula;
        }
    }
    #endregion

    #region santa afterspawn FX

    private LevelModuleController levelModuleController;

    public LevelModuleController LevelModuleController
    {
        get { return levelModuleController; }
        set { levelModuleController = value; }
    }

    private Animation santaIsComingAnime;

    public Animation SantaIsComingAnime
    {
        get { return santaIsComingAnime; }
        set { santaIsComingAnime = value; }
    }

    public Transform PlayerTeleportPoint {
        get;
        set;
    }

    public Animation DoorAnimation
    {
        get;
        set;
    }

    public AudioClip SoundSantaIsComing
    {
        get;
        set;
    }

    public AudioClip SoundDoorSlam
    {
        get;
        set;
    }

    private GameObject chimneyON;

    public GameObject ChimneyON
    {
        get { return chimneyON; }
        set { chimneyON = value; }
    }

    private GameObject chimneyOFF;

    public GameObject ChimneyOFF
    {
        get { return chimneyOFF; }
        set { chimneyOFF = value; }
    }
    #endregion

    #region game event mutators

    /// <summary>
    /// Assigned in Awake by adding the mode component to this GameObject. Handler, the popup
    /// callbacks and every static forwarder go through this field.
    /// </summary>
    public BaseGameMode eventsHandler;

    /// <summary>
    /// Each of these three flags compares LEVEL_ACTUALLY_LOADED with one fixed level number. They
    /// are only as right as that number in the level list.
    /// </summary>
    public bool HaloweenLevelLoaded
    {
        get {
        
        return LEVEL_ACTUALLY_LOADED == 4;            
        }
    }

    /// <summary>
    /// Awake reads this flag to choose the Beanstalk variant of each game mode.
    /// LEVEL_ACTUALLY_LOADED must already be set when it is read.
    /// </summary>
    public bool BeanStalkLevelLoaded
    {
        get
        {

            return LEVEL_ACTUALLY_LOADED == 10;
        }
    }

    public bool ChristmasLevelLoaded
    {
        get
        {

            return LEVEL_ACTUALLY_LOADED == 8;
        }
    }
    #endregion

    #region Mutators

    public ParticleEmitter FlamesPitOneShotLeft
    {
        get { return flamesPitOneShotLeft; }
        set { flamesPitOneShotLeft = value; }
    }

    public ParticleEmitter FlamesPitOneShotRight
    {
        get { return flamesPitOneShotRight; }
        set { flamesPitOneShotRight = value; }
    }

    public LavaBoss Diablo
    {
        get { return lavaBoss; }
        set { lavaBoss = value; }
    }

    public int UnlockedCharacterIndex
    {
        get { return unlockedCharacterIndex; }
        set { unlockedCharacterIndex = value; }
    }

    public int MaxEnemiesAtATime
    {
        get { return maxEnemiesAtATime; }
        set { maxEnemiesAtATime = value; }
    }

    public float PlayerControllerRadius
    {
        get { return playerControllerRadius; }
        set { playerControllerRadius = value; }
    }

    /// <summary>
    /// The field starts at -10, so the 10-second cooldown in OnButtonUsePerkPressed passes once
    /// Time.time is above zero. For example, at 0.5 the check is 0.5 - (-10) = 10.5 &gt; 10. Each
    /// successful use stores the current Time.time here.
    /// </summary>
    public float LastSlowDownTime
    {
        get { return lastSlowDownTime; }
        set { lastSlowDownTime = value; }
    }

    /// <summary>
    /// Read-only from outside. Only CheckIfBullUnlocked sets it, and ShowGamePlayGUI reads it to
    /// decide whether the rage bar is visible.
    /// </summary>
    public bool RageModeEnabled
    {
        get { return rageModeEnabled; }
    }

    public DoubleRainbow DoubleRainbowEffect
    {
        get { return doubleRainbow; }
        set { doubleRainbow = value; }
    }
    #endregion

    #region Utils

    /// <summary>
    /// The dot is created at the template's position and rotation, then placed under the template's
    /// parent with the template's local scale. It is then reparented to the main camera, which
    /// keeps its world pose and scale and makes it move with the camera. Initialize is called last,
    /// after the target and camera have been set.
    /// </summary>
    public RadarDot AttachRadarDotToTransform(Transform aTarget, Transform aInitialTransform, RadarDot aRadarDotPrefab)
    {
        RadarDot currRadarDot = (RadarDot)Instantiate(aRadarDotPrefab, aInitialTransform.position, aInitialTransform.rotation);
        currRadarDot.target = aTarget;
        currRadarDot.theCamera = Camera.main;
        currRadarDot.transform.parent = aInitialTransform.parent;
        currRadarDot.transform.localScale = aInitialTransform.localScale;
        currRadarDot.transform.parent = UnityEngine.Camera.main.transform;
        currRadarDot.Initialize();

        return currRadarDot;
    }

    #endregion

    #region implementation of functions
    
    /// <summary>
    /// Used on the tutorial level to unlock all characters always
    /// </summary>
    public void SetPrefsForLocalUnlockedCharacters()
    {
        // Rebuilds the unlocked list from scratch, so calling this again gives the same result for
        // the same muffin count instead of adding duplicates.
        playerController.unlockedCharacters.Clear();
        int tempNUMBER_OF_UNLOCKED_CHARACTERS = 4;

        // In demo mode the loop stops at the demo index limit, which is used as a count of
        // UNLOCK_ORDER entries. Otherwise it walks the whole unlock order.
        if (GConst.DemoModeCharacters)
        {
            tempNUMBER_OF_UNLOCKED_CHARACTERS = GConst.DEMO_MAX_UNLOCKED_CHARACTER_ORDER_INDEX;

        }
        else
        {
            //make all 
            tempNUMBER_OF_UNLOCKED_CHARACTERS = GConst.UNLOCK_ORDER.Length;
        }
        // The muffin total is read once. A character is unlocked when the total meets its card's
        // muffinsRequiredToUnlock; Bull, Health, PerkSlots and Unknown are always excluded. For
        // example, 50 muffins unlocks a card needing 30 and skips one needing 60. Cards are looked
        // up by the enum value cast to an index.
        int muffins = PrefKeeper.MuffinCount;
        for (int i = 0; i < tempNUMBER_OF_UNLOCKED_CHARACTERS; i++)
        {
            if (muffins >= pauseMenuController.characterUpgradeMenus[(int)GConst.UNLOCK_ORDER[i]].muffinsRequiredToUnlock && GConst.UNLOCK_ORDER[i] != PlayerType.CharacterType.Bull && GConst.UNLOCK_ORDER[i] != PlayerType.CharacterType.Health && GConst.UNLOCK_ORDER[i] != PlayerType.CharacterType.PerkSlots && GConst.UNLOCK_ORDER[i] != PlayerType.CharacterType.Unknown)
            {
                // The key is "CharacterUnlocked" followed by the enum name, for example
                // "CharacterUnlockedKnight". It is written through both PrefKeeper setters, and
                // the type is added to the controller's list.
                string currChar = "CharacterUnlocked" + GConst.UNLOCK_ORDER[i];
                PrefKeeper.SetValueCSPM<bool>(currChar, true);

                PrefKeeper.SetCharacterUnlock(currChar, true);

                playerController.unlockedCharacters.Add(GConst.UNLOCK_ORDER[i]);

            }

        }
        // Runs after the list has been rebuilt, so the character levels are refreshed against the
        // final set of unlocks.
        playerController.UpdateCharacterLevelsLocal();
    }


    /// <summary>
    /// Runs after Awake, so eventsHandler already exists when it becomes the popup's click
    /// callback.
    /// </summary>
    void Start()
    {
        #region popupstuff



        if (!PrefsWriter.goingSoloMessage.Equals(string.Empty))
        {
            // Queues the message as a simple popup, hidden by clicking, with the game mode's
            // handler as its callback.
            popUpSystem.AddSimpleMessage(PrefsWriter.goingSoloMessage, new EventHandler(eventsHandler.OnPopUpHideOnClickClicked), popUpSystem.popupSimple, false);
        }

        // Only on the device build this flag selects, a coroutine watches the slide state and
        // calls OnPhoneSlidOpen or OnPhoneSlidClose.
        if (ConditionalCompile.IS_PLAYSTATION_PHONE)
        {

            StartCoroutine(ConditionalCompile.CheckForPhoneSlidedStatus(new EventHandler(this.OnPhoneSlidOpen),new EventHandler(this.OnPhoneSlidClose), this));
        }

        #endregion

        // These are static events, so they are removed again in OnDestroy. Otherwise they would
        // keep calling this controller after its scene has been unloaded.
        GameCenterMultiplayerManager.matchmakerFoundMatch += OnMatchmakerFoundMatch;
        GameCenterMultiplayerManager.inviteRequestWasReceived += OnInviteRequestWasReceived;
        GameCenterMultiplayerManager.playerConnected += OnPlayerConnectedGC;
    }

    void OnDestroy()
    {

        GameCenterMultiplayerManager.matchmakerFoundMatch -= OnMatchmakerFoundMatch;
        GameCenterMultiplayerManager.inviteRequestWasReceived -= OnInviteRequestWasReceived;
        GameCenterMultiplayerManager.playerConnected -= OnPlayerConnectedGC;
        
    }

    /// <summary>
    /// Set when a Game Center invite arrives. StartMultiplayerGCMatch reads it to decide whether to
    /// ask the peer for its play mode, and clears it.
    /// </summary>
    private bool invitedToPlay;

    private void OnInviteRequestWasReceived()
    {
        invitedToPlay = true;
    }

    /// <summary>
    /// The player count is ignored. Progress is saved before the scene changes, and the match
    /// starts with no sender or event arguments.
    /// </summary>
    private void OnMatchmakerFoundMatch(int count)
    {

        pauseMenuController.SaveGameProgress();
        StartMultiplayerGCMatch(null, null);


    }

    #region RPC

    /// <summary>
    /// Called by name from the peer. It ignores its argument and replies with "SendPlayModeGC",
    /// carrying this device's PlayMode as an integer string.
    /// </summary>
    public void GetOthersPlayModeGC(string s)
    {
        DebugConsole.LogRenrania(" GamePlayController GetOthersPlayModeGC");
        TestGCWithRPC.Instance.SendMessageToAllPeersWithString("SendPlayModeGC", ((int)PrefsWriter.PlayMode).ToString(), true);
    }

    /// <summary>
    /// Set by SendPlayModeGC and polled and cleared by WaitToReceiveOthersPlayMode.
    /// </summary>
    private bool receivedPlayMode;


    /// <summary>
    /// Parses the integer string into PlayMode; for example, "3" becomes (PlayMode)3. The peer's
    /// mode replaces the local one before the main menu reloads. A non-numeric string makes
    /// int.Parse throw before the flag is set, so the waiting coroutine keeps waiting.
    /// </summary>
    public void SendPlayModeGC(string s)
    {
        DebugConsole.LogRenrania("GamePlayController SendPlayModeGC " + (PlayMode)int.Parse(s));
        PrefsWriter.PlayMode = (PlayMode)int.Parse(s);
        receivedPlayMode = true;
    }

    #endregion

    /// <summary>
    /// Has the EventHandler signature so it can be used as a popup callback and also be called
    /// directly with nulls. It always removes the loading screen when present and sets GcIsInvited.
    /// </summary>
    private void StartMultiplayerGCMatch(object sender, System.EventArgs args)
    {
        if (LoadingScreenObject)
        {
            Destroy(LoadingScreenObject.gameObject);
         }

        GeneralPurposeVariables.GcIsInvited = true;

        //we found a match after invitation
        if (invitedToPlay)
        {
            // Asks the peer for its play mode; the peer's reply sets receivedPlayMode. The invite
            // flag is cleared so a later match not started by an invite takes the else path.
            TestGCWithRPC.Instance.SendMessageToAllPeersWithString("GetOthersPlayModeGC", string.Empty, true);
            invitedToPlay = false;
            StartCoroutine(WaitToReceiveOthersPlayMode());
        }
        else
        {
             // Without an invite, this side fixes the mode to online co-op before loading the
             // menu.
             PrefsWriter.PlayMode = PlayMode.MultiplayerCOOPOnline;
            ApplicationTools.LoadLevelMainMenu(true);
        }
    }

    public void SendPlayerPrefs()
    {
        iCloudPrefsManager.SetPlayerPrefs();
    }

    /// <summary>
    /// Polls once per frame with no timeout. The flag is cleared before loading so a later wait
    /// starts fresh, and the menu then loads with the peer's PlayMode already stored.
    /// </summary>
    private IEnumerator WaitToReceiveOthersPlayMode()
    {
        while (!receivedPlayMode)
        {
            yield return null;
        }

        receivedPlayMode = false;
        ApplicationTools.LoadLevelMainMenu(true);
    }

    /// <summary>
    /// The incoming data is ignored. Progress is saved first, then a popup is queued whose click
    /// runs StartMultiplayerGCMatch, and all queued messages are shown.
    /// </summary>
    void OnPlayerConnectedGC(string data)
    {
        if (LoadingScreenObject)
        {
            Destroy(LoadingScreenObject.gameObject);
        }
        pauseMenuController.SaveGameProgress();
        popUpSystem.AddSimpleMessage(Language.Instance.GetText("FOUND_ONLINE_MATCH"), new System.EventHandler(StartMultiplayerGCMatch), popUpSystem.popupSimple, false);
        popUpSystem.ShowAllMessages();

    }


    /// <summary>
    /// singleInstance is assigned before anything else, so code run later in Awake that goes
    /// through Instance, Handler or PrefKeeper finds this object.
    /// </summary>
    void Awake()
    {
        //Singleton patern
        Application.targetFrameRate = 60;
        singleInstance = this;
        DebugMuffin.Log("Language manager online " + Language.Instance.ToString());
        WaitingSoundReactivation = false;
   
        //Keeps screen rotation locked to portrait
        ConditionalCompile.SetScreenOrientation(false);
 
        //level management
        if (DebugLoadLevel != -1)
        {
            // The comment's note that 0 is the main menu explains the +1 offset. Without a debug
            // level, "LevelToLoad" is read with a default of 2.
            LEVEL_ACTUALLY_LOADED = DebugLoadLevel + 1; //0 is main menu >>>> DEBUG ONLY <<<<
        }
        else
        {
            LEVEL_ACTUALLY_LOADED = PrefsWriter.GetValue<int>("LevelToLoad", 2);
        }
        DebugConsole.LogRenrania(PrefsWriter.PlayMode.ToString());
        // Each PlayMode gets its Beanstalk variant when the beanstalk level is the one loaded;
        // NotSet is treated as single player. The mode is added as a component on this GameObject,
        // so it lives and dies with the controller.
        switch (PrefsWriter.PlayMode)
        {
            case PlayMode.NotSet:
            case PlayMode.SinglePlayer:
                if (BeanStalkLevelLoaded)
                {
                    eventsHandler = gameObject.AddComponent<SinglePlayerBeanstalk>();
                }
                else
                {
                    eventsHandler = gameObject.AddComponent<SinglePlayer>();
                }
                break;
            case PlayMode.MultiplayerVSLocal:
                if (BeanStalkLevelLoaded)
                {
                    eventsHandler = gameObject.AddComponent<MultiPlayerVersusBeanstalk>();
                }
                else
                {
                    eventsHandler = gameObject.AddComponent<MultiPlayerVersus>();
                }
                break;
            case PlayMode.MultiplayerCOOPLocal:
                if (BeanStalkLevelLoaded)
                {
                    eventsHandler = gameObject.AddComponent<MultiPlayerCOOPLocalBeanstalk>();
                }
                else
                {
                    eventsHandler = gameObject.AddComponent<MultiPlayerCOOPLocal>();
                }
                break;
            case PlayMode.MultiplayerVSOnline:
                if (BeanStalkLevelLoaded)
                {
                    eventsHandler = gameObject.AddComponent<MultiPlayerGCBeanstalk>();
                }
                else
                {
                    eventsHandler = gameObject.AddComponent<MultiPlayerGC>();
                }
                break;
            case PlayMode.MultiplayerCOOPOnline:
                if (BeanStalkLevelLoaded)
                {
                    eventsHandler = gameObject.AddComponent<MultiPlayerCOOPGCBeanstalk>();
                }
                else
                {
                    eventsHandler = gameObject.AddComponent<MultiPlayerCOOPGC>();
                }
                break;

        }

        mainCamera = UnityEngine.Camera.main;
        // Assumes icon 0 exists and has a parent; the parent's local position is captured before
        // any HUD code moves it.
        initialPlayerLivesParentPosition = playerLivesUI[0].transform.parent.localPosition;
        tutorialGUI = GetComponent<TutorialGUI>();

        // The loading screen is found by tag. If it is missing, only a warning is logged and
        // loadingScreen stays null, which the pause handler and the match start check for before
        // using it.
        GameObject loadingScreenGameObject = GameObject.FindGameObjectWithTag("LoadingScreen");
        if (loadingScreenGameObject)
        {
            loadingScreen = loadingScreenGameObject.GetComponent<LoadingScreen>();
        }
        else
        {
            DebugMuffin.LogWarning("gameplay controller didn't find an object with the 'LoadingScreen' tag");
        }

        #region progress load routines
        // Each debug override is applied only when positive. It is written both to storage and to
        // the PrefKeeper property.
        if (debugPlayerLevel > 0)
        {
            PrefKeeper.SetValueCSPM("PLAYER_LEVEL", debugPlayerLevel);
            PrefKeeper.PlayerLevel = debugPlayerLevel;
        }
        if (debugMuffinCount > 0)
        {
            PrefKeeper.SetValueCSPM("TOTAL_COUNT", debugMuffinCount);
            PrefKeeper.MuffinCount = debugMuffinCount;
        }
        if (debugPoints > 0)
        {
            PrefKeeper.SetValueCS("L.U.P.", debugPoints);
            PrefKeeper.LevelUpPoints = debugPoints;
        }
        // The stored values are read back into the debug fields, so the inspector shows real
        // progress even when no override was applied.
        debugPlayerLevel = PrefKeeper.GetValueCSPM("PLAYER_LEVEL", 1);
        debugMuffinCount = PrefKeeper.GetValueCSPM("TOTAL_COUNT", 0);
        debugPoints = PrefKeeper.GetValueCS("L.U.P.", 0);
        #endregion

        #region requerimientos animacion bonus cuando no tienes una vida
        if (playerLivesUI[0])
        {
            extraLivesInitialScale = playerLivesUI[0].transform.localScale.x;
        }

        #endregion

        //hook event listener for click on pause button
        inputController.onPauseButtonPressed += OnButtonPausePressed;
        //hook event listener for click on usePerk button
        inputController.onPerkButtonPressed += OnButtonUsePerkPressed;

        // With false, only the perk button's root and the multiplayer notification text are
        // hidden; Handler is not touched.
        ShowGamePlayGUI(false);

        // Created before the additive load, so portals in the loaded level can register through
        // RegisterPortals.
        portals = new List<Portal>();

        // The additive load keeps this controller's scene objects alive while the level's objects
        // are added beside them.
        Application.LoadLevelAdditive(GConst.LevelByNumber(LEVEL_ACTUALLY_LOADED));

        // The "R.I.P." pref switches the page category between "LEVELD" and "LEVEL". LEVEL_NAMES
        // is indexed from level 2, so level 2 maps to entry 0 and level 5 to entry 3.
        if (PrefsWriter.GetValue<bool>("R.I.P.", false))
        {
            Analytics.logPageView("LEVELD",GConst.LEVEL_NAMES[LEVEL_ACTUALLY_LOADED - 2]);
        }
        else
        {
            Analytics.logPageView("LEVEL", GConst.LEVEL_NAMES[LEVEL_ACTUALLY_LOADED - 2]);
        }
        
        // Time.timeScale is global and survives scene loads, so it is set back to normal speed
        // here in case an earlier scene left it slowed or paused.
        Time.timeScale = 1;
        AchievementManager.InitAchManager();

        //safety measure
        name = GetType().ToString();
    }


    /// <summary>
    /// Turns the button slot on every character card on or off, except the given one. Passing null
    /// affects every card.
    /// </summary>
    internal void SetEnableCharCardsInBackground(bool enable, CharacterCard except)
    {
        foreach (CharacterCard card in pauseMenuController.characterUpgradeMenus.Items)
        {
            if (card != except)
            {
                card.buttonSlot.enabled = enable;
            }
        }
    }

    #region GameCenter Callbacks


    /// <summary>
    /// delegate to plain object based multiplayer route, redundant data since
    /// GamePlayController is the instance handling multiplayer behaviour but
    /// no time to implement a better solution
    /// </summary>
    /// <param name="bytes"></param>
    public static void PlayerChangeWeaponGC(byte[] bytes)
    {
        // Every static ...GC forwarder below follows this pattern. It reads Handler, checks the
        // mode's runtime type, and passes the payload on. When the mode is a different type or
        // null, the message is dropped without any error.
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).PlayerChangeWeaponGC(bytes);
        }
    }
    public static void StunGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).StunGC(bytes);
        }
    }

    public static void PerkUpdateGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).PerkUpdateGC(bytes);


        }
    }



    public static void GodModeTimerGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).GodModeTimerGC(bytes);


        }
    }


    public static void EnemyInRageModeGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).EnemyInRageModeGC(bytes);
        }
    }

    public static void RestoreTimeScaleGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).RestoreTimeScaleGC(bytes);
        }
    }

    public static void DiabloHasDiedGC(byte[] bytes)
    {

        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).DiabloHasDiedGC(bytes);
        }
    }

    public static void UpdateRemoteLevelStatusGC(byte[] bytes)
    {

        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).UpdateRemoteLevelStatusGC(bytes);
        }
    }

    public static void OtherPlayerResumedGameGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).OtherPlayerResumedGameGC(bytes);
        }

    }

    public static void CountDownAndStartGameGC(byte[] bytes)
    {

        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).CountDownAndStartGameGC(bytes);
        }
    }


    public static void PlayerTouchedGiftGC(byte[] bytes)
    {

        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).PlayerTouchedGiftGC(bytes);
        }
    }

    public static void UnicornShootAmmoGC(byte[] bytes)
    {

        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).UnicornShootAmmoGC(bytes);
        }
    }


    public static void CharacterLevelUpdateGC(byte[] bytes)
    {

        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).CharacterLevelUpdateGC(bytes);
        }
    }

    public static void SetRemotePrestigeModeGC(byte[] bytes)
    {

        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).SetRemotePrestigeModeGC(bytes);
        }
    }
    public static void InstantiatePlayerControllerGC(byte[] bytes)
    {

        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).InstantiatePlayerControllerGC(bytes);
        }
    }

    public static void PlayerDiedGC(byte[] bytes)
    {

        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).PlayerDiedGC(bytes);
        }
    }


    /// <summary>
    /// Unlike most forwarders, this one only accepts the versus Beanstalk mode.
    /// </summary>
    public static void PlayerDiedBSGC(byte[] bytes)
    {

        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGCBeanstalk)
        {
            (bgm as MultiPlayerGCBeanstalk).PlayerDiedBSGC(bytes);
        }
    }

    public static void KillFallEnemyGC(byte[] bytes)
    {

        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).KillFallEnemyGC(bytes);
        }
    }
    public static void RespawnAtPositionGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).RespawnAtPositionGC(bytes);
        }
    }


    public static void MineExplodedGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).MineExplodedGC(bytes);
        }
    }

    public static void DiabloStartLaughingGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).DiabloStartLaughingGC(bytes);
        }
    }

    public static void DeadFallGC(byte[] bytes)
    {

        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).DeadFallGC(bytes);
        }
    }

    public static void PlayerTouchedMuffinGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).PlayerTouchedMuffinGC(bytes);
        }
    }
    /// <summary>
    /// Accepts only the online co-op mode and calls its COOP-specific gift handler.
    /// </summary>
    public static void PlayerTouchedGiftGCCOOP(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerCOOPGC)
        {
            (bgm as MultiPlayerCOOPGC).PlayerTouchedGiftGCCOOP(bytes);
        }
    }

    public static void PlayerTurnEdgesRedForImmunityGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).PlayerTurnEdgesRedForImmunityGC(bytes);
        }
    }
    public static void PausePressedGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).PausePressedGC(bytes);
        }
    }
    public static void HidePopUpGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).HidePopUpGC(bytes);
        }
    }

    public static void OnBananaHitPlayerGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).OnBananaHitPlayerGC(bytes);
        }
    }

    public static void OnPumpkinHitPlayerGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).OnPumpkinHitPlayerGC(bytes);
        }
    }

    public static void ChangeGameSpeedGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).ChangeGameSpeedGC(bytes);
        }
    }

    public static void SpawnMuffinGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).SpawnMuffinGC(bytes);
        }
    }

    public static void ThrowABallOnBossHeadGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).ThrowABallOnBossHeadGC(bytes);
        }
    }

    public static void ActivatePlayerGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).ActivatePlayerGC(bytes);
        }
    }

    public static void OtherPlayerFinishedActivatingGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).OtherPlayerFinishedActivatingGC(bytes);
        }
    }

    public static void InitPlayerGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).InitPlayerGC(bytes);
        }
    }

    public static void RequestApprovalForChangingLevelGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).RequestApprovalForChangingLevelGC(bytes);
        }
    }
    public static void LoadLevelMainMenuGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).LoadLevelMainMenuGC(bytes);
        }
    }
    public static void ClearParticlesAndShowGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).ClearParticlesAndShowGC(bytes);
        }
    }

    public static void ResumeRemoteGameBecauseLocalPlayerDismissedHisNewUnlockPopUpGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).ResumeRemoteGameBecauseLocalPlayerDismissedHisNewUnlockPopUpGC(bytes);
        }
    }
    public static void NotAllowLevelSelectGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).NotAllowLevelSelectGC(bytes);
        }
    }
    public static void PauseRemoteGameBecauseLocalPlayerUnlockedSomethingGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).PauseRemoteGameBecauseLocalPlayerUnlockedSomethingGC(bytes);
        }
    }

    public static void DeactivateEnemyGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).DeactivateEnemyGC(bytes);
        }
    }

    public static void RemotePlayerIsReadyToRestartGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).RemotePlayerIsReadyToRestartGC(bytes);
        }
    }

    public static void OtherLevelSetupReadyGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).OtherLevelSetupReadyGC(bytes);
        }
    }

    public static void DeactivateEnemiesGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).DeactivateEnemiesGC(bytes);
        }
    }

    public static void OtherPlayerFinishedLoadingGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).OtherPlayerFinishedLoadingGC(bytes);
        }
    }
    public static void InitializePerksGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).InitializePerksGC(bytes);
        }
    }

    public static void SpawnEnemyRemoteGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).SpawnEnemyRemoteGC(bytes);
        }
    }
    /// <summary>
    /// The payload is not passed on; the acknowledgement itself is the whole message.
    /// </summary>
    public static void OtherLevelSetupReadyAckGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).OtherLevelSetupReadyAckGC();
        }
    }
    public static void LocalPlayerWithIDUnlockedNewCharGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).LocalPlayerWithIDUnlockedNewCharGC(bytes);
        }
    }
    public static void SetCharacterLevelGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).SetCharacterLevelGC(bytes);
        }
    }
    public static void DeactivatePlayerGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).DeactivatePlayerGC(bytes);
        }
    }
    /// <summary>
    /// Like the setup acknowledgement, this forwards no payload.
    /// </summary>
    public static void OtherPlayerReadyToSpawnEnemiesGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).OtherPlayerReadyToSpawnEnemiesGC();
        }
    }

    public static void ExplodeLavaBallGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).ExplodeLavaBallGC(bytes);
        }
    }

    public static void PingReceived(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).PingReceived(bytes);
        }
    }
    public static void PingResponse(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).PingResponse(bytes);
        }
    }

    /// <summary>
    /// Passes the payload to the mode's UpdatePlayerVariables, which has no GC suffix; the enemy
    /// variant below works the same way.
    /// </summary>
    public static void UpdatePlayerVariablesGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).UpdatePlayerVariables(bytes);
        }
    }

    public static void UpdateEnemyVariablesGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).UpdateEnemyVariables(bytes);
        }
    }
    public static void StartKillPlayerGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).StartKillPlayerGC(bytes);
        }
    }

    public static void SetScoreGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).SetScoreGC(bytes);
        }
    }


    public static void ApplicationPauseOrFocusGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).ApplicationPauseOrFocusGC(bytes);
        }
    }

    public static void SpawnNextMuffinGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).SpawnNextMuffinGC(bytes);
        }
    }

    public static void OtherPlayerFinishedActivatingAckGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).OtherPlayerFinishedActivatingAckGC(bytes);
        }
    }

    public static void OtherPlayerFinishedLoadingAckGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).OtherPlayerFinishedLoadingAckGC(bytes);
        }
    }

    /// <summary>
    /// Unlike its neighbours, this is an instance method taking a string rather than bytes.
    /// </summary>
    public void DisconnectFromGameGC(string s)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).DisconnectFromGameGC(s);
        }
    }
    public static void RemotePlayerIsReadyToRestartAckGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).RemotePlayerIsReadyToRestartAckGC(bytes);
        }
    }

    public static void BackToMenuGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).BackToMenuGC(bytes);
        }
    }

    public static void DeactivatePortalsGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).DeactivatePortalsGC(bytes);
        }
    }

    /// <summary>
    /// Tries the versus online mode and then the online co-op mode, reading Handler for each check,
    /// so either kind can freeze an enemy.
    /// </summary>
    public static void FreezeEnemyGC(byte[] bytes)
    {
        DebugMuffin.LogSelneren("Msg to freeze");
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).FreezeEnemyGC(bytes);
        }

        BaseGameMode bgmC = Handler;
        if (bgmC is MultiPlayerCOOPGC)
        {
            (bgmC as MultiPlayerCOOPGC).FreezeEnemyGC(bytes);
        }

    }
    public static void SpawnIceWallGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGC)
        {
            (bgm as MultiPlayerGC).SpawnIceWallGC(bytes);
        }
    }
    public static void SetRemoteHeightGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGCBeanstalk)
        {
            (bgm as MultiPlayerGCBeanstalk).SetRemoteHeightGC(bytes);
        }
    }

    public static void ResetToInitialStateGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGCBeanstalk)
        {
            (bgm as MultiPlayerGCBeanstalk).ResetToInitialStateGC(bytes);
        }
    }

    public static void ResetToInitialStateAckGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGCBeanstalk)
        {
            (bgm as MultiPlayerGCBeanstalk).ResetToInitialStateAckGC(bytes);
        }
    }

    public static void SpawnPlatformGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerGCBeanstalk)
        {
            (bgm as MultiPlayerGCBeanstalk).SpawnPlatformGC(bytes);
        }
    }

    /// <summary>
    /// Returns after the first match, so the plain co-op mode takes the call before the Beanstalk
    /// co-op check runs.
    /// </summary>
    public static void ReviveDeadPlayerGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerCOOPGC)
        {
            (bgm as MultiPlayerCOOPGC).ReviveDeadPlayerGC(bytes);
            return;
        }

        if (bgm is MultiPlayerCOOPGCBeanstalk)
        {
            (bgm as MultiPlayerCOOPGCBeanstalk).ReviveDeadPlayerGC(bytes);
        }
    }

    /// <summary>
    /// Same dispatch as ReviveDeadPlayerGC: plain online co-op first, then the Beanstalk co-op
    /// mode.
    /// </summary>
    public static void ConfigureMuffinsGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;
        if (bgm is MultiPlayerCOOPGC)
        {
            (bgm as MultiPlayerCOOPGC).ConfigureMuffinsGC(bytes);
            return;
        }

        if (bgm is MultiPlayerCOOPGCBeanstalk)
        {
            (bgm as MultiPlayerCOOPGCBeanstalk).ConfigureMuffinsGC(bytes);
        }
    }

    /// <summary>
    /// Only the versus Beanstalk mode handles a forced death screen.
    /// </summary>
    public static void ForceEnterDeathScreenGC(byte[] bytes)
    {
        BaseGameMode bgm = Handler;

        if (bgm is MultiPlayerGCBeanstalk)
        {
            (bgm as MultiPlayerGCBeanstalk).ForceEnterDeathScreenGC(bytes);
        }
    }
    #endregion

    #endregion

    #region custom functions

    #region enemy speed configuration / player flames effect

    /// <summary>
    /// Both factors start at 1. SetGlobalEnemyAnimationSpeed writes one or the other, so a perk
    /// slowdown and any other slowdown are stored separately and never overwrite each other.
    /// </summary>
    private float globalEnemyPerkSlowdown = 1;
    public float GlobalEnemyPerkSlowdown
    {
        get
        {
            return globalEnemyPerkSlowdown;
        }
    }

    private float globalEnemySlowdown = 1;
    public float GlobalEnemySlowdown
    {
        get
        {
            return globalEnemySlowdown;
        }
    }

    /// <summary>
    /// Created lazily on first access, which happens in Awake at the latest through the debug
    /// progress code.
    /// </summary>
    private PrefsKeeper prefsKeeper;
    public PrefsKeeper PrefKeeper
    {
        get
        {
            //Singleton pattern
            if (prefsKeeper == null)
            {
                prefsKeeper = new PrefsKeeper();
            }
            return prefsKeeper;
        }
    }

    public void SetGlobalEnemyAnimationSpeed(float newEnemySpeed, bool slowedDownByPerk)
    {
        if (slowedDownByPerk)
        {
            globalEnemyPerkSlowdown = newEnemySpeed;
        }
        else
        {
            globalEnemySlowdown = newEnemySpeed;
        }
    }



    /// <summary>
    /// For each i, every spawn point j with j &gt;= i is set to initial position i. Later passes
    /// overwrite earlier ones, so each point ends at its own saved position. With three points:
    /// pass 0 sets all to p0, pass 1 sets points 1 and 2 to p1, pass 2 sets point 2 to p2, giving
    /// p0, p1, p2. It relies on the list built by InititializePlayerSpawnPositions having the same
    /// order and count.
    /// </summary>
    public void ResetToInitialPlayerSpawnPosition()
    {
        for (int i = 0; i < playerSpawnPositions.Items.Count; i++)
        {
            for (int j = i; j < playerSpawnPositions.Items.Count; j++)
            {
                playerSpawnPositions.Items[j].transform.position = initialPlayerSpawnPositions[i];

            }
        }
    }

    /// <summary>
    /// Opening the slide hides the on-screen controls and marks the focused button as selected;
    /// closing shows the controls and clears the selection.
    /// </summary>
    public void OnPhoneSlidOpen (object sender,EventArgs ea)
    {
        SetControlButtonsActive(false);
        if (Button.focusedButton)
        {
            Button.focusedButton.Selected = true;
        }
    }
    public void OnPhoneSlidClose(object sender, EventArgs ea)
    {
        SetControlButtonsActive(true);
        if (Button.focusedButton)
        {
            Button.focusedButton.Selected = false;
        }
    }

    /// <summary>
    /// Only forwards to the game mode, which decides how pausing works for single player or
    /// multiplayer.
    /// </summary>
    public void OnButtonPausePressed(object sender, EventArgs ea)
    {
        eventsHandler.OnButtonPausePressed(sender,ea);
    }

    /// <summary>
    /// Acts only when pausing, and never in the Chinese-only build. It waits a frame, then opens
    /// the pause menu unless the after-death menu, the buy-points menu, the character level-up menu
    /// or the loading screen is showing; in those cases the empty branch does nothing.
    /// </summary>
    private IEnumerator OnApplicationPause(bool pause)
    {
        if (pause)
        {
            if (!GConst.ChineseOnlyBuild)
            {
                yield return null;
                if (pauseMenuController.groupAfterDeathMenu.active
                    || pauseMenuController.groupBuyPointsMenu.active
                    || pauseMenuController.buttonBackFromLvlUpCharacters.transform.parent.gameObject.active
                    || (loadingScreen != null && loadingScreen.gameObject.active))
                {
                }
                else
                {
                    OnButtonPausePressed(this, EventArgs.Empty);
                }

            }
        }
        yield return null;
    }
    /// <summary>
    /// Reapplies the screen orientation every frame, with true here where Awake passes false. In
    /// the editor only, keys switch the local character or trigger the perk button.
    /// </summary>
    void Update()
    {
        ConditionalCompile.SetScreenOrientation(true);
        #region debug for character change usage in editor mode only

        if (Application.isEditor)
        {
            if (Input.GetKeyDown("1"))
            {
                playerController.ChangeWeaponLocal(PlayerType.CharacterType.Knight);
            }
            else if (Input.GetKeyDown("2"))
            {
                playerController.ChangeWeaponLocal(PlayerType.CharacterType.Gnome);
            }
            else if (Input.GetKeyDown("3"))
            {
                playerController.ChangeWeaponLocal(PlayerType.CharacterType.Mage);
            }
            else if (Input.GetKeyDown("4"))
            {
                playerController.ChangeWeaponLocal(PlayerType.CharacterType.Archer);
            }
            else if (Input.GetKeyDown("5"))
            {
                playerController.ChangeWeaponLocal(PlayerType.CharacterType.Cyclops);
            }
            else if (Input.GetKeyDown("6"))
            {
                playerController.ChangeWeaponLocal(PlayerType.CharacterType.NinjaKitty);
            }
            else if (Input.GetKeyDown("7"))
            {
                playerController.ChangeWeaponLocal(PlayerType.CharacterType.Dragon);
            }
            else if (Input.GetKeyDown("8"))
            {
                playerController.ChangeWeaponLocal(PlayerType.CharacterType.Monkey);
            }
            else if (Input.GetKeyDown("9"))
            {
                playerController.ChangeWeaponLocal(PlayerType.CharacterType.Unicorn);
            }
            else if (Input.GetKeyDown("0"))
            {
                playerController.ChangeWeaponLocal(PlayerType.CharacterType.Zombie);
            }
            else if (Input.GetKeyDown("-"))
            {
                playerController.ChangeWeaponLocal(PlayerType.CharacterType.Grizzly);
            }
            else if (Input.GetKeyDown("="))
            {
                playerController.ChangeWeaponLocal(PlayerType.CharacterType.Bird);
            }
            else if (Input.GetKeyDown("`"))
            {
                playerController.ChangeWeaponLocal(PlayerType.CharacterType.Frog);
            }
            else if (Input.GetKeyDown(KeyCode.Backspace))
            {
                playerController.ChangeWeaponLocal(PlayerType.CharacterType.RainbowMan);
            }
            else if (Input.GetKeyDown(KeyCode.P))
            {
                playerController.ChangeWeaponLocal(PlayerType.CharacterType.Bull);
            } 
            else if (Input.GetKeyDown("]"))
            {
                OnButtonUsePerkPressed(this, EventArgs.Empty);
            }
            else if (Input.GetKeyDown("["))
            {
                playerController.ChangeWeaponLocal(PlayerType.CharacterType.PumpKing);
            }
            else if (Input.GetKeyDown("\\"))
            {
                playerController.ChangeWeaponLocal(PlayerType.CharacterType.Panda);
            }
            else if (Input.GetKeyDown("\'"))
            {
                playerController.ChangeWeaponLocal(PlayerType.CharacterType.Yeti);
            }
        }
        #endregion
    }
#endregion
    #region play GUI button listening and use 
    /// <summary>
    /// Works only outside the pause menu, while the player is controllable, perk slot 3 is active
    /// and more than 10 seconds have passed since the last use. For example, after a use at 30 s
    /// the next one is accepted after 40 s. The coroutine is started by name, so it can be stopped
    /// by that name.
    /// </summary>
    public void OnButtonUsePerkPressed(object sender, EventArgs ea)
    {

            if (!InPauseMenu)
            {
                if (playerController.controllable && playerController.ActivePerk[3] && Time.time - LastSlowDownTime > 10f)
                {
                    Handler.ChangeGameSpeed(5f, 0.5f, true, playerController.PlayerID);

                    StartCoroutine("DisplayPerkButtonWhenSlowdownIsAvailableAgain");
                    LastSlowDownTime = Time.time;
                }
            }
    }

    
    #region Somewhere Over The Rainbow event handling
    /// <summary>
    /// Depends on the list created in Awake; a portal registering before Awake would find it null.
    /// </summary>
    public void RegisterPortals(Portal portal)
    {
        portals.Add(portal);
    }
    /// <summary>
    /// Only one Dracula is kept; a later registration replaces the earlier one.
    /// </summary>
    public void RegisterDracula(Dracula dracula)
    {
        this.dracula = dracula;
    }
    #endregion


    //Sets the availability of the slowdown to true after the proper amount of time has passed and the player has not used the perk mechanic vanished for time being
    public IEnumerator DisplayPerkButtonWhenSlowdownIsAvailableAgain()
    {
        // Waits 10 seconds of scaled game time, matching the cooldown in OnButtonUsePerkPressed.
        // If the game is paused or the perk is gone at that moment, the button stays hidden until
        // ShowGamePlayGUI sets it again.
        yield return new WaitForSeconds(10.0f);

        if (!InPauseMenu && playerController.ActivePerk[3])
        {
            inputController.SetPerkButtonActive(true);
        }
    }
#endregion
    #region Helper Methods
    /// <summary>
    /// Applies the same movement percent to every enemy in the Instantiator's active list.
    /// </summary>
    public void SetAllEnemiesToSpeedPercent(float movementPercent)
    {
        foreach (EnemyModel enemy in Instantiator.Instance.activeEnemies)
        {
            enemy.SetEnemySpeedTo(movementPercent);
        }
    }

    public Vector3 GetRndSpawnPosition()
    {
        // The integer overload of Random.Range excludes its maximum, so the index falls between 0
        // and Count - 1.
        int rndIndex = UnityEngine.Random.Range(0, playerSpawnPositions.Items.Count);
        return playerSpawnPositions[rndIndex].transform.position;
    }


    // Query character database for property specified in value aPropertyIndex , with the corresponding aCharacterType
    public float GetPropertyValue(PlayerType.CharacterType aCharacterType, int aPropertyIndex)
    {
        // Uses the level stored in prefs for that character, which is 0 when none has been saved.
        return GetPropertyValue(aCharacterType, aPropertyIndex, GetCharacterLevel(aCharacterType));
    }

    /// <summary>
    /// Maps the character's percent at the given level linearly onto the property's min and max.
    /// For example, with percents [0, 40, 100], level 1, min 2 and max 12, the result is 2 + 40 *
    /// 10 / 100 = 6. The level must be a valid index into percentActiveByLevel.
    /// </summary>
    public float GetPropertyValue(PlayerType.CharacterType aCharacterType, int aPropertyIndex, int characterLevel)
    {
        CharacterCard currCharacter = pauseMenuController.characterUpgradeMenus[(int)aCharacterType];

        // Cards are looked up by the enum value; a mismatch is only logged and the calculation
        // still uses that card.
        if (currCharacter.playerType != aCharacterType)
        {
            DebugMuffin.LogError("upgrade menus are not ordered in the objectPool");
        }
        #region calc

        float currCharPercent = currCharacter.propertyValues[aPropertyIndex].percentActiveByLevel[characterLevel];
        float minCharPercent = currCharacter.propertyValues[aPropertyIndex].percentActiveByLevel[0];
        float maxCharPercent = currCharacter.propertyValues[aPropertyIndex].percentActiveByLevel[(currCharacter.propertyValues[aPropertyIndex].percentActiveByLevel.Length - 1)];

        float minValue = currCharacter.minMaxValuesPerProperty[aPropertyIndex].minValue;
        float maxValue = currCharacter.minMaxValuesPerProperty[aPropertyIndex].maxValue;
        return minValue + (((currCharPercent - minCharPercent) * (maxValue - minValue)) / (maxCharPercent - minCharPercent));

        #endregion
    }

    /// <summary>
    /// Character levels are stored under the enum's name, for example "Knight", with a default of
    /// 0.
    /// </summary>
    public int GetCharacterLevel(PlayerType.CharacterType charType)
    {
        return PrefKeeper.GetValueCSPM(charType.ToString(), 0);
    }
    #endregion
    #region Lava boss helper methods

    public void UpdateBossHealthBar(float healthPercent)
    {
        // The boss bar is optional, so missing bars are skipped.
        if (BossHealthBar)
        {
            BossHealthBar.UpdateProgressBar(healthPercent);
        }
    }
    #endregion
    #region stats calc methods

    /// <summary>
    /// Spreads three achievement checks over separate frames, then clears the kill count. The
    /// checks read the count before the reset.
    /// </summary>
    public IEnumerator PlayerAchievementChecks(PlayerType currentPlayerType)
    {
        yield return null;
        AchievementManager.PlayerKillLoadingTipsUpdate(currentPlayerType);
        yield return null;
        AchievementManager.AchCharacterKillCheck(currentPlayerType);
        yield return null;
        AchievementManager.PlayerUsedLoadingTipsUpdate(currentPlayerType);
        currentPlayerType.STATS_KILL_COUNT = 0;
    }

    /// <summary>
    /// The false path only hides the perk root and the notification text. The true path rebuilds
    /// the whole HUD through Handler and the input controller.
    /// </summary>
    public void ShowGamePlayGUI(bool aValue)
    {
        inputController.buttonPerk.parent.parent.gameObject.SetActiveRecursively(aValue);
        if (aValue)
        {
            //reset the perk button state first
            inputController.SetPerkButtonActive(false);

            //show in game gui
            Handler.ShowGUI();
            Handler.ResetInGameMuffinCount();
            Handler.UpdateInGameMuffinCount();

            //check if its available and show it
            inputController.SetPerkButtonActive(playerController.ActivePerk[3]);
            inputController.InitUI();
            inputController.PlayerControllerRef = playerController;

            // The centered message is hidden when play resumes; CountDownAndStartGame turns it on
            // again when needed.
            inGameMessageTextCentered.gameObject.active = false;

            //Manage extra lives UI
            UpdateExtraLivesUI(playerController.ExtraLifesAvailable);

            // The rage bar is shown only once CheckIfBullUnlocked has enabled rage mode.
            if (rageModeEnabled)
            {
                RageProgressBar.transform.parent.gameObject.SetActiveRecursively(true);
            }
            else
            {
                RageProgressBar.transform.parent.gameObject.SetActiveRecursively(false);
            }

            // The boss bar is always hidden first and then shown again only when a lava boss has
            // been set through Diablo.
            if (BossHealthBar)
            {
                BossHealthBar.transform.parent.gameObject.SetActiveRecursively(false);
            }
            if (Diablo)
            {
                BossHealthBar.transform.parent.gameObject.SetActiveRecursively(true);
            }


            #region disable control buttons if hardware exists
            // When a hardware controller is reported connected, or the phone is slid open, the
            // on-screen movement, attack, jump and pause buttons are hidden.
            if (ConditionalCompile.PSPhoneSlided || MogaController.connected)
            {
               
                SetControlButtonsActive(false);

            }
            #endregion
        }
        // Runs on both paths, so notifications are always hidden when the GUI is toggled.
        textMultiplayerNotifications.gameObject.SetActiveRecursively(false);
    }


    /// <summary>
    /// Switches left, attack, right, jump and pause together; the perk button is left alone.
    /// </summary>
    public void SetControlButtonsActive(bool value)
    {
        inputController.buttonLeft.gameObject.SetActiveRecursively(value);
        inputController.buttonAttack.gameObject.SetActiveRecursively(value);
        inputController.buttonRight.gameObject.SetActiveRecursively(value);
        inputController.buttonJump.gameObject.SetActiveRecursively(value);
        inputController.buttonPause.gameObject.SetActiveRecursively(value);
    }

    /// <summary>
    /// Shows the bar at full health (1) only when a lava boss exists.
    /// </summary>
    public void ShowBossHealthBar()
    {
        if (lavaBoss)
        {
            BossHealthBar.transform.parent.gameObject.SetActiveRecursively(true);
            BossHealthBar.UpdateProgressBar(1);
        }
    }

    /// <summary>
    /// Shrinks each of the first three icons that is currently active, without the pop sound.
    /// </summary>
    public void HideAllExtraLives()
    {
        for (int i = 0; i < 3; i++)
        {
            if (playerLivesUI[i].active)
            {
                StartCoroutine(HideExtraLife(i,false));
            }
        }
    }

    /// <summary>
    /// Rage mode turns on once the muffin total reaches the Bull card's requirement, but never in
    /// demo mode. Only an exact match starts the bar and resets the kill count. For example, with a
    /// requirement of 100, a total of 100 starts the bar, while 101 only sets the flag.
    /// </summary>
    public void CheckIfBullUnlocked(int totalMuffinsGathered)
    {
        if (totalMuffinsGathered >= pauseMenuController.characterUpgradeMenus[(int)PlayerType.CharacterType.Bull].muffinsRequiredToUnlock && !GConst.DemoModeCharacters)
        {
            if (totalMuffinsGathered == pauseMenuController.characterUpgradeMenus[(int)PlayerType.CharacterType.Bull].muffinsRequiredToUnlock)
            {
                RageProgressBar.transform.parent.gameObject.SetActiveRecursively(true);
                RageProgressBar.Init();
                Handler.KillCount = 0;
                RageProgressBar.UpdateProgressBar(0);
            }
            rageModeEnabled = true;
        }
    }

    #endregion
    #region Pause Stuff

        /// <summary>
        /// Stops the named RealTimePause coroutine started by the countdown, then hands control to
        /// ResumeGamePrepare.
        /// </summary>
        public void ResumeGameFromPause()
        {
     
            this.StopCoroutine("RealTimePause");
            
            ResumeGamePrepare();
        }



    #region Manage all extras lives


    /// <summary>
    /// Two lives shows three icons, one life shows two, and any other value shows one or none. The
    /// drop from 2 to 1 and from 1 to 0 animates the lost icon, while other changes hide icons at
    /// once. For example, going from 2 to 1 shrinks icon 2 with a pop and restores icons 0 and 1 to
    /// full scale.
    /// </summary>
    public void UpdateExtraLivesUI(int extraLives)
    {
        switch(extraLives)
        {
            case 2:
               playerLivesUI[0].active = true;
               playerLivesUI[1].active = true;
               playerLivesUI[2].active = true;

               // Cancels any hide tween still running on these icons before their scale is reset,
               // so an icon that is being shrunk does not end up at zero scale.
               iTween.StopByName(playerLivesUI[0], "hideExtraLife");
               iTween.StopByName(playerLivesUI[1], "hideExtraLife");
               iTween.StopByName(playerLivesUI[2], "hideExtraLife");
               

               playerLivesUI[0].transform.localScale = Vector3.one * extraLivesInitialScale;
               playerLivesUI[1].transform.localScale = Vector3.one * extraLivesInitialScale;
               playerLivesUI[2].transform.localScale = Vector3.one * extraLivesInitialScale;
               currentExtraLivesToShow = 2;

               break;

               case 1:

                // The animation plays only when three icons were visible; otherwise the third icon
                // is simply switched off.
                if(currentExtraLivesToShow == 2)
                {
                    StartCoroutine(HideExtraLife(2,true));
                }
                else
                {
               playerLivesUI[2].active = false;
                }

               playerLivesUI[0].active = true;
               playerLivesUI[1].active = true;
               iTween.StopByName(playerLivesUI[0], "hideExtraLife");
               iTween.StopByName(playerLivesUI[1], "hideExtraLife");
               playerLivesUI[0].transform.localScale = Vector3.one * extraLivesInitialScale;
               playerLivesUI[1].transform.localScale = Vector3.one * extraLivesInitialScale;
               currentExtraLivesToShow = 1;
               break;

               

               default:
               // Coming from one life, icon 1 is animated out and icon 0 stays at full scale. From
               // any other state, all three icons are hidden at once.
               if(currentExtraLivesToShow == 1)
                {
                    StartCoroutine(HideExtraLife(1,true));
                    playerLivesUI[0].active = true;

                    playerLivesUI[2].active = false;
                    iTween.StopByName(playerLivesUI[0], "hideExtraLife");
                    playerLivesUI[0].transform.localScale = Vector3.one * extraLivesInitialScale;
                }
                else
                {
                   playerLivesUI[0].active = false;
                   playerLivesUI[1].active = false;
                   playerLivesUI[2].active = false;
                }

               currentExtraLivesToShow = 0;
               break;

        }
    }

    #endregion
    #region Pause Methods
    /// <summary>
    /// Waits on Time.realtimeSinceStartup, so Time.timeScale does not affect it. A countdown still
    /// runs while game time is stopped, and an amount of 1 waits about one real second.
    /// </summary>
    private IEnumerator RealTimePause(float amount)        //Convenience method for preventing Time.timescale to  interfere with PauseMenu Coroutines 

    {


        float destinationTime = Time.realtimeSinceStartup + amount;
        while (Time.realtimeSinceStartup <= destinationTime)
        {
            yield return null;
        }
    }

    //Take control of the local player until level up menu is removed
    private void ResumeGamePrepare()
    {
        // The player loses control while resuming. The music fade is stopped by name before
        // restarting so only one fade runs, and the game mode handles the rest of the resume.
        playerController.controllable = false;
        Instance.musicManager.StopCoroutine("FadeGameplayMusic");
        Instance.musicManager.StartCoroutine("FadeGameplayMusic", true);
        Handler.OnResumeGamePrepare();
    }

    public void ShowWaitingMessage()
    {
        // Shows the localized waiting text in the popup system's status area.
        popUpSystem.ShowStatusMessage(Language.Instance.GetText("WAITING_FOR_PLAYERS"));
    }

    public IEnumerator CountDownAndStartGame()
    {
        // Clears the waiting status before showing 3, 2 and 1, each for about one real second,
        // then hides the text and asks the mode to restore the time scale.
        popUpSystem.HideStatusMessage(false);
        inGameMessageTextCentered.gameObject.active = true;

        int secondsLeft = 3;
        while (secondsLeft > 0)
        {
            inGameMessageTextCentered.SetText(secondsLeft.ToString(), true);
            // RealTimePause is started by name so ResumeGameFromPause can stop it.
            yield return StartCoroutine("RealTimePause",1f);
            secondsLeft--;
        }

        inGameMessageTextCentered.gameObject.active = false;  //Text disappears
        Handler.OnRestoreTimeScale();              //resume

    }

    private IEnumerator HideExtraLife(int lifeIndex,bool playSound)
    {
        // The tween is named "hideExtraLife" so UpdateExtraLivesUI can cancel it. The pop plays at
        // 0.3 s and the icon is switched off at 0.5 s, when the tween ends.
        playerLivesUI[lifeIndex].ScaleTo(Vector3.zero, 0.5f, 0.0f, EaseType.easeInElastic, "hideExtraLife");
        yield return new WaitForSeconds(0.3f);
        if (playSound)
        {
            AudioUtils.PlayClipAtPoint(soundPop, transform.position);
        }

        yield return new WaitForSeconds(0.2f);
        playerLivesUI[lifeIndex].active = false;
    }
#endregion
#endregion

#endregion
    #region TEST FOR BACKGROUND SPRITE BREAK

    /// <summary>
    /// The pause camera being enabled is the only test for the pause menu, so pausing is read from
    /// that camera's state.
    /// </summary>
    public bool InPauseMenu
    {
        get
        {
            return pauseMenuController.pauseCamera.enabled;
        }
    }

    public void InititializePlayerSpawnPositions(Transform playerSpawnPointsPool)
    {
        // Builds the spawn pool from the given parent and records each point's starting position
        // in pool order. GetRndSpawnPosition and ResetToInitialPlayerSpawnPosition both need this
        // to have run first.
        playerSpawnPositions = new ObjectPool<Transform>(playerSpawnPointsPool);
 
        initialPlayerSpawnPositions = new List<Vector3>();
        foreach (Transform spawnPos in playerSpawnPositions.Items)
        {
            initialPlayerSpawnPositions.Add(spawnPos.position);
        }
    }
    #endregion
}
