/*
 * Wraps hierarchy parents into typed ObjectPools in PopulateArrays, then hands out pooled muffins,
 * enemies, particle effects, texts and ice effects by placing, configuring and reactivating them.
 * Enemy waves come from SpawnEnemiesCR, a coroutine that uses a FormationManager built in Awake
 * from formationsTree. It waits while too many enemies are active, then plays each formation
 * through SpawnEnemyFormation, which reports each chosen enemy to GamePlayController.Handler
 * rather than activating it. SpawnEnemySimple is the step that activates a given pooled enemy and
 * records it in activeEnemies. The resetEnemySpawner flag is set from outside and polled by both
 * coroutines, and PopulateArrays must run before any spawn call because every spawn method reads
 * the pools it creates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Spawns pooled enemies, muffins and effects, and holds references to each active enemy in the game.

public class Instantiator : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; if several instances wake, the getter returns whichever woke last.
	/// </summary>
	static Instantiator singleInstance = null;

	/// <summary>
	/// Logs an error when no instance has woken yet, but still returns null, so a caller that runs
	/// before Awake gets null back.
	/// </summary>
	public static Instantiator Instance {
		get {
			if (singleInstance == null) {
				DebugMuffin.LogError("There must be at least 1 instantiator in tha house");
			}
			return singleInstance;
		}
	}

	// Pools declaration
	public Transform normalMuffinsPool;
	/// <summary>
	/// In each Transform and ObjectPool pair below, the Transform is the parent assigned in the
	/// inspector and the pool is rebuilt from it in PopulateArrays, so a pool assigned in the
	/// inspector is replaced there.
	/// </summary>
	public ObjectPool<MuffinScript> normalMuffins;
	public Transform silverMuffinsPool;
	public ObjectPool<MuffinScript> silverMuffins;
	public Transform goldMuffinsPool;
	public ObjectPool<MuffinScript> goldMuffins;
	public Transform groundFlamesPool;
	public ObjectPool<GroundFlames> groundFlames;
	public Transform pandaSlamSmokePool;
	public ObjectPool<ParticleEmitter> pandaSlamSmokes;
	public Transform pumpkinExplosionsPool;
	public ObjectPool<ParticleSystemActivator> pumpkinExplosions;
	public Transform eggExplosionsPool;
	public ObjectPool<ParticleSystemActivator> eggExplosions;
	public Transform enemyImpactsSmallPool;
	public ObjectPool<ParticleSystemActivator> enemyImpactsSmall;
	public Transform enemyImpactsLargePool;
	public ObjectPool<ParticleSystemActivator> enemyImpactsLarge;
	public Transform starsSparksLargePool;
	public ObjectPool<ParticleSystemActivator> starsSparksLarge;
	public Transform electricitySparksLargePool;
	public ObjectPool<ParticleSystemActivator> electricitySparksLarge;
	public Transform unicornPoopExplosionsPool;
	public ObjectPool<ParticleSystemActivator> unicornPoopExplosions;
	public Transform CrackingIce4SmallEnemiesPool;
	public ObjectPool<Transform> crackingIce4SmallEnemies;
	public Transform CrackingIce4LargeEnemiesPool;
	public ObjectPool<Transform> crackingIce4LargeEnemies;
	public Transform CrackingIceWallPool;
	public ObjectPool<Transform> crackingIce4Walls;
	public Transform rainbowTrailsPool;
	ObjectPool<Transform> rainbowTrails;
	public Transform stickyArrowsPool;
	public ObjectPool<StickyArrow> stickyArrows;
	public Transform stickyShurikensPool;
	public ObjectPool<StickyArrow> stickyShurikens;
	public Transform blackHolesPool;
	public ObjectPool<BlackHole> blackHoles;
	public Transform stickyFireTrailsPool;
	public ObjectPool<StickyFireTrails> stickyFireTrails;
	public Transform scoreTextsPool;
	public ObjectPool<Score3DText> score3DTexts;
	public Transform floatingTextsPool;
	public ObjectPool<Score3DText> floatingTexts;
	
	/// <summary>
	/// These enemy and spawn-point parents are not assigned anywhere in this class. lavaRocksPool
	/// may be left empty, which keeps the lava-rock pool out of enemyPools.
	/// </summary>
	[HideInInspector]
	public Transform smallEnemiesPool;
	[HideInInspector]
	public Transform bigEnemiesPool;
	[HideInInspector]
	public Transform flyingEnemiesPool;
	[HideInInspector]
	public Transform lavaRocksPool;
	[HideInInspector]
	public Transform muffinSpawnPositionsPool;
	[HideInInspector]
	public Transform enemySpawnPositionsPool;

	/// <summary>
	/// Both arrays have two entries indexed by enemy spawn point. The continuous emitters are
	/// switched on for a formation's lead-in and off after it, while the Once emitters burst one
	/// time per enemy in SpawnEnemySimple. Either entry may be null, and every use checks for that.
	/// </summary>
	[HideInInspector]
	public ParticleEmitter[] spawnerParticleEmitter = new ParticleEmitter[2];
	[HideInInspector]
	public ParticleEmitter[] spawnerParticleEmitterOnce = new ParticleEmitter[2];

	/// <summary>
	/// SpawnStarsHitEffect uses the L emitter for hits from the left side and the R emitter for all
	/// other hits.
	/// </summary>
	public ParticleEmitter starsHitL;
	public ParticleEmitter starsHitR;

	public float debugInitialDifficulty;
	/// <summary>
	/// This is one of three caps in SpawnEnemiesCR, and the smallest one wins. Left at its
	/// initializer of 1, it allows only one active enemy at a time, whatever the other two caps
	/// are.
	/// </summary>
	public int debugMaxEnemiesOnScreen = 1; 

	/// <summary>
	/// SpawnEnemySimple adds to this list, and SpawnEnemiesCR compares its Count with the on-screen
	/// cap and creates the list if it is still null.
	/// </summary>
	public List<EnemyModel> activeEnemies; // Unity: assign from an object in hierarchy
	ObjectPool<EnemyModel> smallEnemies;
	ObjectPool<EnemyModel> bigEnemies;
	ObjectPool<EnemyModel> flyingEnemies;
	ObjectPool<EnemyModel> lavaRocks;

	public ObjectPool<Transform> muffinIllegalSpawnPositions;
	public ObjectPool<MuffinSpawnPoint> muffinSpawnPositions;
	/// <summary>
	/// Holds one or two spawn points. When there is exactly one, spawn mapping, emitter use and the
	/// formation lead-in all switch to a single-spawn mode throughout the class.
	/// </summary>
	public ObjectPool<Transform> enemySpawnPositions;

	// Unity: assign from an object in hierarchy
	public FormationPool[] formationsTree;
	
	/// <summary>
	/// Starts far in the past so the first SpawnGroundFlame call always passes its 0.2 second
	/// throttle.
	/// </summary>
	float timeLastGroundFlameWasInstantiated = -1000.0f;

	/// <summary>
	/// Cleared in Start for multiplayer or the Halloween level. When it is false,
	/// SpawnEnemyFormation swaps every flying enemy (type 2) for a random small or big one.
	/// </summary>
	bool shouldSpawnBirds = true;

	/// <summary>
	/// Represents one difficulty tier as set up in the inspector. CreateManagerFromTree keys it by
	/// its position in formationsTree and skips it when formations is empty.
	/// </summary>
	[System.Serializable]
	public class FormationPool
	{
		public int difficulty;
		public float timeBetweenFormations;
		public List<Formation> formations;
	}

	[System.Serializable]
	public class Formation
	{
		public Formation(float[] array)
		{
			formationArray = array;
		}

		/// <summary>
		/// A flat list of float triples, one triple per formation element, decoded by
		/// FormationMaker.
		/// </summary>
		public float[] formationArray;
	}
	
	[HideInInspector()]
	public List<ObjectPool<EnemyModel>> enemyPools;
	[HideInInspector()]
	public List<ObjectPool<MuffinScript>> muffinPools;

	float reffDistance;
	FormationManager enemyFormationManager;
	float muffinSpawnpointRadius;
	
	/// <summary>
	/// EnemyImpactSmall has no case of its own in SpawnParticleEffect and is served by the default
	/// branch.
	/// </summary>
	public enum ParticleSpawnType {
        EnemyImpactSmall,
        EnemyImpactLarge,
        UnicornPoopExplosion,
        EggExplosion,
		StarsSparksLarge,
		ElectricitySparks,
        PumpkinExplosion
    }

	void Awake()
	{
		singleInstance = this;
		// Runs in Awake, so formationsTree must already be assigned; the pools are created later,
		// in PopulateArrays.
		enemyFormationManager = CreateManagerFromTree(formationsTree);
	}

	/// <summary>
	/// Set to true when SpawnEnemiesCR starts; nothing here sets it back.
	/// </summary>
	bool startedSpawningEnemies = false;
	public bool StartedSpawningEnemies {
		get {
			return startedSpawningEnemies;
		}
	}

	/// <summary>
	/// Write-only from outside. SpawnEnemyFormation stops between elements when it is set, and
	/// SpawnEnemiesCR clears it, waits until the handler allows spawning again, and then waits the
	/// level's initial delay once more.
	/// </summary>
	bool resetEnemySpawner = false;
	public bool ResetEnemySpawner {
		set { 
			resetEnemySpawner = value;
		}
	}

	/// <summary>
	/// Runs on every peer, the sender included. The enemy is found by type and pool index, so every
	/// peer must fill its pools in the same order; an empty slot or an enemy without a networkView
	/// is left alone.
	/// </summary>
	[RPC]
	void SetUnityNetworkViewRPC(int enemyType, int poolIndex, NetworkViewID aViewID)
	{
		EnemyModel enemy = enemyPools[enemyType][poolIndex];
		if (enemy && enemy.networkView)
		{
			enemy.networkView.viewID = aViewID;
		}
	}
	
	/// <summary>
	/// Only the server allocates IDs. Each pooled enemy that has a NetworkView gets a fresh ID
	/// broadcast to all peers, so PopulateArrays must have run first.
	/// </summary>
	public void SetNetworkViewIDOnAllEnemies()
	{
		if (Network.isServer)
		{
			foreach (ObjectPool<EnemyModel> enemyPool in enemyPools)
			{
				foreach (EnemyModel enemy in enemyPool.Items)
				{
					NetworkView networkView = enemy.GetComponent<NetworkView>();
					if (networkView != null)
					{
						NetworkViewID viewID = Network.AllocateViewID();
						base.networkView.RPC("SetUnityNetworkViewRPC", RPCMode.All, enemy.EnemyType(), enemy.PoolIndex, viewID);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Must run before any spawn method, since every pool they read is created here. enemyPools
	/// gets three or four entries depending on lavaRocksPool, and muffinPools is whatever the
	/// handler returns for the three muffin pools.
	/// </summary>
	public void PopulateArrays()
	{
		smallEnemies = new ObjectPool<EnemyModel>(smallEnemiesPool);
		bigEnemies = new ObjectPool<EnemyModel>(bigEnemiesPool);
		flyingEnemies = new ObjectPool<EnemyModel>(flyingEnemiesPool);
		enemySpawnPositions = new ObjectPool<Transform>(enemySpawnPositionsPool);
		muffinSpawnPositions = new ObjectPool<MuffinSpawnPoint>(muffinSpawnPositionsPool);
		normalMuffins = new ObjectPool<MuffinScript>(normalMuffinsPool);
		goldMuffins = new ObjectPool<MuffinScript>(goldMuffinsPool);
		silverMuffins = new ObjectPool<MuffinScript>(silverMuffinsPool);
		eggExplosions = new ObjectPool<ParticleSystemActivator>(eggExplosionsPool);
		pumpkinExplosions  = new ObjectPool<ParticleSystemActivator>(pumpkinExplosionsPool);
		pandaSlamSmokes = new ObjectPool<ParticleEmitter>(pandaSlamSmokePool);
		crackingIce4SmallEnemies = new ObjectPool<Transform>(CrackingIce4SmallEnemiesPool);
		crackingIce4LargeEnemies = new ObjectPool<Transform>(CrackingIce4LargeEnemiesPool);
		crackingIce4Walls = new ObjectPool<Transform>(CrackingIceWallPool);
        groundFlames = new ObjectPool<GroundFlames>(groundFlamesPool);
        enemyImpactsSmall = new ObjectPool<ParticleSystemActivator>(enemyImpactsSmallPool);
		enemyImpactsLarge = new ObjectPool<ParticleSystemActivator>(enemyImpactsLargePool);
		starsSparksLarge = new ObjectPool<ParticleSystemActivator>(starsSparksLargePool);
		electricitySparksLarge = new ObjectPool<ParticleSystemActivator>(electricitySparksLargePool);
		unicornPoopExplosions = new ObjectPool<ParticleSystemActivator>(unicornPoopExplosionsPool);
		stickyArrows = new ObjectPool<StickyArrow>(stickyArrowsPool);
		stickyShurikens = new ObjectPool<StickyArrow>(stickyShurikensPool);
		blackHoles = new ObjectPool<BlackHole>(blackHolesPool);
		stickyFireTrails = new ObjectPool<StickyFireTrails>(stickyFireTrailsPool);
		score3DTexts = new ObjectPool<Score3DText>(scoreTextsPool);
		floatingTexts = new ObjectPool<Score3DText>(floatingTextsPool);
		
		// If there is no lava rocks pool, do not create enemy pools with lava rocks
		if (lavaRocksPool)
		{
			lavaRocks = new ObjectPool<EnemyModel>(lavaRocksPool);
			enemyPools = new List<ObjectPool<EnemyModel>> {smallEnemies, bigEnemies, flyingEnemies, lavaRocks};	
		}
		else
		{
			enemyPools = new List<ObjectPool<EnemyModel>> {smallEnemies, bigEnemies, flyingEnemies};
		}
		
		muffinPools = GamePlayController.Handler.OnPopulateMuffinsPool(normalMuffins, silverMuffins, goldMuffins);
		rainbowTrails = new ObjectPool<Transform>(rainbowTrailsPool);
	}

	#region Spawn

	#region Stickies
	
	/// <summary>
	/// Arrows and shurikens share StickyArrow and differ only in the pool they draw from; placement
	/// is left to SpawnArrow.
	/// </summary>
	public void SpawnStickyArrow(Transform targetEnemy, Transform fullArrowBeforeImpact, Material arrowBeforeImpactMaterial)
	{
		StickyArrow stickyArrow = stickyArrows.GetNextObject();
		stickyArrow.SpawnArrow(targetEnemy, fullArrowBeforeImpact, arrowBeforeImpactMaterial);
	}	
	
	/// <summary>
	/// Scale is uniform, and the object is activated only after position, scale and material are
	/// set.
	/// </summary>
	public void SpawnBlackHole(Vector3 position, float scaleValue, Material newMaterial)
	{
		BlackHole blackHole = blackHoles.GetNextObject();
		blackHole.transform.position = position;
		blackHole.transform.localScale = Vector3.one * scaleValue;
		blackHole.SetMaterial(newMaterial);
		blackHole.gameObject.SetActiveRecursively(true);
	}

	public void SpawnFloatingText(Vector3 position, string textString)
	{
		Score3DText txt = floatingTexts.GetNextObject();
		txt.transform.position = position;
		txt.SetText(textString);
		txt.gameObject.SetActiveRecursively(true);
	}
	
	public void SpawnScoreText(Vector3 position, int scoreValue)
	{
		// The multiplier is read at index LEVEL_ACTUALLY_LOADED - 2, so level 3 reads entry 1. It
		// applies only when below 1 and rounds up, so 15 points at 0.5 becomes Ceil(7.5) = 8; a
		// multiplier of 1 or more leaves the score as is.
		if(GConst.LEVEL_DIFFICULTY_XP_MULTIPLIER[(GamePlayController.Instance.LEVEL_ACTUALLY_LOADED - 2)] < 1.0f)
		{
			scoreValue = (int)Mathf.Ceil(scoreValue * GConst.LEVEL_DIFFICULTY_XP_MULTIPLIER[(GamePlayController.Instance.LEVEL_ACTUALLY_LOADED - 2)]);
		}
		Score3DText txt = score3DTexts.GetNextObject();
		txt.transform.position = position;
		txt.SetTextValue(scoreValue);
		txt.gameObject.SetActiveRecursively(true);
	}
	
	public void SpawnFireTrail(Transform enemyToFollow, float yCenter)
	{
		StickyFireTrails stickyFireTrail = stickyFireTrails.GetNextObject();
		stickyFireTrail.transform.position = enemyToFollow.position;
		stickyFireTrail.gameObject.SetActiveRecursively(true);		
		// Only the y of spawnOffset is replaced by yCenter, with x and z kept from the pooled
		// object. This is done after activation and before SpawnFireEffect reads it.
		stickyFireTrail.spawnOffset = new Vector3(stickyFireTrail.spawnOffset.x, yCenter, stickyFireTrail.spawnOffset.z);
		stickyFireTrail.SpawnFireEffect(enemyToFollow);
	}

	public void SpawnStickyShuriken(Transform targetEnemy, Transform fullArrowBeforeImpact, Material shurikenBeforeImpactMaterial)
	{
		StickyArrow stickyShuriken = stickyShurikens.GetNextObject();
		stickyShuriken.SpawnArrow(targetEnemy, fullArrowBeforeImpact, shurikenBeforeImpactMaterial);
	}	
	
	#endregion

    public void SpawnGroundFlame(Vector3 spawnPosition, PlayerController flamesOwner)
    {
        // Throttles on real time, so Time.timeScale has no effect. With the last flame at 10.0, a
        // call at 10.15 gives 9.95 > 10.0, which is false, and is dropped silently; a call at
        // 10.25 gives 10.05 and spawns.
        if (Time.realtimeSinceStartup - 0.2f > timeLastGroundFlameWasInstantiated) 
        {
			timeLastGroundFlameWasInstantiated = Time.realtimeSinceStartup;
			GroundFlames gFlame = groundFlames.GetNextObject();
			gFlame.transform.position = spawnPosition;
			gFlame.SetOwner(flamesOwner);
			gFlame.gameObject.SetActiveRecursively(true);
			gFlame.Activate();
		}
    }
    
    public void SpawnParticleEffect(Vector3 spawnPosition, ParticleSpawnType particleSpawnType, float scaleValue = 1f)
    {
        // The switch picks the pool; a null from it skips the whole effect. Otherwise the effect
        // is placed, scaled if asked, activated and then started with Activate.
        ParticleSystemActivator particleEffect;
        switch (particleSpawnType)
        {
            case ParticleSpawnType.EggExplosion:
                particleEffect = eggExplosions.GetNextObject();
                break;
            case ParticleSpawnType.EnemyImpactLarge:
                particleEffect = enemyImpactsLarge.GetNextObject();
                break;
			case ParticleSpawnType.StarsSparksLarge:
                particleEffect = starsSparksLarge.GetNextObject();
                break;
			case ParticleSpawnType.ElectricitySparks:
                particleEffect = electricitySparksLarge.GetNextObject();
                break;
            case ParticleSpawnType.UnicornPoopExplosion:
                particleEffect = unicornPoopExplosions.GetNextObject();
                break;
            case ParticleSpawnType.PumpkinExplosion:
                particleEffect = pumpkinExplosions.GetNextObject();
                break;
            default:
                particleEffect = enemyImpactsSmall.GetNextObject();
                break;
        }
        if (particleEffect != null)
        {
            particleEffect.transform.position = spawnPosition;
            if (scaleValue != 1f)
            {
                particleEffect.transform.localScale = Vector3.one * scaleValue;
            }
            particleEffect.gameObject.SetActiveRecursively(true);
            particleEffect.Activate();
        }
    }

	public void SpawnPandaSlamSmoke(Vector3 spawnPosition, float emission, float energy, float minSize, float maxSize, Color dustColor)	
	{
		ParticleEmitter pandaSlamSmoke = pandaSlamSmokes.GetNextObject();
		// Emission gets a window of 0.1 either side, so 5 gives 4.9 to 5.1, while energy is fixed
		// at one value. The tint goes on the renderer material's "_TintColor" before Emit.
		pandaSlamSmoke.minEmission = emission - 0.1f;
		pandaSlamSmoke.maxEmission = emission + 0.1f;
		pandaSlamSmoke.minEnergy = energy;
		pandaSlamSmoke.maxEnergy = energy;
		pandaSlamSmoke.minSize = minSize;
		pandaSlamSmoke.maxSize = maxSize;
		pandaSlamSmoke.transform.position = spawnPosition;
		pandaSlamSmoke.renderer.material.SetColor("_TintColor", dustColor);
		pandaSlamSmoke.gameObject.SetActiveRecursively(true);
		pandaSlamSmoke.Emit();				
	}

	/// <summary>
	/// Remembered so HideLastSpawnedMuffin can deactivate it; each SpawnMuffin call replaces it.
	/// </summary>
	MuffinScript lastSpawnedMuffin;
	public void HideLastSpawnedMuffin()
	{
		if (lastSpawnedMuffin)
		{
			lastSpawnedMuffin.gameObject.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// Uses the exact pool slot given, not the next pooled object. It re-enables ObjectDrop, resets
	/// rotation and places the muffin at x, y, z before activating it.
	/// </summary>
	public MuffinScript SpawnMuffin(int muffinType, int muffinIndex, float x, float y, float z)
	{	
		lastSpawnedMuffin = muffinPools[muffinType][muffinIndex];
		
		/*
		 * The following line fixes a Unity artifact.
		 * Do not remove!
		 */
		lastSpawnedMuffin.gameObject.SetActiveRecursively(false);

		lastSpawnedMuffin.GetComponent<ObjectDrop>().enabled = true;
		lastSpawnedMuffin.transform.position = new Vector3(x,y,z);	
		lastSpawnedMuffin.transform.rotation = Quaternion.identity;
		lastSpawnedMuffin.gameObject.SetActiveRecursively(true);

		return lastSpawnedMuffin;
	}

	public MuffinScript SpawnMuffin(int muffinType, int muffinIndex, float x, float y, float z, int spawnPointIndex)
	{
		MuffinScript muffin = SpawnMuffin(muffinType, muffinIndex , x,y,z);
		// spawnPointIndex indexes muffinSpawnPositions.Items and must be within its range.
		muffin.SpawnPoint = muffinSpawnPositions.Items[spawnPointIndex];
		return muffin;
	}

	public MuffinScript GetMuffinForPlayerController(PlayerController pc)
	{
		// Tells the two players apart by item 0's Owner in muffin pool 0. Any controller that does
		// not own it, null included, maps to pool 1.
		if (muffinPools[0][0].Owner == pc)
		{
			return muffinPools[0][0];	
		}
		else
		{	
			return muffinPools[1][0];
		}
	}
	
	public MuffinScript GetMuffinForOtherPlayerController(PlayerController pc)
	{
		// Mirror of GetMuffinForPlayerController, using the same owner test on pool 0.
		if (muffinPools[0][0].Owner == pc)
		{
			return muffinPools[1][0];	
		}
		else
		{
			return muffinPools[0][0];
		}		
	}
	
	public int GetMuffinTypeForPlayerController(PlayerController pc)
	{
		// Same owner test, returning the pool index (0 or 1) instead of the muffin.
		if (muffinPools[0][0].Owner == pc)
		{
			return 0;	
		}
		else
		{	
			return 1;
		}		
	}
	
	public void DeactivateMuffin(int muffinToDeactivate)
	{
		// Negative values do nothing; other values address a slot in muffin pool 0 only.
		if (muffinToDeactivate >=0)
		{
			MuffinScript muffin = muffinPools[0][muffinToDeactivate];
			muffin.gameObject.SetActiveRecursively(false);
		}
	}
	
	public void SetMuffinOwner(PlayerController pc, int muffinType)
	{
		// Only item 0 of the chosen pool gets the owner, which is the item the player lookups
		// above test.
		muffinPools[muffinType][0].Owner = pc;
	}
	
	public void SetMuffinColor(Color color, int muffinType)
	{
		// Passes the same color for both arguments of SetMuffinColor.
		muffinPools[muffinType][0].SetMuffinColor(color, color);
	}
	
	MuffinSpawnPoint currentMuffinSpawnPoint;

	public MuffinSpawnPoint CurrentMuffinSpawnPoint {
		get {
			return currentMuffinSpawnPoint;
		}
		set {
			currentMuffinSpawnPoint = value;
		}
	}

	MuffinSpawnPoint currentMuffinSpawnPointType1;

	public MuffinSpawnPoint CurrentMuffinSpawnPointType1 {
		get {
			return currentMuffinSpawnPointType1;
		}
		set {
			currentMuffinSpawnPointType1 = value;
		}
	}

	public int GetSpawnPointIndexAndMovementDirection(int spawnPointNumber, out int movementDirection)
	{
		int spawnPointIndex = 0;
		// Map spawn point numbers (-1 - Left, 0 - Random, other - Right)
		// to array index and movement direction (1 - Right, -1 - Left)
		if (enemySpawnPositions.Items.Count == 1)
		{
			// With a single spawn point the index stays 0 and only the direction varies: -1 gives
			// 1, 0 gives a random sign and 3 gives -1.
			switch (spawnPointNumber)	
			{
			case -1:
				movementDirection = 1;
				break;
			case 0:
				movementDirection = (int) Mathf.Sign(UnityEngine.Random.Range(-1f, 1f));
				break;
			default:
				movementDirection = -1;
				break;	
			}		
		}
		else
		{			
			if (spawnPointNumber == 0)
			{
				// Mathf.Sign returns 1 for zero, so a random draw of exactly 0 picks the right
				// side. From there 0 becomes -1 or 1, and for example 5 maps to index 1 with
				// direction -1.
				spawnPointNumber = (int) Mathf.Sign(UnityEngine.Random.Range(-1f, 1f));	
			}

			switch (spawnPointNumber)
			{
			case -1:
				spawnPointIndex = 0;
				movementDirection = 1;
				break;
			default:
				spawnPointIndex = 1;
				movementDirection = -1;
				break;	
			}
		}

		return spawnPointIndex;
	}
	
	bool ShouldSlowDownEnemiesWhenSpawningThem()
	{
		// Slows spawns only on level 2 in tutorial mode, or on level 4 while the LevelUnlocked4
		// preference is not set. The cast of eventsHandler runs before either level check.
		bool isTutorialLevel = ((SinglePlayer)GamePlayController.Instance.eventsHandler).TutorialMode;
		if (GamePlayController.Instance.LEVEL_ACTUALLY_LOADED == 2 && isTutorialLevel)
		{
			return true;
		}
		
		if (GamePlayController.Instance.LEVEL_ACTUALLY_LOADED == 4 && !GamePlayController.Instance.PrefKeeper.GetLevelUnlock("LevelUnlocked4"))
		{
			return true;
		}
		
		return false;
	}
	
	public EnemyModel SpawnEnemySimple(int enemyType, int enemyPoolIndex, int spawnPoint, int enemyMovementDirection, bool isAngry)
	{
		// Uses the exact slot given. An enemy that is already active only logs a warning, is not
		// added again, and is still returned.
		EnemyModel enemyToSpawn = enemyPools[enemyType][enemyPoolIndex];
		if (!enemyToSpawn.gameObject.active)
		{
			enemyToSpawn.transform.rotation = Quaternion.identity;
			enemyToSpawn.transform.localScale = Vector3.one;
			// spawnPoint indexes both enemySpawnPositions and the two-entry emitter arrays, so it
			// must be 0 or 1.
			enemyToSpawn.transform.position  = enemySpawnPositions[spawnPoint].position;
			enemyToSpawn.IsInRageMode = isAngry;
			
			if(spawnerParticleEmitterOnce[spawnPoint])
			{
				spawnerParticleEmitterOnce[spawnPoint].Emit();
			}
			enemyToSpawn.gameObject.SetActiveRecursively(true);
			
			//refreshes enemy animation speed for ICE attack which slows enemies down
			enemyToSpawn.RefreshEnemyAnimationSpeed();
			
			if (GamePlayController.Handler is SinglePlayer && ShouldSlowDownEnemiesWhenSpawningThem())
			{
				// slow down the enemy in the tutorial or in the first levels
				int currentMuffinsGathered = GamePlayController.Handler.MuffinsGathered;
				// Replaces the base speed with a multiplier based on muffins gathered.
				// RefreshEnemyAnimationSpeed then runs a second time so the new value takes
				// effect.
				enemyToSpawn.InitialAnimationSpeed = DifficultyManager.EnemySpeedMultiplier(currentMuffinsGathered);
				enemyToSpawn.RefreshEnemyAnimationSpeed();
			}
			
			enemyToSpawn.SetInitialMovementDirection(enemyMovementDirection);

			// If the enemy spawns in ragemode leave the pariclesystem from the formation
			if ((enemySpawnPositions.Items.Count != 1) || (isAngry == true))
			{
				if (spawnerParticleEmitter[spawnPoint])
				{
					spawnerParticleEmitter[spawnPoint].Emit();
				}
			}

			// The only place in this class that adds to activeEnemies, which SpawnEnemiesCR counts
			// against its cap.
			activeEnemies.Add(enemyToSpawn);
		}
		else
		{
			DebugMuffin.LogWarning("should not receive request to spawn an already active enemy ");
		}
		return enemyToSpawn;
	}
	
	/// <summary>
	/// Spawns nr flying enemies 0.1 seconds apart, each at spawn point 0 or 1 (the integer Range
	/// excludes 2) with a random direction. It takes the next pooled object and activates it
	/// through its own type and pool index.
	/// </summary>
	IEnumerator SpawnFlyingHorde(int nr)
	{
		int type = 2;
		int spawnPosition = 0;
		int direction = 1;
		
		for (int i = 0; i < nr; i++ )
		{
			spawnPosition = UnityEngine.Random.Range(0,2);
			direction = (UnityEngine.Random.Range(-1.0f,1.0f) > 0) ? -1: 1;	
			EnemyModel enemy = enemyPools[type].GetNextObject();
			SpawnEnemySimple(enemy.EnemyType(), enemy.PoolIndex, spawnPosition, direction, false);
			yield return new WaitForSeconds(0.1f);
		}
	}
	
	public void SpawnStarsHitEffect(Vector3 hitPosition, bool hitFromLeftSide)
	{
		if (hitFromLeftSide)
		{
			// Clears particles left from the previous hit before moving the emitter and emitting
			// again.
			starsHitL.ClearParticles();
			starsHitL.transform.position = hitPosition;
			starsHitL.gameObject.active = true;
			starsHitL.Emit();
		}
		else
		{
			starsHitR.ClearParticles();
			starsHitR.transform.position = hitPosition;
			starsHitR.gameObject.active = true;
			starsHitR.Emit();
		}
		
	}

	void Start()
	{
		if (GamePlayController.Handler is MultiPlayerGC || GamePlayController.Instance.HaloweenLevelLoaded)
		{
			shouldSpawnBirds = false;
		}
	}

	/// <summary>
	/// This loop never ends on its own. Each pass reads the difficulty from
	/// MuffinsGatheredToChangeFormation, waits until activeEnemies is under the cap, handles a
	/// pending reset, plays one formation, and then waits the time between formations unless a
	/// reset cut that formation short.
	/// </summary>
	public IEnumerator SpawnEnemiesCR(int maxEnemiesAtATime, float levelInitialWait)
	{		
		startedSpawningEnemies = true;
		
		if (activeEnemies == null)
		{
			activeEnemies = new List<EnemyModel>();
		}

		yield return new WaitForSeconds(levelInitialWait);
		
		while (true)
		{
			int currentDifficulty = DifficultyManager.GetCurrentDifficulty(GamePlayController.Handler.MuffinsGatheredToChangeFormation);
			
			float maxEnemiesOnScreenPerDifficulty = GConst.MAX_ENEMIES_ON_SCREEN_PER_DIFFICULTY[currentDifficulty];
			float averageEnemiesPerFormations = enemyFormationManager.GetAverageEnemiesPerDifficultyFormations(currentDifficulty);
						
			// Example: debugMaxEnemiesOnScreen 4, maxEnemiesAtATime 5 and 3 for the difficulty
			// give a cap of 3. The count is checked once per frame.
			while (activeEnemies.Count >= Mathf.Min( debugMaxEnemiesOnScreen , maxEnemiesAtATime, maxEnemiesOnScreenPerDifficulty))
			{
				yield return null;
			}

			if (resetEnemySpawner)
			{
				// After a reset the difficulty comes from MuffinsGathered rather than
				// MuffinsGatheredToChangeFormation, and that value chooses the next formation.
				currentDifficulty = DifficultyManager.GetCurrentDifficulty(GamePlayController.Handler.MuffinsGathered);
				resetEnemySpawner = false;
				while(GamePlayController.Handler.ShouldNOTSpawnNewEnemies())
				{
					yield return null;
				}
				
				yield return new WaitForSeconds(levelInitialWait);
			}
			
			EnemyFormation enemyFormation = enemyFormationManager.GetNextFormation(currentDifficulty);
			yield return StartCoroutine(SpawnEnemyFormation(enemyFormation));
						
			// Skipped when a reset stopped the formation, so the next pass goes straight to the
			// reset handling once the cap allows.
			if (!resetEnemySpawner)
			{
				float averageTimeoutsPerFormations = enemyFormationManager.GetAverageTimeoutsPerDifficultyFormations(currentDifficulty);
				
				// Add some time for slowing down the formation if the player is playing for the first time
				float handicapedPlayerExtraTimeoutBetweenFormations = 0;
				if (GamePlayController.Handler is SinglePlayer)
				{
					// Added on top of the computed wait, in single player only.
					handicapedPlayerExtraTimeoutBetweenFormations = DifficultyManager.HandicapTimeBetweenFormations(GamePlayController.Handler.MuffinsGatheredToChangeFormation);
				}
				
				yield return new WaitForSeconds(DifficultyManager.TimeBetweenFormations(maxEnemiesOnScreenPerDifficulty,
																					   currentDifficulty,
				                                                                       averageEnemiesPerFormations,
				                                                                       averageTimeoutsPerFormations) + handicapedPlayerExtraTimeoutBetweenFormations);
			}
		}
	}
	
	IEnumerator SpawnEnemyFormation(EnemyFormation enemyFormation)
	{
		// The single spawn point's lead-in wait happens only when emitter 0 exists.
		if (enemySpawnPositions.Items.Count == 1)
		{
			if (spawnerParticleEmitter[0])
			{
				spawnerParticleEmitter[0].emit = true;
				yield return new WaitForSeconds(DifficultyManager.FORMATION_INITIAL_TIMEOUT);
			}
		}
		else if( GamePlayController.Instance.HaloweenLevelLoaded)
		{
			// On the Halloween level both emitters start and the lead-in wait always happens,
			// whatever the formation contains.
			if(spawnerParticleEmitter[1])
				spawnerParticleEmitter[1].emit=true;
			if(spawnerParticleEmitter[0])
				spawnerParticleEmitter[0].emit=true;
			yield return new WaitForSeconds(DifficultyManager.FORMATION_INITIAL_TIMEOUT);
		}
		else
		{	if(enemyFormation.Items.Count > 0)
			{
				// The first element's spawn point chooses the lead-in emitter: 1 uses emitter 1
				// and any other value uses emitter 0. An empty formation gets no lead-in.
				if (enemyFormation.Items[0].spawnPointIndex == 1)
				{
					if (spawnerParticleEmitter[1])
					{
						spawnerParticleEmitter[1].emit = true;
						yield return new WaitForSeconds(DifficultyManager.FORMATION_INITIAL_TIMEOUT);
					}
				}
				else
				{
					if (spawnerParticleEmitter[0])
					{
						spawnerParticleEmitter[0].emit = true;
						yield return new WaitForSeconds(DifficultyManager.FORMATION_INITIAL_TIMEOUT);
					}
				}
			}
		}
		
		// The element whose timeout is -1 is still spawned, and the loop ends only after its wait.
		float spawnTimeout = 0.0f;
		while (spawnTimeout != -1) //exit on endless formation
		{
			// Reset is checked only between elements, so a wait already under way finishes first.
			if (resetEnemySpawner)
			{
				break;
			}

			EnemyFormationElement element = enemyFormation.GetNextGroup();
			EnemyModel enemyToSpawn; 
			if (element.enemyType == 2 && shouldSpawnBirds == false) 
			{
				// The integer Range excludes 2, so the replacement is type 0 or 1.
				int enemyType = UnityEngine.Random.Range(0, 2);
				enemyToSpawn = enemyPools[enemyType].GetNextObject();
				// The enemy is not activated here. Its type, pool index and spawn point go to the
				// handler, with false as the last argument.
				GamePlayController.Handler.OnInstantiatorSpawnedEnemy(enemyType, enemyToSpawn.PoolIndex, element.spawnPointIndex, false);
			} 
			else 
			{
				enemyToSpawn = enemyPools[element.enemyType].GetNextObject();
				GamePlayController.Handler.OnInstantiatorSpawnedEnemy(element.enemyType, enemyToSpawn.PoolIndex, element.spawnPointIndex, false);
			}
			
			spawnTimeout = element.spawnTimeout;
			yield return new WaitForSeconds(spawnTimeout);
		}
		
		// Emitters are switched off however the loop ended, a reset included.
		if (enemySpawnPositions.Items.Count == 1)
		{
			if(spawnerParticleEmitter[0])
			{	 
				spawnerParticleEmitter[0].emit = false;
			}
		}
		else
		{
			if (spawnerParticleEmitter[0])
			{
				spawnerParticleEmitter[0].emit = false;
			}
			if (spawnerParticleEmitter[1])
			{
				spawnerParticleEmitter[1].emit = false;
			}
		}
	}
	
	FormationManager CreateManagerFromTree(FormationPool[] formationsTree)
	{
		FormationManager enemyFormationManager = new FormationManager();
		// A tier with no formations is skipped but keeps its index i as the key, so the keys
		// passed to AddPool can have gaps.
		for (int i = 0; i < formationsTree.Length; i++)
		{
			if (formationsTree[i].formations.Count > 0)
			{
				EnemyFormationPool enemyFormationPool = new EnemyFormationPool();
				
				foreach(Formation formation in formationsTree[i].formations)
				{
					enemyFormationPool.AddFormation(Instantiator.FormationMaker(formation.formationArray));		
				}
				
				enemyFormationPool.SetTimeoutBetweenFormations(formationsTree[i].timeBetweenFormations);
				enemyFormationManager.AddPool(enemyFormationPool, i);
			}
		}
		return enemyFormationManager;
	}
	
	public static EnemyFormation FormationMaker(float[] data)
	{
		int i;
		EnemyFormation currentFormation = new EnemyFormation();
		// Reads data three floats at a time, with the first two cast to int, so its length must be
		// a multiple of three. For example {0, 1, 2.5, 2, 0, -1} makes two elements, the second
		// ending the formation.
		for (i = 0; i < data.Length; i += 3)
		{
			EnemyFormationElement currentFormationElement = new EnemyFormationElement((int)data[i], (int)data[i + 1], data[i + 2]);
			currentFormation.AddGroup(currentFormationElement);
		}
		return currentFormation;
	}
	
	public void SpawnLavaBall()
	{			
		// Needs the optional lava pool, which exists only when lavaRocksPool was set before
		// PopulateArrays.
		if(enemyPools.Count > 3 && enemyPools[3] != null)
		{
			EnemyModel enemyToSpawn = enemyPools[3].GetNextObject();
			// Lava balls always report spawn point 1.
			GamePlayController.Handler.OnInstantiatorSpawnedEnemy(3, enemyToSpawn.PoolIndex, 1, false);
		}
		else
		{
			DebugMuffin.LogError("Lava Rocks Pool not set up in Instantiator");
		}
	}
	
	/// <summary>
	/// Removes network components from every pooled enemy. Small enemies also lose
	/// NetworkEnemySyncGC, and flying enemies are first pointed at the closest player before their
	/// sync component goes. Lava rocks are handled only if that pool exists.
	/// </summary>
	public void DestroyEnemyNetworkViews()
	{
		foreach (EnemyModel enemy in smallEnemies.Items)
		{
			Destroy(enemy.GetComponent<NetworkEnemySyncGC>());
			Destroy(enemy.GetComponent<NetworkEnemySync>());
			Destroy(enemy.NView);
		}
		
		foreach (EnemyModel enemy in bigEnemies.Items)
		{
			Destroy(enemy.GetComponent<NetworkEnemySync>());
			Destroy(enemy.NView);
		}
		
		foreach (EnemyModel enemy in flyingEnemies.Items)
		{
			((EnemyFlying) enemy).target = EnemyFlying.ClosestPlayerTo(enemy.XForm.position);
			Destroy(enemy.GetComponent<NetworkEnemySync>());
			Destroy(enemy.NView);
		}
		
		if (lavaRocks != null)
		{
			foreach (EnemyModel enemy in lavaRocks.Items)
			{
				Destroy(enemy.GetComponent<NetworkEnemySync>());
				Destroy(enemy.NView);
			}
		}
	}
	
	public void SpawnRainbowTrail(Vector3 spawnPosition)
	{
		Transform rainbowPill = rainbowTrails.GetNextObject();
		// A null from the pool skips the trail.
		if (rainbowPill != null)
		{
			rainbowPill.position = spawnPosition;
			rainbowPill.gameObject.SetActiveRecursively(true);
		}
	}
	
	#region Ice Power
	/// <summary>
	/// The small cube, large cube and wall differ only in pool and crack speed: 2, 1.5 and 1.
	/// </summary>
	public void SpawnCrackingSmallIceCube(Vector3 position)
	{
		Transform crackingIceCube = crackingIce4SmallEnemies.GetNextObject();
		
		if (crackingIceCube)
		{
			crackingIceCube.transform.position = position;
			
			crackingIceCube.gameObject.SetActiveRecursively(true);
			
			StartCoroutine(CrackIceTimer(crackingIceCube, 2f));
		}
	}
	
	public void SpawnCrackingLargeIceCube(Vector3 position)
	{
		Transform crackingIceCube = crackingIce4LargeEnemies.GetNextObject();
		
		if (crackingIceCube)
		{
			crackingIceCube.transform.position = position;
			
			crackingIceCube.gameObject.SetActiveRecursively(true);
			
			StartCoroutine(CrackIceTimer(crackingIceCube, 1.5f));
		}
	}
	
	public void SpawnCrackingIceWall(Vector3 position)
	{
		Transform crackingIceWall = crackingIce4Walls.GetNextObject();
		
		if (crackingIceWall)
		{
			crackingIceWall.transform.position = position;
			
			crackingIceWall.gameObject.SetActiveRecursively(true);
			
			StartCoroutine(CrackIceTimer(crackingIceWall, 1f));
		}
	}
	
	/// <summary>
	/// The "CubeCracking" state speed changes only when speed is not 1. The wait is the clip length
	/// divided by speed, so a 3 second clip at speed 2 waits 1.5 seconds before the object is
	/// deactivated.
	/// </summary>
	IEnumerator CrackIceTimer(Transform crackIce, float speed = 1)
	{
		if (speed != 1)
		{
			crackIce.animation["CubeCracking"].speed = speed;
		}
		yield return new WaitForSeconds (crackIce.animation.clip.length/speed);
		
		crackIce.gameObject.SetActiveRecursively(false);
	}
	
	#endregion

	#endregion
}
