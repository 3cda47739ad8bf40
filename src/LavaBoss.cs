using UnityEngine;
using System.Collections;

/// <summary>
/// The lava pit's boss. While enemies are spawning it throws a lava rock every throwInterval
/// seconds; each rock the players beat hits its head, and after hitsToBeat hits it is beaten.
/// </summary>
public class LavaBoss : MonoBehaviour
{
	public float throwInterval = 4;
	public int hitsToBeat = 10;

	int hitsTaken;

	IEnumerator Start()
	{
		while (true)
		{
			yield return new WaitForSeconds(throwInterval);
			if (Instantiator.Instance.StartedSpawningEnemies)
			{
				Instantiator.Instance.SpawnLavaBall();
			}
		}
	}

	public void HitByLavaBall()
	{
		hitsTaken++;
		GamePlayController.Instance.UpdateBossHealthBar(1 - (float)hitsTaken / hitsToBeat);
		if (hitsTaken == hitsToBeat)
		{
			Achievements.PostAchievement(Achievements.ID_BEAT_DIABLO);
			gameObject.SetActiveRecursively(false);
		}
	}
}
