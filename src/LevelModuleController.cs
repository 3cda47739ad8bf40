/*
 * Builds the climbing level by stacking modules from a fixed list. SpawnModule places each new
 * module above the current one, offset by its height plus distanceBetweenPlatforms, and picks it
 * from the compatibility table while skipping the current and previous module. SetupNewModule then
 * moves the spawn points, camera limits, colliders, fall-off trigger and spawnHeight to follow the
 * stack. In the beanstalk mode, Update tracks the greatest height reached and asks the game
 * handler for a new module once the player passes spawnHeight. ResetToInitialState restores the
 * first module and the shared counters, while coroutines scroll the camera-attached background and
 * pulse the sudden-death icon.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelModuleController : MonoBehaviour {

    /// <summary>
    /// Set in Awake; SetupNewModule passes it to the handler when moving muffin spawn points.
    /// </summary>
    public static LevelModuleController Instance = null;

    public List<LevelModule> modules;
    public List<GameObject> propGroups;

    /// <summary>
    /// Divides spawnHeight to pick a prop group: a spawnHeight of 25 with a value of 10 selects
    /// group 2, clamped to the last group.
    /// </summary>
    public float changePropsAtHeights;
    public TextMesh highScoreMesh;
    public Transform cameraUpperLimitTransfrom;
    public Transform cameraLowerLimitTransform;
    public Transform cameraLeftLimitTransform;
    public Transform cameraZoomOutPoint;
    public Transform sideColliderParent;
    public Transform fallOffTrigger;
    public Transform upperCollider;
    public Transform playerHoldBackCollider;
    /// <summary>
    /// Holds one row per module index, where entry i of a row says whether module i may follow that
    /// module.
    /// </summary>
    public List<Compatible> compatibilities;
    public MuffinSpawnPoint[] muffinSpawnPoints;
    public Transform[] playerSpawnPoints;
    public Transform enemySpawnPoint;
    public Transform scrollingBackground;
    public Transform doubleRainbows;

    /// <summary>
    /// The background moves down by this factor times the height climbed, and it stops once it
    /// would pass scrollingBackgroundMinLocalYPos.
    /// </summary>
    public float scrollingBackgroundMoveScale;
    public float scrollingBackgroundMinLocalYPos;

    public int firstModuleIndex;
    public float distanceBetweenPlatforms = 3.0f;
    public float falloffTriggerHeight;

    /// <summary>
    /// Counts the modules placed since the last reset, starting at 1 for the first module; reaching
    /// 3 ends initialSpawning, and values above 3 enable moving the player spawn points.
    /// </summary>
    private int platformCount = 0;

    private bool suddenDeathDanger = false;
    private int currentModuleIndex;
    private int previousModuleIndex;
    private float currentHeight;
    /// <summary>
    /// Holds the middle of the newest module; Update compares the player's y with it to decide when
    /// to ask for another module.
    /// </summary>
    private float spawnHeight;
    private Vector3 firstModulePosition;
    private List<MuffinScript> muffinsInScene;
    private Vector3 playerInitialPosition;
    private TextMesh[] friendScoreTexts;

    private Vector3 backgroundInitialLocalPos;
    
    /// <summary>
    /// True from a reset until the third module is placed; while it is true, SetupNewModule leaves
    /// the lower camera limit where it is.
    /// </summary>
    private bool initialSpawning = false;
    public bool InitialSpawning { get { return initialSpawning; } }

    public LevelModule currentModule { get { return modules[currentModuleIndex]; } }

    public LevelModule prevModule { get { return modules[previousModuleIndex]; } }

    public int PlatformCount { get { return platformCount; } }

    public float SpawnHeight { get { return spawnHeight; } }

    void Awake() {
        platformCount = 1;

        Instance = this;
        currentModuleIndex = firstModuleIndex;
        previousModuleIndex = firstModuleIndex;
        // Top of the first module: its y plus its height.
        currentHeight = modules[currentModuleIndex].transform.position.y + modules[currentModuleIndex].height;
        // Half the first module's height, without its y position; SetupNewModule later sets it to
        // a module's y plus half its height.
        spawnHeight = modules[currentModuleIndex].height / 2;
        firstModulePosition = modules[currentModuleIndex].transform.position;
        // Parenting the background to the camera makes it follow the camera, so the coroutine only
        // has to adjust its local y.
        scrollingBackground.transform.parent = GamePlayController.Instance.currCamera.transform;
        backgroundInitialLocalPos = scrollingBackground.transform.localPosition;
        scrollingBackground.transform.localPosition = Vector3.zero;
        // Sentinel meaning the player's start is not yet known; UpdateHeightReached records the
        // player's position as the start while it holds this value.
        playerInitialPosition = -1.0f * Vector3.one;

    }

    IEnumerator ScrollingBackgroundPositioner()
    {
        while (gameObject.active)
        {
            // Until the start is recorded, playerInitialPosition.y is -1, so the height here is
            // measured from y -1.
            float height = GamePlayController.Instance.playerController.XForm.position.y - playerInitialPosition.y;
            float newY = -1 * scrollingBackgroundMoveScale * (height);
            // With a scale of 0.1 and 20 units climbed, newY is -2 and is applied. Past the
            // minimum the background keeps its last position, and it also freezes while the player
            // is dead.
            if (newY > scrollingBackgroundMinLocalYPos
                && GamePlayController.Instance.playerController.Alive)
            {
                Vector3 pos = scrollingBackground.transform.localPosition;
                pos.y = newY;
                scrollingBackground.transform.localPosition = pos;
            }

            yield return null;
        }
    }

    void Start() {
        StartCoroutine("ScrollingBackgroundPositioner");
        InitFriendsScores();
    }

    /// <summary>
    /// Writes the stored high score into the label and, when the score is positive, moves the label
    /// to that y, so a score of 42 puts the marker at height 42.
    /// </summary>
    void SetUpHighScoreMesh() {
        if (highScoreMesh) {
            string highScoreLabel = "HighScore";
            int highScore = GamePlayController.Instance.PrefKeeper.LevelHighScore;
            highScoreMesh.SetText("-----" + highScoreLabel + ": " + highScore + "m", true);
            if (highScore > 0) {
                highScoreMesh.transform.position = new Vector3(highScoreMesh.transform.position.x, highScore, highScoreMesh.transform.position.z);
            }
        }
    }

    void InitFriendsScores() {
       
    }

    /// <summary>
    /// Returns the position of the first active muffin in the pool, or Vector3.zero when none is
    /// active.
    /// </summary>
    Vector3 GetActiveMuffinPos() {
        foreach (MuffinScript m in Instantiator.Instance.normalMuffins.Items) {
            if (m.gameObject.active) return m.transform.position;
        }
        return Vector3.zero;
    }

    void Update() {
        // Only the beanstalk single-player handler climbs; other modes skip height tracking and
        // module spawning here.
        if (GamePlayController.Handler is SinglePlayerBeanstalk) {
            UpdateHeightReached(GamePlayController.Instance.playerController);
            if (GamePlayController.Instance.playerController.XForm.position.y > spawnHeight) {
                // A module is requested only while the player is above spawnHeight but still below
                // the active muffin; with no active muffin, the check is against y 0.
                if (GamePlayController.Instance.playerController.XForm.position.y < GetActiveMuffinPos().y) {
                    GamePlayController.Handler.SpawnLevelModule();
                }
            }
        }
    }

    /// <summary>
    /// On the first alive frame after a reset, records the player's position as the start, then
    /// raises HeightReached only when the new height beats it. Starting at y 2 and standing at 9.5
    /// gives 7.5, which replaces a stored 6 but not a stored 8.
    /// </summary>
    void UpdateHeightReached(PlayerController pc) {
        if (pc.Alive) {
            if (playerInitialPosition == -1.0f*Vector3.one) playerInitialPosition = pc.XForm.position;
            float newHeight = pc.XForm.position.y - playerInitialPosition.y;
            if (newHeight > GamePlayController.Handler.HeightReached && playerInitialPosition != -1.0f*Vector3.one) {
                GamePlayController.Handler.HeightReached = newHeight;
                GamePlayController.Handler.UpdateInGameMuffinCount();
            }
        }
    }

    /// <summary>
    /// Returns the level to its first module. It clears the alert and the counters, hides every
    /// module and prop group, restores the first module at its saved position and runs
    /// SetupNewModule with that module in all three roles.
    /// </summary>
    public void ResetToInitialState() {
	   GamePlayController.Instance.suppedDeathIcon.gameObject.SetActiveRecursively(false);
	   // Set before SetupNewModule so that the lower camera limit is not moved; platformCount 1
	   // likewise keeps the player spawn points where they are.
	   initialSpawning = true;
        platformCount = 1;
        playerInitialPosition = -1.0f * Vector3.one;
        StopSuddenDeathAlert();
        GamePlayController.Handler.HeightReached = 0;
        GamePlayController.Handler.UpdateInGameMuffinCount();

        //Deactivate every module
        foreach (LevelModule lm in modules) {
            lm.gameObject.SetActiveRecursively(false);
        }

        //Activate and position first module
        LevelModule firstModule = modules[firstModuleIndex];
        firstModule.transform.position = firstModulePosition;
        // SetupNewModule moves the fall-off trigger only when the previous and current modules
        // differ, which they do not here, so the trigger is placed directly: with a
        // falloffTriggerHeight of 4, it sits 3.5 units below the module.
        fallOffTrigger.transform.position = firstModule.transform.position - Vector3.up * (falloffTriggerHeight / 2 + 1.5f);
        upperCollider.transform.position = firstModule.transform.position + Vector3.up * firstModule.height * 2;
        firstModule.gameObject.SetActiveRecursively(true);
        currentHeight = firstModulePosition.y;

        currentModuleIndex = firstModuleIndex;
        previousModuleIndex = firstModuleIndex;
        SetupNewModule(firstModule, firstModule, firstModule);
        // Replaces the top limit that SetupNewModule just set at one module height, raising it to
        // three heights above the module's base.
        cameraUpperLimitTransfrom.position = firstModule.transform.position + Vector3.up * 3 * firstModule.height;

        // Modes other than SinglePlayer snap the camera back to y 0 before the limits are
        // recalculated.
        if (!(GamePlayController.Handler is SinglePlayer)) {
            GamePlayController.Instance.currCamera.transform.position = new Vector3(GamePlayController.Instance.currCamera.transform.position.x,
                0, GamePlayController.Instance.currCamera.transform.position.z);
        }
        GamePlayController.Instance.currCamera.RecalculateLimits();

        SetUpHighScoreMesh();

        foreach (GameObject go in propGroups) {
            go.gameObject.SetActiveRecursively(false);
        }
    }

    /// <summary>
    /// Places the next module and returns the index used: the module is chosen at random when
    /// nextModuleIndex is -1 and taken as given otherwise.
    /// </summary>
    public int SpawnModule(int nextModuleIndex = -1) {
        platformCount++;
        // After a reset, the second module brings the count to 2 and the third to 3, which ends
        // initialSpawning.
        if (platformCount >= 3) {
            initialSpawning = false;
        }
        if (nextModuleIndex == -1) {
            List<int> possibleIndex= new List<int>();
            for (int i = 0; i < compatibilities[currentModuleIndex].compatible.Count; i++) {

				// A candidate must be marked compatible with the current module and differ from
				// both the current and the previous module. If none qualifies, the list is empty
				// and indexing it throws.
				if (compatibilities[currentModuleIndex].compatible[i] && i != currentModuleIndex && i != previousModuleIndex) 
				{
                    possibleIndex.Add(i);
                }
            }
			// Random.Range with int bounds excludes the upper bound, so every candidate has an
			// equal chance.
			nextModuleIndex = possibleIndex[Random.Range(0,possibleIndex.Count)];
        }
        LevelModule nextModule = modules[nextModuleIndex];
        LevelModule currentModule = modules[currentModuleIndex];
        LevelModule previousModule = modules[previousModuleIndex];

        // Stacks the module directly above the current one: a module at y 10 with height 6 and a
        // gap of 3 puts the next one at y 19, with the same x and z 0.
        nextModule.transform.position = new Vector3(currentModule.transform.position.x,currentModule.transform.position.y + currentModule.height + distanceBetweenPlatforms, 0.0f);

        SetupNewModule(nextModule, currentModule, previousModule);
        PositionBackgroundProps(nextModuleIndex, previousModuleIndex);
        // The indices shift only after props are placed, because PositionBackgroundProps still
        // needs the old previous index.
        previousModuleIndex = currentModuleIndex;
        currentModuleIndex = nextModuleIndex;
        return nextModuleIndex;
    }

    /// <summary>
    /// Runs after SetupNewModule, so spawnHeight is already the new module's middle when the group
    /// is picked.
    /// </summary>
    void PositionBackgroundProps(int nextModuleIndex, int prepreModuleIndex) {
        int currIndex = Mathf.FloorToInt(spawnHeight / changePropsAtHeights);
        currIndex = Mathf.Min(currIndex, propGroups.Count - 1);

        GameObject propGroup = propGroups[currIndex];
        //the prepreModuleIndex can be either currentModule or previous module
        if (propGroup.transform.position.y < modules[prepreModuleIndex].transform.position.y) {
            propGroup.gameObject.SetActiveRecursively(false);
            Vector3 pos = propGroup.transform.position;
            pos.y = modules[nextModuleIndex].transform.position.y + modules[nextModuleIndex].height / 2;
            propGroup.transform.position = pos;
            propGroup.gameObject.SetActiveRecursively(true);
        }
    }

    /// <summary>
    /// Moves every marker that follows the stack to the newly placed module. nextModule is the
    /// module being added, currentModule the one below it and previousModule the one below that.
    /// </summary>
    void SetupNewModule(LevelModule nextModule, LevelModule currentModule, LevelModule previousModule) {
        //Muffin spawn point
        for (int i = 0; i < nextModule.muffinSpawnPoints.Length; i++) {
            // Each next-module point i triggers a call for every controller slot from i upward:
            // with 2 module points and 3 slots, the handler sees slots 0, 1, 2, then 1, 2.
            for (int j = i; j < muffinSpawnPoints.Length; j++) {
               GamePlayController.Handler.OnChangeMUffinSpawnPosition(j, Instance, nextModule, currentModule);
            }
        }
        //Player spawn point
        if (platformCount > 3) //ignore first where my position is not well set.
        { 
            // Uses the same pattern with the current module's points: slot j gets one call per
            // point i up to j, and the last call uses point j or the module's last point.
            for (int i = 0; i < currentModule.playerSpawnPoints.Length; i++) {
                for (int j = i; j < GamePlayController.Instance.playerSpawnPositions.Items.Count; j++) {
                    GamePlayController.Handler.OnChangePlayerSpawnPosition(j, currentModule.playerSpawnPoints[i].transform.position);
            }
            }
        }
        
        //Enemy spawn point
        enemySpawnPoint.transform.position = nextModule.enemySpawnPoint.position;

        //set Up camera limits
        Vector3 cameraUpLimit = cameraUpperLimitTransfrom.position;
        // The upper camera limit is the top of the new module; the lower limit rises to the base
        // of the module two below, but only after initial spawning.
        cameraUpLimit.y = nextModule.transform.position.y + nextModule.height;
        cameraUpperLimitTransfrom.position = cameraUpLimit;
        if (!initialSpawning)
        {
            Vector3 cameraLowLimit = cameraLowerLimitTransform.position;
            cameraLowLimit.y = previousModule.transform.position.y;
            cameraLowerLimitTransform.position = cameraLowLimit;
        }
        Vector3 zOutPoint = cameraZoomOutPoint.position;
        // The zoom-out point sits at the middle of the current module, and the double rainbows are
        // moved to the same y.
        zOutPoint.y = currentModule.transform.position.y + currentModule.height / 2;
        cameraZoomOutPoint.position = zOutPoint;

        GamePlayController.Instance.currCamera.RecalculateLimits();

        doubleRainbows.transform.position = new Vector3(doubleRainbows.position.x, cameraZoomOutPoint.position.y, doubleRainbows.position.z);
        //Put folding colliders

        sideColliderParent.transform.position = new Vector3(sideColliderParent.transform.position.x,
            currentModule.transform.position.y, sideColliderParent.transform.position.z);
       
        //upper collider
        upperCollider.transform.position = nextModule.transform.position + Vector3.up * nextModule.height * 2;

        // When the same module fills both roles, as at a reset, the trigger stays where the caller
        // put it.
        if (previousModule != currentModule) {
             fallOffTrigger.transform.position = previousModule.transform.position - Vector3.up * (falloffTriggerHeight / 2 + 1.5f);
        }

        // The hold-back collider sits at the top of the new module, and the upper collider one
        // more module height above it.
        playerHoldBackCollider.transform.position = nextModule.transform.position + Vector3.up * nextModule.height;

        spawnHeight = nextModule.transform.position.y + nextModule.height / 2;

        // The module is activated last, after all markers and limits are in place.
        nextModule.gameObject.SetActiveRecursively(true);
    }

    public void StartSuddenDeathAlert() {
        // The flag makes repeated calls do nothing until StopSuddenDeathAlert clears it.
        if (!suddenDeathDanger) {
            GamePlayController.Instance.suppedDeathIcon.gameObject.SetActiveRecursively(true);
            StartCoroutine("PunchScaleAlert");
            suddenDeathDanger = true;
        }
    }

    public void StopSuddenDeathAlert() {
        if (suddenDeathDanger) {
            GamePlayController.Instance.suppedDeathIcon.gameObject.SetActiveRecursively(false);
            suddenDeathDanger = false;
        }
    }

    IEnumerator PunchScaleAlert() {
        Transform iconTrans = GamePlayController.Instance.suppedDeathIcon;
        // The loop ends once the icon is deactivated, which both StopSuddenDeathAlert and
        // ResetToInitialState do.
        while (iconTrans.gameObject.active) {
            iconTrans.gameObject.PunchScale(new Vector3(0.2f, 0.2f, 0), 0.5f, 0);
            yield return new WaitForSeconds(1.0f);
        }
    }
    /// <summary>
    /// Serializable lets Unity store each row of the table on the controller as inspector data.
    /// </summary>
    [System.Serializable]
    public class Compatible {
        public List<bool> compatible;
    }
}
