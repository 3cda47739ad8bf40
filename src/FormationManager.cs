using System.Collections.Generic;

/// <summary>
/// The formation pools by difficulty. The tree may skip difficulties, so a difficulty uses the pool
/// of the highest tier not above it (the first tier below them all).
/// </summary>
public class FormationManager
{
	SortedList<int, EnemyFormationPool> pools = new SortedList<int, EnemyFormationPool>();

	public void AddPool(EnemyFormationPool pool, int difficulty)
	{
		pools[difficulty] = pool;
	}

	EnemyFormationPool PoolFor(int difficulty)
	{
		EnemyFormationPool pool = pools.Values[0];
		foreach (KeyValuePair<int, EnemyFormationPool> tier in pools)
		{
			if (tier.Key <= difficulty)
			{
				pool = tier.Value;
			}
		}
		return pool;
	}

	public EnemyFormation GetNextFormation(int difficulty)
	{
		return PoolFor(difficulty).GetRandomFormation();
	}

	public float GetAverageEnemiesPerDifficultyFormations(int difficulty)
	{
		return PoolFor(difficulty).AverageEnemiesPerFormation;
	}

	public float GetAverageTimeoutsPerDifficultyFormations(int difficulty)
	{
		return PoolFor(difficulty).TimeoutBetweenFormations;
	}
}
