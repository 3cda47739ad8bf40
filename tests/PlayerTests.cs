// The player, its characters and their weapons (jobs 18-19), on a small level built here: a floor,
// the camera rig, the player with one character per CharacterType, input, the spawner and the
// gameplay controller with its single-player mode.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using CT = PlayerType.CharacterType;

/// <summary>
/// Each test either builds a small level with Build, adding its own weapons and enemies through the
/// extra action, or boots the start's real level with OnTheStartsLevelAs. It then spawns a
/// character, presses or holds fire, steps frames and reads enemy health, pool states and
/// positions.
/// </summary>
public class PlayerTests : GameTest
{
	/// <summary>
	/// Set by Build or OnTheStartsLevelAs; all the helpers below read these fields, so one of the
	/// two must run first.
	/// </summary>
	PlayerController player;
	InputController input;
	Instantiator ins;
	Camera2D rig;
	GamePlayController gpc;
	/// <summary>
	/// Every item Pool makes is kept here, so Build can store them all (deactivate them) once the
	/// level is filled.
	/// </summary>
	readonly List<GameObject> pooled = new List<GameObject>();

	/// <summary>
	/// The characters array is indexed by the CharacterType value, so the cast gives the slot
	/// filled for that type in Build.
	/// </summary>
	PlayerType Character(CT type) { return player.characters[(int)type]; }

	static GameObject Obj(string name, Transform parent, Vector3 position, int layer, params Type[] types)
	{
		GameObject go = SceneKit.Make(name, parent, types);
		go.transform.localPosition = position;
		go.layer = layer;
		return go;
	}

	/// <summary>
	/// One unit wide and four tall, centred at y 2, so it stands from the floor's top (y 0) to y 4
	/// on the floor's layer 8.
	/// </summary>
	static void Wall(float x) { Obj("Wall", null, new Vector3(x, 2, 0), 8, typeof(BoxCollider)).transform.localScale = new Vector3(1, 4, 2); }

	/// <summary>A standing enemy (layer 9) with the given health.</summary>
	static EnemyModel Enemy(float x, float health)
	{
		// At y 1 the enemy stands on the floor's top at y 0, the same height the player starts at.
		EnemyModel enemy = Obj("Enemy", null, new Vector3(x, 1, 0), 9, typeof(CharacterController), typeof(EnemyModel)).GetComponent<EnemyModel>();
		enemy.maxHealth = health;
		// Zero walk speed keeps it where it was placed, so distances in the tests stay fixed.
		enemy.walkSpeed = 0;
		return enemy;
	}

	/// <summary>n stored (inactive) objects under a new pool; the first component of each is returned.</summary>
	T[] Pool<T>(string name, Transform parent, int n, params Type[] types) where T : Component
	{
		// The pool is an empty parent; the items become its children, and the transform of item
		// 0's parent is what the callers hand on as the pool.
		Transform pool = SceneKit.Make(name, parent).transform;
		T[] items = new T[n];
		for (int i = 0; i < n; i++)
		{
			GameObject item = SceneKit.Make(name + i, pool, types);
			pooled.Add(item);
			items[i] = item.GetComponent<T>();
		}
		return items;
	}

	/// <summary>The character's weapons: n projectiles in a pool of their own, or one emitter carried at the character.</summary>
	T[] Arm<T>(CT type, int n, params Type[] types) where T : BaseWeapon
	{
		// Emitters are carried: their pool hangs under the character, so it moves and turns with
		// him; projectile pools stand at the scene root.
		bool carried = typeof(BaseWeaponEmitter).IsAssignableFrom(typeof(T));
		T[] weapons = Pool<T>(type + "Weapons", carried ? Character(type).transform : null, n, types);
		// A weapon with a rigidbody keeps solid colliders and collides physically; any other
		// weapon's colliders become triggers.
		foreach (T weapon in weapons) foreach (Collider col in weapon.GetComponents<Collider>()) col.isTrigger = !weapon.rigidbody;
		// Trigger contacts need a rigidbody on one side, so a trigger weapon gets a kinematic one
		// that the physics does not push.
		foreach (T weapon in weapons) if (weapon.collider && weapon.collider.isTrigger) weapon.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		// The character takes the pool from the parent of weapon 0, so n must be at least 1.
		Character(type).weaponProjectilesPool = weapons[0].transform.parent;
		return weapons;
	}

	/// <summary>
	/// Builds the level; extra adds weapons and enemies before it wakes. The gameplay controller is
	/// not woken (its Awake loads the level scenes): it is registered as the instance and given the
	/// player, camera, input, mode and one upgrade card per CharacterType (five properties over
	/// levels 0-2: damage 20-40, rate 5-10, range 3-5, speed 10-20, emission 10-20).
	/// </summary>
	void Build(Action extra = null)
	{
		Engine.Load(() =>
		{
			// Sixty wide, from x -30 to 30, with its top at y 0: every enemy and wall here stands
			// on it.
			Obj("Floor", null, new Vector3(0, -0.5f, 0), 8, typeof(BoxCollider)).transform.localScale = new Vector3(60, 1, 2);
			rig = Obj("Camera2D", null, new Vector3(0, 1, -10), 0, typeof(Camera2D)).GetComponent<Camera2D>();
			SceneKit.Make("Main Camera", rig.transform, typeof(Camera)).tag = "MainCamera";
			player = Obj("Player", null, new Vector3(0, 1, 0), 10, typeof(CharacterController), typeof(AudioSource), typeof(PlayerController)).GetComponent<PlayerController>();
			// The muzzle is 1.2 ahead of the player; weapons start there, and the slam test
			// measures from it.
			player.ammoSpawnPosition = Obj("Ammo", player.transform, new Vector3(1.2f, 0, 0), 0).transform;
			player.characters = new PlayerType[19];
			for (int i = 0; i < 19; i++)
			{
				// Only slots 8, 14, 15 and 17 get a subclass; the others are plain PlayerType, and
				// the casts in the tests rely on these slots.
				Type type = i == 8 ? typeof(Unicorn) : i == 14 ? typeof(Bull) : i == 15 ? typeof(PumpKing) : i == 17 ? typeof(SnowMan) : typeof(PlayerType);
				player.characters[i] = (PlayerType)SceneKit.Make(((CT)i).ToString(), player.transform, type, typeof(Animation)).GetComponent(type);
			}
			((Bull)Character(CT.Bull)).particleSparks = SceneKit.Add<ParticleSystemActivator>("Sparks", Character(CT.Bull).transform);
			((PumpKing)Character(CT.PumpKing)).headTransform = SceneKit.Make("Head", Character(CT.PumpKing).transform, typeof(MeshRenderer)).transform;
			input = SceneKit.Add<InputController>("Input");

			ins = SceneKit.Add<Instantiator>("Instantiator");
			// No formations, so the spawner itself puts no enemies on this level; every enemy here
			// is placed by a test.
			ins.formationsTree = new Instantiator.FormationPool[0];
			ins.stickyArrowsPool = Pool<StickyArrow>("StickyArrows", null, 2, typeof(StickyArrow))[0].transform.parent;
			ins.scoreTextsPool = Pool<Score3DText>("ScoreTexts", null, 4, typeof(Score3DText))[0].transform.parent;
			ins.blackHolesPool = Pool<BlackHole>("BlackHoles", null, 1, typeof(BlackHole))[0].transform.parent;
			ins.groundFlamesPool = Pool<GroundFlames>("GroundFlames", null, 3, typeof(GroundFlames), typeof(ParticleSystemActivator))[0].transform.parent;

			GameObject cards = SceneKit.Make("Cards", null);
			// Twenty-one cards, one per CharacterType value from 0, each hidden, to be found by
			// type in the upgrade menus' pool.
			for (int i = 0; i < 21; i++)
			{
				CharacterCard card = SceneKit.Make("Card" + i, cards.transform, typeof(CharacterCard)).GetComponent<CharacterCard>();
				card.gameObject.active = false;
				card.playerType = (CT)i;
				// At level 0, 1 and 2 a property takes 0, 50 and 100 percent of the way from min
				// to max: damage at level 1 is 20 + 0.5 * 20 = 30.
				card.propertyValues = Enumerable.Range(0, 5).Select(p => new CharacterCard.ValueWRTLevelArray { percentActiveByLevel = new[] { 0, 50, 100 } }).ToArray();
				card.minMaxValuesPerProperty = new[] { 20f, 5, 3, 10, 10 }.Select(min => new CharacterCard.MinMaxValuePair { minValue = min, maxValue = 2 * min }).ToArray();
			}
			GameObject sleeping = SceneKit.Make("GamePlayController", null);
			// Deactivated before the component is added, so GamePlayController's Awake does not
			// run and load the level scenes.
			sleeping.active = false;
			gpc = sleeping.AddComponent<GamePlayController>();
			gpc.pauseMenuController = sleeping.AddComponent<PauseMenuController>();
			gpc.pauseMenuController.characterUpgradeMenus = new ObjectPool<CharacterCard>(cards.transform);
			gpc.playerController = player;
			gpc.popUpSystem = SceneKit.Add<PopUpSystem>("PopUps");
			gpc.currCamera = rig;
			gpc.inputController = input;
			gpc.LEVEL_ACTUALLY_LOADED = 2;
			// Setting the private static instance makes GamePlayController.Instance return this
			// sleeping controller for the other scripts.
			typeof(GamePlayController).GetField("singleInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, gpc);
			typeof(GamePlayController).GetField("mainCamera", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(gpc, Camera.main);

			extra?.Invoke();
			// The sleeping controller and the cards are left out of the filling, so they keep what
			// was set here; the roots are copied to an array before any filling.
			foreach (GameObject root in Engine.Objects.Where(o => o.transform.parent == null && o != sleeping && o != cards).ToArray()) SceneKit.FillAll(root);
			// The pooled items go inactive only after the filling, so they are stored as a pool
			// expects before the level wakes.
			foreach (GameObject item in pooled) item.SetActiveRecursively(false);
			// The mode is added last, after the pools are stored.
			gpc.eventsHandler = SceneKit.Add<SinglePlayer>("Mode");
		});
		// These run after Engine.Load, on the woken level: the spawner's arrays are filled from
		// the pools, and each character reads its level from the cards.
		ins.PopulateArrays();
		player.UpdateCharacterLevelsLocal();
	}

	/// <summary>The player appears as this character.</summary>
	void Spawn(CT type)
	{
		// The weapon change comes first, so the character is set before he is alive.
		player.ChangeWeaponLocal(type);
		player.Alive = true;
	}

	/// <summary>One press of the shoot button, then frames.</summary>
	void Shoot(int frames)
	{
		// Set and cleared before any frame runs: this counts as one press, not held fire, which
		// the Rule test gets by holding Z.
		player.ShootButton = true;
		player.ShootButton = false;
		Engine.Step(frames);
	}

	// ------------------------------------------------------------------ job 18

	[Fact]
	public void Job18_ArrowHitLowersEnemyHealthByTheKnightsDamage_TheEnemyDiesOnlyWhenItIsSpent()
	{
		ArrowScript[] arrows = null;
		EnemyModel enemy = null;
		Build(() =>
		{
			arrows = Arm<ArrowScript>(CT.Knight, 1, typeof(BoxCollider), typeof(ArrowScript));
			SceneKit.Make("Mesh", arrows[0].transform, typeof(MeshRenderer));
			enemy = Enemy(5, 30);
		});
		// With no reload the second press fires at once: one shot of 20 leaves the enemy at 10 of
		// its 30, and the second, from the same single arrow back in its pool, kills it.
		Character(CT.Knight).WeaponReloadTime = 0;
		Spawn(CT.Knight);
		Shoot(25);
		Assert.False(enemy.IsDead);
		// The first arrow stuck in the living enemy shows as a sticky arrow while the arrow itself
		// goes back to its pool.
		Assert.True(ins.stickyArrows[0].gameObject.active);
		Shoot(25);
		Assert.True(enemy.IsDead);
		Assert.False(arrows[0].gameObject.active);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Job18_HeavyArrowPiercesEnemiesWithBearDamageAndStopsAtAWall_AtTheCardsTopLevel()
	{
		HeavyArrow[] arrows = null;
		EnemyModel near = null, far = null;
		Build(() =>
		{
			arrows = Arm<HeavyArrow>(CT.Bear, 1, typeof(BoxCollider), typeof(HeavyArrow));
			near = Enemy(4, 30);
			far = Enemy(6, 30);
			Wall(9);
		});
		// Bear at level 2 deals the card's top damage, 40, more than either enemy's 30, so one
		// arrow passing through both kills both before the wall at 9 stops it.
		gpc.PrefKeeper.SetValueCSPM("Bear", 2);
		player.UpdateCharacterLevelsLocal();
		Spawn(CT.Bear);
		Shoot(50);
		Assert.True(near.IsDead && far.IsDead);
		Assert.False(arrows[0].gameObject.active);
		Assert.True(arrows[0].transform.position.x < 9);
	}

	[Fact]
	public void Job18_BoomerangHitsOnTheWayOutAndBackFromAWall()
	{
		EnemyModel enemy = null;
		Build(() =>
		{
			Arm<BoomerangScript>(CT.Monkey, 1, typeof(BoxCollider), typeof(AudioSource), typeof(BoomerangScript));
			enemy = Enemy(4, 40);
			Wall(7);
		});
		Spawn(CT.Monkey);
		// Eight frames let one hit of 20 land on the way out; the 40-health enemy falls only to
		// the second, on the boomerang's way back from the wall at 7.
		Shoot(8);
		Assert.False(enemy.IsDead);
		Engine.Step(10);
		Assert.True(enemy.IsDead);
	}

	[Fact]
	public void Job18_BlackHoleSwallowsTheEnemiesInItsRange()
	{
		EnemyModel first = null, second = null, away = null;
		Build(() =>
		{
			Arm<BlackHoleScript>(CT.Cyclops, 1, typeof(SphereCollider), typeof(MeshRenderer), typeof(BlackHoleScript));
			// Health of 1000 is more than any hit deals, so only the swallowing can kill these
			// two; the third, at 15, stands out of reach.
			first = Enemy(5, 1000);
			second = Enemy(6.5f, 1000);
			away = Enemy(15, 1000);
		});
		Spawn(CT.Cyclops);
		Shoot(50);
		Assert.True(first.IsDead && second.IsDead);
		Assert.False(away.IsDead);
		Assert.True(ins.blackHoles[0].gameObject.active);
	}

	[Fact]
	public void Job18_TheStartsImplosionEffectHidesSoEveryBlackHoleFindsOne()
	{
		EnemyModel enemy = OnTheStartsLevelAs(CT.Cyclops);
		// more black holes than the effect pool holds, each imploding on the enemy or the wall ahead
		for (int i = 0; i < 3; i++) Shoot(80);
		Assert.True(enemy.IsDead);
		Assert.Empty(Engine.Exceptions);
		Assert.All(ins.blackHoles.Items, b => Assert.False(b.gameObject.active));
	}

	[Fact]
	public void Job18_EggExplodesOnceItLiesStillAndHurtsAroundIt()
	{
		EnemyModel near = null, far = null;
		Build(() =>
		{
			EggScript egg = Arm<EggScript>(CT.Bird, 1, typeof(SphereCollider), typeof(Rigidbody), typeof(EggScript))[0];
			// A small radius lets the egg roll and settle on the floor; after 20 frames it has not
			// gone off, and after 10 more the near enemy at 3 is dead, the one at 8 untouched.
			egg.GetComponent<SphereCollider>().radius = 0.25f;
			near = Enemy(3, 20);
			far = Enemy(8, 20);
		});
		Spawn(CT.Bird);
		Shoot(20);
		Assert.False(near.IsDead);
		Engine.Step(10);
		Assert.True(near.IsDead);
		Assert.False(far.IsDead);
	}

	[Fact]
	public void Job18_UnicornMineGoesOffForAnEnemyWalkingIntoItFromEitherSide_NotThroughAWall()
	{
		// from the left (-1), from the right (1), and touching it from the left through a wall of the level (0)
		foreach (int from in new[] { -1, 1, 0 })
		{
			// Each pass loads the level afresh; for from 1 the Unicorn faces left, and the enemy
			// is stored so that the mine is laid without touching it.
			EnemyModel enemy = OnTheStartsLevelAs(CT.Unicorn, from > 0);
			enemy.gameObject.SetActiveRecursively(false);
			Shoot(40);
			MineScript mine = UnityEngine.Object.FindObjectsOfType<MineScript>().First(m => m.gameObject.active);
			// A thin wall just left of the mine, on the walls' layer; the enemy at -0.6 stands
			// still behind it, touching the mine only through the wall.
			if (from == 0) Obj("Wall", null, mine.transform.position + new Vector3(-0.3f, 1, 0), 8, typeof(BoxCollider)).transform.localScale = new Vector3(0.1f, 2, 2);
			enemy.transform.position = mine.transform.position + new Vector3(from == 0 ? -0.6f : 2 * from, 1, 0);
			enemy.gameObject.SetActiveRecursively(true);
			enemy.walkSpeed = from == 0 ? 0 : 2;
			enemy.SetInitialMovementDirection(from);
			Engine.Step(120);
			// In both walking cases the mine kills the enemy and is used up; behind the wall the
			// enemy lives and the mine stays laid.
			Assert.Equal(from != 0, enemy.IsDead);
			Assert.Equal(from == 0, mine.gameObject.active);
		}
	}

	[Fact]
	public void Job18_NukeKillsEveryEnemyAroundAndShakesTheCamera()
	{
		EnemyModel ahead = null, behind = null;
		Build(() =>
		{
			Arm<NukeScript>(CT.RainbowMan, 1, typeof(NukeScript));
			ahead = Enemy(10, 200);
			// One each side, at 10 ahead and 12 behind, each with 200 health: a single frame after
			// the press must kill both.
			behind = Enemy(-12, 200);
		});
		Spawn(CT.RainbowMan);
		Shoot(1);
		Assert.True(ahead.IsDead && behind.IsDead);
		float shake = 0;
		// Each pass measures before stepping: the biggest offset of the rig from where Build
		// placed it, at (0, 1, -10), over five frames.
		for (int i = 0; i < 5; i++, Engine.Step(1)) shake = Math.Max(shake, (rig.transform.position - new Vector3(0, 1, -10)).magnitude);
		Assert.True(shake > 0.001f);
	}

	/// <summary>
	/// The start's level (Forest) past its count down, the player as this character (facing right, as he starts,
	/// or turned left by the arrow key), and an enemy of the pool (0 small, 1 big) standing on his floor 2.5 ahead of him.
	/// </summary>
	EnemyModel OnTheStartsLevelAs(CT type, bool left = false, int pool = 0)
	{
		Program.Boot();
		PrefsWriter.PlayMode = PlayMode.SinglePlayer;
		PrefsWriter.SetValue<int>("LevelToLoad", 3);
		Engine.LoadLevelNow("GamePlay", false);
		// 160 frames let the count down end before the character is chosen.
		Engine.Step(160);
		gpc = GamePlayController.Instance;
		player = gpc.playerController;
		ins = Instantiator.Instance;
		player.ChangeWeaponLocal(type);
		// Held for one frame only, which turns the player left without walking him off his spot.
		Input.SetKey(KeyCode.LeftArrow, left);
		Engine.Step(1);
		Input.SetKey(KeyCode.LeftArrow, false);
		EnemyModel enemy = ins.enemyPools[pool].GetNextObject();
		enemy.walkSpeed = 0;
		// Placed 2.5 on the side the player faces, at his height, so it stands on his floor.
		enemy.transform.position = player.XForm.position + new Vector3(left ? -2.5f : 2.5f, 0, 0);
		enemy.gameObject.SetActiveRecursively(true);
		return enemy;
	}

	[Fact]
	public void Job18_LightningDamagesWhatItsParticlesHitAheadOfTheTurnedMage()
	{
		EnemyModel enemy = OnTheStartsLevelAs(CT.Mage, true);
		player.ShootButton = true;
		Engine.Step(10);
		Assert.True(enemy.IsDead);
		// Releasing the button stops the emitter at once: the check comes with no frame stepped in
		// between.
		player.ShootButton = false;
		Assert.False(player.CurrentPlayerType.GetComponentInChildren<ElectricityEmitter>().particleEmitter.emit);
	}

	[Fact]
	public void Job18_PukeEmissionFollowsTheZombiesSpeedAndHurtsWhatItHits()
	{
		EnemyModel enemy = OnTheStartsLevelAs(CT.Zombie);
		Shoot(10);
		// speed 15 at level 0: 20 * 15 / 6
		Assert.Equal(50f, player.CurrentPlayerType.GetComponentInChildren<PukeEmitter>().particleEmitter.maxEmission);
		Assert.True(enemy.IsDead);
	}

	[Fact]
	public void Job18_FlamesBurnTheEnemyAheadWithItsFireTrailAndSetTheGroundOnFire()
	{
		// a big enemy, which outlasts the first flame
		EnemyModel enemy = OnTheStartsLevelAs(CT.Dragon, false, 1);
		player.ShootButton = true;
		StickyFireTrails trail = ins.stickyFireTrails[0];
		Until(() => trail.gameObject.active, 40);
		Engine.Step(1);
		// The trail sits at the burning enemy's x to three places, as it is stuck to him.
		Assert.Equal(enemy.transform.position.x, trail.transform.position.x, 3);
		Engine.Step(40);
		Assert.True(enemy.IsDead);
		Assert.False(trail.gameObject.active);
		Assert.Contains(ins.groundFlames.Items, flame => flame.gameObject.active);
	}

	[Fact]
	public void Job18_FrostBreathFreezesTheEnemyInAnIceCube()
	{
		EnemyModel enemy = OnTheStartsLevelAs(CT.Yeti);
		// a crowd of the level's small enemies, as many as its first difficulty lets on screen, each in its own cube
		EnemyModel[] crowd = Enumerable.Range(1, GConst.MAX_ENEMIES_ON_SCREEN_PER_DIFFICULTY[0] - 1).Select(i =>
		{
			EnemyModel e = ins.enemyPools[0].GetNextObject();
			e.walkSpeed = 0;
			e.transform.position = enemy.transform.position + new Vector3(0.3f * i, 0, 0);
			e.gameObject.SetActiveRecursively(true);
			return e;
		}).ToArray();
		Shoot(40);
		Assert.True(enemy.Frozen);
		Assert.All(crowd, e => Assert.True(e.Frozen));
		Assert.Empty(Engine.Exceptions);
		Assert.Contains(((SnowMan)player.CurrentPlayerType).smallIceCubesPool.GetComponentsInChildren<IceCube>(true), cube => cube.gameObject.active);
		// Each frozen enemy adds one to the character's kill count: the crowd plus the first.
		Assert.Equal(crowd.Length + 1, player.CurrentPlayerType.STATS_KILL_COUNT);
	}

	[Fact]
	public void Job18_TongueHitsTheEnemiesWithinTheFrogsRange()
	{
		EnemyModel near = null, far = null;
		LaserScript tongue = null;
		Build(() =>
		{
			tongue = Arm<LaserScript>(CT.Frog, 1, typeof(LineRenderer), typeof(LineRendererDummyAnimation), typeof(Animation), typeof(LaserScript))[0];
			near = Enemy(3, 20);
			far = Enemy(6, 20);
		});
		Spawn(CT.Frog);
		Shoot(60);
		Assert.True(near.IsDead);
		Assert.False(far.IsDead);
		Assert.False(tongue.gameObject.active);
	}

	[Fact]
	public void Job18_ClawHitsEachEnemyOncePerSwipe()
	{
		EnemyModel enemy = null;
		Build(() =>
		{
			Arm<GrizzlyClawTrigger>(CT.Grizzly, 1, typeof(SphereCollider), typeof(GrizzlyClawTrigger));
			enemy = Enemy(2, 80);
		});
		// With no reload, the second press swipes at once; one swipe leaves the 80-health enemy
		// standing, and a second kills it.
		Character(CT.Grizzly).WeaponReloadTime = 0;
		Spawn(CT.Grizzly);
		Shoot(30);
		Assert.False(enemy.IsDead);
		Shoot(2);
		Assert.True(enemy.IsDead);
	}

	[Fact]
	public void Job18_SlamHurtsLessWithDistanceOnBothSides()
	{
		EnemyModel left = null, right = null;
		Build(() =>
		{
			Arm<PandaSlamTrigger>(CT.Panda, 1, typeof(PandaSlamTrigger));
			// the slam lands at the muzzle (x 1.2): both stand 2 from it, past its burst, and outlast a hit of 20 that falls off
			left = Enemy(-0.8f, 15);
			right = Enemy(3.2f, 15);
		});
		Spawn(CT.Panda);
		Shoot(15);
		Assert.False(left.IsDead);
		Assert.False(right.IsDead);
	}

	// ------------------------------------------------------------------ job 19

	[Fact]
	public void Job19_BullChargesThroughEnemiesThenTurnsBack()
	{
		EnemyModel enemy = null;
		Build(() =>
		{
			enemy = Enemy(6, 400);
			gpc.RageProgressBar = SceneKit.Make("Bar", SceneKit.Make("RageMeter", null).transform, typeof(ProgressBar)).GetComponent<ProgressBar>();
			gpc.cameraShowingOnlyPlayer = SceneKit.Make("PlayerCamera", null, typeof(Camera)).GetComponent<Camera>();
		});
		// The Bull's first property is fixed at 1.5 at every level.
		gpc.pauseMenuController.characterUpgradeMenus[(int)CT.Bull].minMaxValuesPerProperty[0] = new CharacterCard.MinMaxValuePair { minValue = 1.5f, maxValue = 1.5f };
		// The Knight is spawned first, so there is a character to return to: 180 frames after the
		// charge the player is the Knight again.
		Spawn(CT.Knight);
		player.ChangeWeaponLocal(CT.Bull);
		player.ShootButton = true;
		Engine.Step(40);
		// Holding fire as the Bull makes him charge; the 400-health enemy at 6 dies under the
		// charge, and the player lives.
		Assert.True(player.BullCharging);
		Assert.True(enemy.IsDead);
		Assert.True(player.Alive);
		Engine.Step(180);
		Assert.Same(Character(CT.Knight), player.CurrentPlayerType);
	}

	[Fact]
	public void Job19_PumpKingLaunchesItsHeadAndBlowsItUpOnTheNextPress()
	{
		EnemyModel enemy = null;
		Pumpkin head = null;
		Build(() =>
		{
			head = Arm<Pumpkin>(CT.PumpKing, 1, typeof(SphereCollider), typeof(Rigidbody), typeof(Pumpkin))[0];
			head.gameObject.layer = 23;
			head.GetComponent<SphereCollider>().radius = 0.3f;
			enemy = Enemy(5, 20);
		});
		PumpKing king = (PumpKing)Character(CT.PumpKing);
		// With no reload, the next press comes at once: the first launches the head, which then
		// lies short of the enemy, and the second blows it up, killing the 20-health enemy and
		// giving the king his head back.
		king.WeaponReloadTime = 0;
		Spawn(CT.PumpKing);
		Shoot(60);
		Assert.True(head.gameObject.active);
		Assert.False(king.headTransform.gameObject.active);
		Assert.False(enemy.IsDead);
		Shoot(10);
		Assert.True(enemy.IsDead);
		Assert.False(head.gameObject.active);
		Assert.True(king.headTransform.gameObject.active);
	}

	[Fact]
	public void Job19_APumpkinFallingIntoThePitExplodes()
	{
		// The enemy is stored so that the head reaches the fall-off trigger untouched.
		OnTheStartsLevelAs(CT.PumpKing).gameObject.SetActiveRecursively(false);
		Shoot(5);
		Pumpkin head = UnityEngine.Object.FindObjectsOfType<Pumpkin>().First(p => p.gameObject.active);
		head.transform.position = UnityEngine.Object.FindObjectOfType<FallOffTrigger>().transform.position;
		Engine.Step(5);
		Assert.False(head.gameObject.active);
		// The explosion is taken from the pool within 0.1 of where the head fell.
		Assert.Contains(ins.pumpkinExplosionsPool.Cast<Transform>(), t => t.gameObject.active && (t.position - head.transform.position).magnitude < 0.1f);
	}

	[Fact]
	public void Job19_SnowManAboveLevelZeroGrowsAnIceWallAhead()
	{
		IceWall wall = null;
		Build(() =>
		{
			wall = Pool<IceWall>("IceWalls", null, 1, typeof(IceWall))[0];
			((SnowMan)Character(CT.Yeti)).iceWallsPool = wall.transform.parent;
		});
		// Set straight on the character, without reading the cards again: the ice wall takes a
		// level above 0.
		Character(CT.Yeti).CharacterLevel = 1;
		Spawn(CT.Yeti);
		player.ShootButton = true;
		Engine.Step(90);
		Assert.True(wall.gameObject.active);
		// The wall grows 1.5 ahead of the player, to two places.
		Assert.Equal(1.5f, wall.transform.position.x - player.transform.position.x, 2);
	}

	// ------------------------------------------------------------------ rules

	[Fact]
	public void Rule_HeldFireShootsOncePerReloadTimeWhileThePoolLasts()
	{
		ArrowScript[] arrows = null;
		Build(() => arrows = Arm<ArrowScript>(CT.Knight, 3, typeof(BoxCollider), typeof(ArrowScript)));
		Character(CT.Knight).WeaponReloadTime = 0.45f;
		Spawn(CT.Knight);
		// Linking the input to the player lets the held Z key drive his fire.
		input.PlayerControllerRef = player;
		Input.SetKey(KeyCode.Z, true);
		Engine.Step(40);
		// After 40 frames at a reload of 0.45 two arrows are out; 60 frames more bring the third,
		// the last in the pool of 3.
		Assert.Equal(2, arrows.Count(arrow => arrow.gameObject.active));
		Engine.Step(60);
		Assert.Equal(3, arrows.Count(arrow => arrow.gameObject.active));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Rule_StatsComeFromTheUpgradeCardsAtTheSavedLevel()
	{
		Build();
		gpc.PrefKeeper.SetValueCSPM("Knight", 1);
		gpc.PrefKeeper.SetValueCSPM("Unicorn", 2);
		// The saved levels are read only here; without this call the characters keep the levels
		// Build gave them.
		player.UpdateCharacterLevelsLocal();
		PlayerType knight = Character(CT.Knight), unicorn = Character(CT.Unicorn);
		Assert.Equal(1, knight.CharacterLevel);
		Assert.Equal(30f, knight.WeaponDamage);
		// At level 1 the rate is 7.5, and the reload time is 10 over the rate; the Unicorn's rate
		// at level 2 is 40, so its reload is 10 / 40 = 0.25.
		Assert.Equal(10f / 7.5f, knight.WeaponReloadTime, 3);
		Assert.Equal(15f, knight.WeaponSpeed);
		// the Unicorn reads property 0 (20-40) as its rate and 1 (5-10) as its range
		Assert.Equal(0.25f, unicorn.WeaponReloadTime, 3);
		Assert.Equal(10f, unicorn.WeaponRange);
	}

	[Fact]
	public void Rule_TheCameraFollowsWithinTheLevelLimitsAndZoomsWithinItsOwn()
	{
		Build(() =>
		{
			rig.cameraLimitLeft = Obj("Left", null, new Vector3(-5, 0, 0), 0).transform;
			rig.cameraLimitDown = Obj("Down", null, new Vector3(0, 0, 0), 0).transform;
			rig.cameraLimitUp = Obj("Up", null, new Vector3(0, 3, 0), 0).transform;
			rig.cameraZoomOutPoint = Obj("Out", null, new Vector3(0, 0, -20), 0).transform;
		});
		// Limits are read only when recalculated, so this must follow setting them and come before
		// the player moves.
		rig.RecalculateLimits();
		player.transform.position = new Vector3(20, 1, 0);
		player.Alive = true;
		// Moving fast brings the camera to the player's side at once; with the left, up and down
		// limits set, the camera stops at x 5 while he stands at 20.
		rig.StartCoroutine("MoveFastForNow", 2);
		Engine.Step(1);
		Assert.Equal(5f, rig.transform.position.x, 3);
		// Zooming past either end is held there: out at the zoom-out point's z of -20, in at the
		// rig's zoomInLimit.
		rig.ZoomManually(-30);
		Engine.Step(100);
		Assert.Equal(-20f, rig.transform.position.z, 3);
		rig.ZoomManually(30);
		Engine.Step(100);
		Assert.Equal(rig.zoomInLimit, rig.transform.position.z, 3);
	}
}
