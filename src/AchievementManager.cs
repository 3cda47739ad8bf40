using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Counts what the achievements need and posts them through Achievements (the local player's only;
/// the callers check that). Kills per character are cached from InitAchManager on and written to
/// the prefs by SaveCachedToPrefs; the other checks post as soon as their condition holds. Also
/// keeps the character and monster stats the loading screen shows.
/// </summary>
public static class AchievementManager
{
	const int KILLS_PER_CHARACTER = 500;
	static readonly int[] TOTAL_KILLS = { 1000, 5000, 20000 };
	static readonly string[] TOTAL_KILLS_IDS = { Achievements.ID_KILL_NR_MONSTERS_TOTAL_L1, Achievements.ID_KILL_NR_MONSTERS_TOTAL_L2, Achievements.ID_KILL_NR_MONSTERS_TOTAL_L3 };
	static readonly int[] TOTAL_MUFFINS = { 500, 2500, 10000 };
	static readonly string[] TOTAL_MUFFINS_IDS = { Achievements.ID_COLLECT_NR_MUFFINS_TOTAL_L1, Achievements.ID_COLLECT_NR_MUFFINS_TOTAL_L2, Achievements.ID_COLLECT_NR_MUFFINS_TOTAL_L3 };
	const int BLACK_HOLE_KILLS_IN_ONE = 5;
	const int TONGUE_KILLS_IN_ONE = 4;
	const int POOP_KILLS_IN_ONE = 3;
	const int NUKE_KILLS_IN_ONE = 5;
	/// <summary>
	/// A level's high score that wins its muffin achievement.
	/// </summary>
	const int LEVEL_HIGHSCORE = 50;
	const int LEGEND_PLAYER_LEVEL = 50;

	/// <summary>
	/// The kill achievement of each character (the Yeti's counts freezes).
	/// </summary>
	static readonly string[] KILL_IDS = {
		Achievements.ID_KILL_NR_KNIGHT, Achievements.ID_KILL_NR_GNOME, Achievements.ID_KILL_NR_MAGE, Achievements.ID_KILL_NR_ARCHER,
		Achievements.ID_KILL_NR_CYCLOPS, Achievements.ID_KILL_NR_NINJAKITTY, Achievements.ID_KILL_NR_DRAGON, Achievements.ID_KILL_NR_MONKEY,
		Achievements.ID_KILL_NR_UNICORN, Achievements.ID_KILL_NR_ZOMBIE, Achievements.ID_KILL_NR_GRIZZLY, Achievements.ID_KILL_NR_BIRD,
		Achievements.ID_KILL_NR_FROG, Achievements.ID_KILL_NR_RAINBOWMAN, Achievements.ID_KILL_NR_BULL, Achievements.ID_KILL_NR_PUMPKING,
		Achievements.ID_KILL_NR_PANDA, Achievements.ID_FREEZE_NR_YETI };

	/// <summary>
	/// The muffin achievement of each level by scene number.
	/// </summary>
	static readonly Dictionary<int, string> LEVEL_IDS = new Dictionary<int, string> {
		{ 3, Achievements.ID_COLLECT_NR_MUFFIN_FOREST }, { 4, Achievements.ID_COLLECT_NR_MUFFIN_GRAVEYARD },
		{ 5, Achievements.ID_COLLECT_NR_MUFFIN_WINDMILL }, { 6, Achievements.ID_COLLECT_NR_MUFFIN_CASTLE },
		{ 7, Achievements.ID_COLLECT_NR_MUFFIN_GHOSTTOWN }, { 8, Achievements.ID_COLLECT_NR_MUFFIN_CHRISTMAS },
		{ 10, Achievements.ID_REACH_NIGHTSKY_HEIGHT_BEANSTALK } };

	/// <summary>
	/// The first part of a MonsterType name, by enemy type.
	/// </summary>
	static readonly string[] MONSTER_KINDS = { "Small", "Big", "Flying", "LavaBall" };

	static Dictionary<string, int> cachedCounts = new Dictionary<string, int>();

	public static void InitAchManager()
	{
		cachedCounts.Clear();
	}

	public static void SaveCachedToPrefs()
	{
		foreach (KeyValuePair<string, int> count in cachedCounts)
		{
			PrefsWriter.SetValue<int>(count.Key, count.Value);
		}
	}

	/// <summary>
	/// Adds to a cached count, read from the prefs the first time, and returns the new total.
	/// </summary>
	static int Count(string key, int add)
	{
		if (!cachedCounts.ContainsKey(key))
		{
			cachedCounts[key] = PrefsWriter.GetValue<int>(key, 0);
		}
		return cachedCounts[key] += add;
	}

	static void PostProgress(string achievementID, int count, int target)
	{
		Achievements.PostAchievement(achievementID, Mathf.Min(100f, 100f * count / target), count);
	}

	/// <summary>
	/// Run when the player leaves a character; its STATS_KILL_COUNT holds the kills made with it.
	/// </summary>
	public static void AchCharacterKillCheck(PlayerType character)
	{
		int kills = character.STATS_KILL_COUNT;
		int type = (int)character.PlayerCharacterType;
		if (kills > 0)
		{
			if (type < KILL_IDS.Length)
			{
				PostProgress(KILL_IDS[type], Count("AchKills" + type, kills), KILLS_PER_CHARACTER);
			}
			int total = Count("AchKillsTotal", kills);
			for (int i = 0; i < TOTAL_KILLS.Length; i++)
			{
				PostProgress(TOTAL_KILLS_IDS[i], total, TOTAL_KILLS[i]);
			}
		}
	}

	public static void PlayerKillLoadingTipsUpdate(PlayerType character)
	{
		AddToStat("KillerOnTheRoad_" + character.PlayerCharacterType, character.STATS_KILL_COUNT);
	}

	public static void PlayerUsedLoadingTipsUpdate(PlayerType character)
	{
		AddToStat("UserUsed_" + character.PlayerCharacterType, 1);
	}

	public static void PlayerDiedLoadingTipsUpdate(PlayerType character)
	{
		AddToStat("deadManWalking_" + character.PlayerCharacterType, 1);
	}

	/// <summary>
	/// The player killed the enemy; an angry one counts again as killed angry.
	/// </summary>
	public static void MonsterKilledLoadingTipsUpdate(EnemyModel enemy)
	{
		AddToStat("KilledBy_" + Monster(enemy), 1);
		if (enemy.IsInRageMode)
		{
			AddToStat("DyingWithAnger_" + Monster(enemy), 1);
		}
	}

	public static void MonsterKilledPlayerLoadingTipsUpdate(EnemyModel killer)
	{
		AddToStat("OwnedIt_" + Monster(killer), 1);
	}

	/// <summary>
	/// The enemy as MonsterType names it: its kind and the level played, e.g. SmallBridge.
	/// </summary>
	static string Monster(EnemyModel enemy)
	{
		return MONSTER_KINDS[enemy.EnemyType()] + GConst.LevelByNumber(GamePlayController.Instance.LEVEL_ACTUALLY_LOADED);
	}

	static void AddToStat(string key, int add)
	{
		PrefsKeeper prefs = GamePlayController.Instance.PrefKeeper;
		prefs.SetValueCSPM<int>(key, prefs.GetValueCSPM<int>(key, 0) + add);
	}

	public static void AchBlackHoleKillsInOneCheck(int kills)
	{
		PostIfAtLeast(Achievements.ID_SUCK_NR_BALCKHOLE, kills, BLACK_HOLE_KILLS_IN_ONE);
	}

	public static void AchTongueKillInOneCheck(int kills)
	{
		PostIfAtLeast(Achievements.ID_KILL_NR_FROGTONGUE, kills, TONGUE_KILLS_IN_ONE);
	}

	public static void AchPoopKillInOneCheck(int kills)
	{
		PostIfAtLeast(Achievements.ID_KILL_NR_UNICRONPOOP, kills, POOP_KILLS_IN_ONE);
	}

	public static void AchNukeKillInOne(int kills)
	{
		PostIfAtLeast(Achievements.ID_KILL_NR_NUKE, kills, NUKE_KILLS_IN_ONE);
	}

	static void PostIfAtLeast(string achievementID, int count, int needed)
	{
		if (count >= needed)
		{
			Achievements.PostAchievement(achievementID);
		}
	}

	/// <summary>
	/// A unicorn's poop landed on an enemy's head.
	/// </summary>
	public static void AchDropPoopCheck()
	{
		Achievements.PostAchievement(Achievements.ID_DROP_POOP_ENEMY_HEAD);
	}

	public static void AchTotalMuffinsCollected(int totalMuffins)
	{
		for (int i = 0; i < TOTAL_MUFFINS.Length; i++)
		{
			PostProgress(TOTAL_MUFFINS_IDS[i], totalMuffins, TOTAL_MUFFINS[i]);
		}
	}

	/// <summary>
	/// Every character card upgraded to its last level.
	/// </summary>
	public static void AchCheckFullHouse(ObjectPool<CharacterCard> characterCards)
	{
		foreach (CharacterCard card in characterCards.Items)
		{
			if (card.CurrentLevel < card.MaxLevel)
			{
				return;
			}
		}
		Achievements.PostAchievement(Achievements.ID_UPGRADE_ALL_CHARACTERS);
	}

	public static void AchLevelHighscoreCheck(int level, int highscore)
	{
		string achievementID;
		if (highscore >= LEVEL_HIGHSCORE && LEVEL_IDS.TryGetValue(level, out achievementID))
		{
			Achievements.PostAchievement(achievementID);
		}
	}

	public static void AchPlayerLvlNrCheck(int playerLevel)
	{
		PostProgress(Achievements.ID_REACH_CHARACTERLEVEL_NR, playerLevel, LEGEND_PLAYER_LEVEL);
	}
}
