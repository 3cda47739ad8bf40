using UnityEngine;

/// <summary>
/// The game's difficulty curve. Difficulty rises one step every MUFFINS_PER_DIFFICULTY muffins
/// gathered, up to MAX_DIFFICULTY (GConst.MAX_ENEMIES_ON_SCREEN_PER_DIFFICULTY is indexed by it);
/// it sets the formations, the enemies on screen and the pause between formations. Also the level
/// unlock requirements and the XP a player level takes.
/// </summary>
public static class DifficultyManager
{
	public const int MUFFINS_PER_DIFFICULTY = 5;
	public const int MAX_DIFFICULTY = 9;

	/// <summary>
	/// The spawner's warning before the first enemy of a formation.
	/// </summary>
	public const float FORMATION_INITIAL_TIMEOUT = 1;

	/// <summary>
	/// Single player gets this much longer between formations per muffin short of HANDICAP_MUFFINS.
	/// </summary>
	const float HANDICAP_PER_MUFFIN = 0.2f;
	const int HANDICAP_MUFFINS = 10;

	/// <summary>
	/// Slowed enemies start at this speed and reach full speed at SLOW_ENEMIES_MUFFINS.
	/// </summary>
	const float SLOW_ENEMIES_SPEED = 0.6f;
	const float SLOW_ENEMIES_MUFFINS = 20;

	const int XP_FIRST_LEVEL_UP = 100;
	const int XP_MORE_PER_LEVEL = 50;

	/// <summary>
	/// Muffins to gather in one round to unlock each entry of the level list.
	/// </summary>
	static readonly int[] MUFFINS_TO_UNLOCK_LEVEL = { 0, 15, 20, 25, 30, 35, 40, 45, 50, 55 };

	public static int GetCurrentDifficulty(int muffinsGathered)
	{
		return Mathf.Min(muffinsGathered / MUFFINS_PER_DIFFICULTY, MAX_DIFFICULTY);
	}

	/// <summary>
	/// The tier's time between formations, stretched when a formation brings more enemies than the
	/// screen may hold, and 5% shorter per difficulty step.
	/// </summary>
	public static float TimeBetweenFormations(float maxEnemiesOnScreen, int difficulty, float averageEnemiesPerFormation, float timeBetweenFormations)
	{
		return timeBetweenFormations * Mathf.Max(1, averageEnemiesPerFormation / maxEnemiesOnScreen) * Mathf.Pow(0.95f, difficulty);
	}

	public static float HandicapTimeBetweenFormations(int muffinsGathered)
	{
		return Mathf.Max(0, HANDICAP_MUFFINS - muffinsGathered) * HANDICAP_PER_MUFFIN;
	}

	public static float EnemySpeedMultiplier(int muffinsGathered)
	{
		return Mathf.Lerp(SLOW_ENEMIES_SPEED, 1, muffinsGathered / SLOW_ENEMIES_MUFFINS);
	}

	public static int MuffinsRequierdToUnlockLevel(int level)
	{
		return MUFFINS_TO_UNLOCK_LEVEL[level];
	}

	public static int PlayerLevelRequierdToUnlockLevel(int level)
	{
		return GConst.LEVELS_UNLOCK_AT_PLAYERLEVEL[level];
	}

	/// <summary>
	/// XP that takes a player from playerLevel to the next.
	/// </summary>
	public static int PlayerLevelUpAt(int playerLevel)
	{
		return XP_FIRST_LEVEL_UP + XP_MORE_PER_LEVEL * (playerLevel - 1);
	}
}
