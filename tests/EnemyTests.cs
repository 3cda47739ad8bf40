// Enemies, muffins, ice, formations, difficulty and achievements (jobs 15-18 enemy side, 30) on small
// scenes built by hand: a GamePlayController whose level load is not run, a recording game mode and
// the Instantiator with its pools.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class EnemyTests : GameTest
{
	/// <summary>The round's rules as BaseGameMode has them, with the calls recorded.</summary>
	class Mode : BaseGameMode
	{
		/// <summary>
		/// Each override only appends a line naming the event and the object, and none calls the
		/// base. Tests therefore compare the exact order of rule events, and the base rules for
		/// these five events do not run.
		/// </summary>
		public readonly List<string> Calls = new List<string>();
		public override void OnEnemyKilled(bool showScore, PlayerController pc, EnemyModel enemy) { Calls.Add("killed " + enemy.name); }
		public override void OnEnemyFallThroughHole(EnemyModel enemy) { Calls.Add("fell " + enemy.name); }
		public override void OnPlayerKilledByEnemy(PlayerController pc, EnemyModel killer) { Calls.Add("player killed by " + killer.name); }
		public override void OnPlayerCollectedMuffin(PlayerController pc, MuffinScript muffin) { Calls.Add("collected " + muffin.name); }
		public override void OnMuffinFallThroughHole(MuffinScript muffin) { Calls.Add("fell " + muffin.name); }
	}

	/// <summary>
	/// Set again by every Scene call, so each test works only with the objects of its own scene.
	/// </summary>
	Mode mode;
	Instantiator ins;
	PlayerController killer;

	/// <summary>Game controller (not awoken), mode, a floor with its top at y 0, and what build adds.</summary>
	void Scene(System.Action build)
	{
		// The controller is made first so that GamePlayController.Instance exists before the mode
		// and the player are hooked into it below.
		Engine.Load(() =>
		{
			GameObject gpc = SceneKit.Make("GamePlayController", null, typeof(GamePlayController));
			Assert.NotNull(GamePlayController.Instance);
			// The controller stays inactive for the whole test; the fields it needs, eventsHandler
			// and playerController, are set directly.
			gpc.active = false;
			mode = SceneKit.Add<Mode>("Mode");
			GamePlayController.Instance.eventsHandler = mode;
			GameObject player = new GameObject("killer");
			// The killer player is inactive too. It serves as the attacker credited in Hit and as
			// the owner of the knight in the achievement test.
			player.active = false;
			killer = player.AddComponent<PlayerController>();
			GamePlayController.Instance.playerController = killer;
			// 60 wide and 1 high, centred at y -0.5, so the floor spans x -30 to 30; anything past
			// x 30 has nothing under it.
			Box("floor", new Vector3(0, -0.5f, 0), new Vector3(60, 1, 1), 8, false);
			build();
		});
		// Called after the load so it applies to the scene just built. Every pooled enemy is on
		// layer 9, so enemies pass through one another.
		Physics.IgnoreLayerCollision(9, 9);
	}

	/// <summary>
	/// Every box gets a BoxCollider first, then the extra scripts in the order given. With no
	/// parent, localScale is its size in world units.
	/// </summary>
	static GameObject Box(string name, Vector3 position, Vector3 size, int layer, bool trigger, params System.Type[] scripts)
	{
		GameObject box = SceneKit.Make(name, null, new[] { typeof(BoxCollider) }.Concat(scripts).ToArray());
		box.transform.position = position;
		box.transform.localScale = size;
		box.layer = layer;
		box.collider.isTrigger = trigger;
		return box;
	}

	/// <summary>Three small and two big enemies, spawn points at x -5 and 5, formations from the tree.</summary>
	void Level(params Instantiator.FormationPool[] tree)
	{
		// Spawn and Types read fields of ins, so PopulateArrays must run after the load, once
		// SceneKit.Fill has wired the Instantiator.
		Scene(() =>
		{
			ins = SceneKit.Add<Instantiator>("Instantiator");
			ins.formationsTree = tree;
			ins.debugMaxEnemiesOnScreen = 10;
			// Small enemies get enemyType 0 and big ones 1; these are the indices that Spawn takes
			// and Types returns.
			ins.smallEnemiesPool = Enemies("small", 3, 0);
			ins.bigEnemiesPool = Enemies("big", 2, 1);
			ins.enemySpawnPositionsPool = SceneKit.Make("spawns", null).transform;
			Transform[] spawns = SceneKit.Children(ins.enemySpawnPositionsPool, "spawn", 2);
			// Spawn point 0 is at x -5 and point 1 at x 5, both at y 1.1, just above the floor's
			// top at 0.
			spawns[0].position = new Vector3(-5, 1.1f, 0);
			spawns[1].position = new Vector3(5, 1.1f, 0);
			SceneKit.Fill(ins);
		});
		ins.PopulateArrays();
	}

	/// <summary>
	/// Each child is put on layer 9, given its type, filled and left inactive until spawned.
	/// Children are named after the pool plus an index, as calls such as "killed small0" show.
	/// </summary>
	static Transform Enemies(string name, int n, int type)
	{
		Transform pool = SceneKit.Make(name, null).transform;
		foreach (Transform t in SceneKit.Children(pool, name, n, typeof(CharacterController), typeof(EnemyModel)))
		{
			t.gameObject.layer = 9;
			t.GetComponent<EnemyModel>().enemyType = type;
			SceneKit.Fill(t.GetComponent<EnemyModel>());
			t.gameObject.active = false;
		}
		return pool;
	}

	/// <summary>
	/// As these tests use them, the floats come in threes: enemy type, side (-1 left, 1 right) and
	/// timeout. So (0, -1, -1) is one small enemy from the left.
	/// </summary>
	static Instantiator.FormationPool Tier(float timeBetweenFormations, params float[] formation)
	{
		return new Instantiator.FormationPool { timeBetweenFormations = timeBetweenFormations, formations = new List<Instantiator.Formation> { new Instantiator.Formation(formation) } };
	}

	/// <summary>
	/// Takes the next object of the type's pool and spawns it at the spawn point, walking in the
	/// given direction.
	/// </summary>
	EnemyModel Spawn(int type, int spawnPoint, int direction)
	{
		return ins.SpawnEnemySimple(type, ins.enemyPools[type].GetNextObject().PoolIndex, spawnPoint, direction, false);
	}

	void Hit(EnemyModel enemy, float damage)
	{
		// Damage is delivered by SendMessage to ApplyDamage, with killer as the attacking player
		// and Knight as the character type.
		enemy.SendMessage("ApplyDamage", new WeaponTable.AttackInfo(damage, killer, 1, PlayerType.CharacterType.Knight));
	}

	/// <summary>
	/// Enemy types of activeEnemies in list order, which is the order the tests expect spawns in.
	/// </summary>
	int[] Types() { return ins.activeEnemies.Select(e => e.EnemyType()).ToArray(); }

	[Fact]
	public void Job15_FormationsFollowTheDifficultyUpToTheCapOnScreen()
	{
		// tier 0: one small from the left; tier 1 (from 5 muffins): one big from the right
		Level(Tier(0.5f, 0, -1, -1), Tier(0.5f, 1, 1, -1));
		ins.StartCoroutine(ins.SpawnEnemiesCR(2, 0));
		Engine.Step(100);
		Assert.Equal(new[] { 0, 0 }, Types());
		mode.MuffinsGathered = 5;
		Hit(ins.activeEnemies[0], 1000);
		Engine.Step(50);
		// the waiting pass chose its difficulty before the muffins came; the next one takes them
		Assert.Equal(new[] { 0, 0 }, Types());
		// The second kill makes room again. This pass uses difficulty 1, so a big enemy (type 1)
		// joins the small one left.
		Hit(ins.activeEnemies[0], 1000);
		Engine.Step(50);
		Assert.Equal(new[] { 0, 1 }, Types());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Job16_MuffinTouchedByThePlayerIsCounted_AndOneFallsThroughTheHole()
	{
		MuffinScript muffin = null, lost = null;
		GameObject player = null;
		Scene(() =>
		{
			// The muffin starts at y 3 above the floor. The lost one, at x 40, is past the floor's
			// end at 30 and above the pit trigger at y -5.
			muffin = Muffin("muffin", new Vector3(0, 3, 0));
			lost = Muffin("lost", new Vector3(40, 0, 0));
			// The player box sits at x 3, a full unit clear of the muffin's edge, so nothing is
			// collected before it moves.
			player = Box("player", new Vector3(3, 0.5f, 0), Vector3.one, 10, false);
			Box("pit", new Vector3(40, -5, 0), new Vector3(4, 1, 1), 0, true, typeof(FallOffTrigger)).tag = "FallOffTrigger";
		});
		Engine.Step(60);
		// The trigger muffin ends with its centre level with the floor's top, not half a unit
		// above it.
		Assert.Equal(0, muffin.transform.position.y, 3);
		Assert.False(muffin.GetComponent<ObjectDrop>().enabled);
		Assert.Equal(new[] { "fell lost" }, mode.Calls);
		// The player now overlaps the muffin; two steps are enough for the pickup to follow the
		// earlier fall in the record.
		player.transform.position = new Vector3(0, 0.5f, 0);
		Engine.Step(2);
		Assert.Equal(new[] { "fell lost", "collected muffin" }, mode.Calls);
	}

	static MuffinScript Muffin(string name, Vector3 position)
	{
		MuffinScript muffin = Box(name, position, Vector3.one, 13, true, typeof(Rigidbody), typeof(ObjectDrop), typeof(MuffinScript)).GetComponent<MuffinScript>();
		muffin.rigidbody.isKinematic = true;
		SceneKit.Fill(muffin);
		return muffin;
	}

	[Fact]
	public void Job17_ThePitHandlesWhatFallsInByLayer_AndPlatformsMove()
	{
		IceCube ice = null;
		GameObject crate = null, wall = null;
		PlatformMover platform = null;
		Level();
		EnemyModel enemy = Spawn(0, 0, 1);
		// The ice, crate, wall and pit all share the point (-10, 8, 0), so each overlaps the pit
		// at once. By the assertions, the pit disables the crate and the ice, reports the enemy as
		// fallen and leaves the layer-8 wall active.
		Engine.Load(() =>
		{
			ice = Box("ice", new Vector3(-10, 8, 0), Vector3.one, 25, true, typeof(Rigidbody), typeof(IceCube)).GetComponent<IceCube>();
			ice.rigidbody.isKinematic = true;
			crate = Box("crate", new Vector3(-10, 8, 0), Vector3.one, 0, false, typeof(Rigidbody));
			wall = Box("wall", new Vector3(-10, 8, 0), Vector3.one, 8, false);
			Box("pit", new Vector3(-10, 8, 0), new Vector3(1, 1, 1), 0, true, typeof(FallOffTrigger));
			platform = SceneKit.Add<PlatformMover>("platform");
			platform.targetA = SceneKit.Make("A", null).transform;
			platform.targetB = SceneKit.Make("B", null).transform;
			platform.targetB.position = new Vector3(10, 0, 0);
			platform.speed = 0.5f;
		});
		// The enemy is frozen first and then moved into the pit, so its fall must also end the
		// freeze and remove the ice.
		ice.FreezeEnemy(enemy, 5, killer);
		enemy.transform.position = new Vector3(-10, 8, 0);
		Engine.Step(50);
		Assert.Equal(new[] { "fell small0" }, mode.Calls);
		Assert.False(ice.gameObject.active);
		Assert.False(enemy.Frozen);
		Assert.False(crate.active);
		Assert.True(wall.active);
		Assert.Equal(10, platform.transform.position.x, 3);
	}

	[Fact]
	public void Job18_DamageToDeathReportsTheKill_AndAFrozenEnemyStops()
	{
		Level();
		EnemyModel enemy = Spawn(0, 0, 1);
		// The first 60 damage leaves the enemy alive with no call, and the second 60 kills it. Its
		// health therefore lies above 60 and at most 120.
		Hit(enemy, 60);
		Assert.Empty(mode.Calls);
		Hit(enemy, 60);
		Assert.Equal(new[] { "killed small0" }, mode.Calls);
		Assert.True(enemy.IsDead);
		Assert.False(enemy.gameObject.active);
		Assert.Empty(ins.activeEnemies);

		EnemyModel frozen = Spawn(0, 0, 1);
		IceCube ice = null;
		Engine.Load(() => ice = SceneKit.Add<IceCube>("ice"));
		// Frozen for 1: after 10 settling steps the x is sampled, and for 30 more steps neither
		// the enemy nor the ice, placed at its x, may move.
		ice.FreezeEnemy(frozen, 1, killer);
		Engine.Step(10);
		float x = frozen.transform.position.x;
		Engine.Step(30);
		Assert.Equal(x, frozen.transform.position.x);
		Assert.Equal(x, ice.transform.position.x);
		// Twenty more steps pass the end of the freeze. The ice hides and the enemy walks on in
		// direction 1, so its x grows.
		Engine.Step(20);
		Assert.False(ice.gameObject.active);
		Assert.True(frozen.transform.position.x > x);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Job30_AchievementsAreCountedAndPostedThroughAchievements()
	{
		// The assignment inside the call stores the pop-up system on the controller, and
		// SceneKit.Fill wires its fields.
		Scene(() => SceneKit.Fill(GamePlayController.Instance.popUpSystem = SceneKit.Add<PopUpSystem>("PopUps")));
		AchievementManager.InitAchManager();
		List<string> posted = OpenFeintController.Instance.Submitted;
		PlayerType knight = killer.gameObject.AddComponent<PlayerType>();
		killer.characters = new PlayerType[] { knight };
		// Two passes, with 400 and then 200 kills. Each pass must reset STATS_KILL_COUNT to 0,
		// while the total of 600 is kept under KillerOnTheRoad_Knight.
		foreach (int kills in new[] { 400, 200 })
		{
			knight.STATS_KILL_COUNT = kills;
			System.Collections.IEnumerator run = GamePlayController.Instance.PlayerAchievementChecks(knight);
			// The coroutine is run to its end at once by driving MoveNext, with no engine
			// scheduler involved.
			while (run.MoveNext()) { }
			Assert.Equal(0, knight.STATS_KILL_COUNT);
		}
		// the knight's achievement, completed, shows its banner
		PopUpWindow banner = GamePlayController.Instance.popUpSystem.popupAchievement;
		Engine.Step(2);
		Assert.True(banner.gameObject.active);
		Assert.Equal(Achievements.NAME_KILL_NR_KNIGHT, banner.description.text);
		AchievementManager.AchBlackHoleKillsInOneCheck(4);
		AchievementManager.AchBlackHoleKillsInOneCheck(5);
		// 400 kills post 80%, 40%, 8% and 2%, so the four targets are 500, 1000, 5000 and 20000
		// kills. The total of 600 then gives 100% (capped), 60%, 12% and 3%.
		Assert.Equal(new[] { "achievement 1196512 80%", "achievement 1196792 40%", "achievement 1196802 8%", "achievement 1196812 2%",
			"achievement 1196512 100%", "achievement 1196792 60%", "achievement 1196802 12%", "achievement 1196812 3%", "achievement 1196672 100%" },
			posted);
		Assert.Equal(1, EPP.GetInt("PP_AchievementUnlocked_For_Real1196512", 0));
		Assert.Equal(600, PrefsWriter.GetValueCSPM<int>("KillerOnTheRoad_Knight", 0));
		Assert.Equal(2, PrefsWriter.GetValueCSPM<int>("UserUsed_Knight", 0));
		// the counts kept in the cache go to the prefs and come back from them
		AchievementManager.SaveCachedToPrefs();
		AchievementManager.InitAchManager();
		knight.STATS_KILL_COUNT = 400;
		AchievementManager.AchCharacterKillCheck(knight);
		Assert.Equal("achievement 1196792 100%", posted[10]);
	}

	[Fact]
	public void Rules_DifficultyStepsAndFormationTiers()
	{
		// Counts 0 and 4 give difficulty 0, 5 gives 1 and 10 gives 2; a huge count is held at
		// MAX_DIFFICULTY.
		Assert.Equal(new[] { 0, 0, 1, 2, DifficultyManager.MAX_DIFFICULTY }, new[] { 0, 4, 5, 10, 1000 }.Select(DifficultyManager.GetCurrentDifficulty).ToArray());
		// The per-difficulty cap array needs one entry for each difficulty from 0 to
		// MAX_DIFFICULTY.
		Assert.Equal(GConst.MAX_ENEMIES_ON_SCREEN_PER_DIFFICULTY.Length, DifficultyManager.MAX_DIFFICULTY + 1);
		Assert.Equal(2, DifficultyManager.HandicapTimeBetweenFormations(0), 3);
		Assert.Equal(0, DifficultyManager.HandicapTimeBetweenFormations(12));
		Assert.True(DifficultyManager.EnemySpeedMultiplier(0) < DifficultyManager.EnemySpeedMultiplier(10));
		Assert.Equal(1, DifficultyManager.EnemySpeedMultiplier(40));
		// a formation bringing twice the screen's cap waits twice the tier's time
		Assert.Equal(2, DifficultyManager.TimeBetweenFormations(4, 0, 8, 1), 3);

		// tiers 0 and 2 hold formations, 1 is skipped: a difficulty takes the highest tier not above it
		FormationManager manager = new FormationManager();
		// tier takes 0 and 2. Each formation has two items of enemy type equal to the tier, and
		// each pool has a timeout of tier + 1, so 1 and 3.
		for (int tier = 0; tier <= 2; tier += 2)
		{
			EnemyFormationPool pool = new EnemyFormationPool();
			pool.AddFormation(Instantiator.FormationMaker(new float[] { tier, 0, 0.5f, tier, 0, -1 }));
			pool.SetTimeoutBetweenFormations(tier + 1);
			manager.AddPool(pool, tier);
		}
		Assert.Equal(new[] { 0, 0, 2, 2 }, new[] { 0, 1, 2, 7 }.Select(d => manager.GetNextFormation(d).Items[0].enemyType).ToArray());
		// Difficulty 5 falls to the tier-2 pool, whose only timeout is 3.
		Assert.Equal(3, manager.GetAverageTimeoutsPerDifficultyFormations(5));
		// Difficulty 1 falls to tier 0, whose formation has two items, since the -1 timeout ends
		// it after the second.
		Assert.Equal(2, manager.GetAverageEnemiesPerDifficultyFormations(1));
	}

	[Fact]
	public void Rules_TimeoutMinusOneEndsAFormation()
	{
		// Small from the left with a 0.1 wait, big from the right with timeout -1, then another
		// small. The -1 ends the formation, so the third never spawns, and the tier time of 100
		// keeps the next formation out of these 50 steps.
		Level(Tier(100, 0, -1, 0.1f, 1, 1, -1, 0, -1, 0));
		ins.StartCoroutine(ins.SpawnEnemiesCR(5, 0));
		Engine.Step(50);
		Assert.Equal(new[] { 0, 1 }, Types());
	}

	[Fact]
	public void Rules_EnemiesTurnAtWallsKillPlayersAndGoAtTheirSpeed()
	{
		GameObject player = null;
		Level();
		Engine.Load(() =>
		{
			Box("wall", new Vector3(-1, 1, 0), new Vector3(1, 3, 1), 8, false);
			player = Box("player", new Vector3(-20, 1, 0), Vector3.one, 10, false);
		});
		EnemyModel enemy = Spawn(0, 0, 1);
		// The enemy starts at x -5 heading right and meets the wall, whose left face is at x -1.5.
		// It turns, and after 125 steps it is left of where it started.
		Engine.Step(125);
		Assert.True(enemy.transform.position.x < -5.5f);
		// Half a unit to the enemy's left the player overlaps it; while frozen the enemy must not
		// kill, and unfrozen one step is enough.
		player.transform.position = enemy.transform.position + Vector3.left * 0.5f;
		enemy.Frozen = true;
		Engine.Step(1);
		Assert.Empty(mode.Calls);
		enemy.Frozen = false;
		Engine.Step(1);
		Assert.Equal("player killed by small0", mode.Calls[0]);

		// 3 units a second; angry 1.5 times that, half of it at half speed; a slow-down trigger kills uncredited
		EnemyModel[] walkers = { Spawn(0, 1, -1), Spawn(0, 1, -1), Spawn(1, 1, -1) };
		walkers[1].IsInRageMode = true;
		walkers[2].SetEnemySpeedTo(0.5f);
		Engine.Step(25);
		Assert.Equal(new[] { 3.5f, 2.75f, 4.25f }, walkers.Select(w => (float)System.Math.Round(w.transform.position.x, 2)).ToArray());
		// A small slow-down trigger is placed on the first walker. Within 60 steps that walker is
		// disabled, yet no kill is credited for it.
		Engine.Load(() => Box("slow", walkers[0].transform.position, Vector3.one * 0.2f, 0, true, typeof(SlowDownTrigger)));
		Engine.Step(60);
		Assert.False(walkers[0].gameObject.active);
		Assert.DoesNotContain("killed small1", mode.Calls);
	}

	[Fact]
	public void Rules_IceWallGrowsStandsAndBreaks_FragmentsBounceAndSettle()
	{
		IceWall wall = null;
		FragmentsBouncer bouncer = null;
		Level();
		Engine.Load(() =>
		{
			wall = Box("wall", Vector3.zero, Vector3.one, 8, false, typeof(IceWall)).GetComponent<IceWall>();
			bouncer = SceneKit.Add<FragmentsBouncer>("bouncer");
			bouncer.transform.position = new Vector3(0, 3, 0);
			// Two fragments; the second sits one unit right of the bouncer's centre, so its throw
			// is expected to go outward along positive x.
			SceneKit.Children(bouncer.transform, "fragment", 2, typeof(BoxCollider), typeof(ObjectBounceDrop))[1].localPosition = Vector3.right;
		});
		wall.GrowOutOfPlatform(new Vector3(4, 0, 0), 1);
		Engine.Step(5);
		Assert.True(wall.transform.localScale.y < 1);
		// At 0.02 s a step, the wall is still up after 5 s (250 steps) and gone by 5.4 s.
		Engine.Step(245);
		Assert.True(wall.gameObject.active);
		Engine.Step(20);
		Assert.False(wall.gameObject.active);

		// the fragments are thrown out from the bouncer, which hides
		ObjectBounceDrop fragment = bouncer.transform.GetChild(1).GetComponent<ObjectBounceDrop>();
		// The fragment is made inactive first so that the next assertions show ExplodeFragments
		// turning it back on.
		fragment.gameObject.active = false;
		bouncer.ExplodeFragments(Vector3.up * 10);
		Assert.False(bouncer.gameObject.active);
		Assert.True(fragment.gameObject.active);
		Assert.True(fragment.BounceForce.x > 0 && fragment.BounceForce.y > 0);
		Engine.Step(10);
		Assert.True(fragment.transform.position.x > 1 && fragment.enabled);
		// After 200 more steps ObjectBounceDrop has disabled itself, with the fragment's centre
		// settled at y 0, the floor's top.
		Engine.Step(200);
		Assert.False(fragment.enabled);
		Assert.Equal(0, fragment.transform.position.y, 3);
	}
}
