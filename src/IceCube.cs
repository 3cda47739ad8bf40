using UnityEngine;

/// <summary>
/// An ice cube (layer 25) holding a frozen enemy: it rides with the enemy for the frost length,
/// then breaks with a cracking effect and lets the enemy go. Frost on the cube restarts its time.
/// </summary>
public class IceCube : MonoBehaviour
{
	/// <summary>
	/// Large cubes hold big enemies and crack with the large effect.
	/// </summary>
	public bool large;

	EnemyModel frozenEnemy;
	float freezeLength;
	float timer;

	public void FreezeEnemy(EnemyModel enemy, float frostLength, PlayerController pc)
	{
		frozenEnemy = enemy;
		freezeLength = frostLength;
		timer = frostLength;
		enemy.Frozen = true;
	}

	public void ResetFreezelength()
	{
		timer = freezeLength;
	}

	void Update()
	{
		transform.position = frozenEnemy.XForm.position;
		timer -= Time.deltaTime;
		// A dead enemy leaves nothing to hold
		if (timer <= 0 || frozenEnemy.IsDead)
		{
			ForceBreake();
		}
	}

	public void ForceBreake()
	{
		frozenEnemy.Frozen = false;
		if (large)
		{
			Instantiator.Instance.SpawnCrackingLargeIceCube(transform.position);
		}
		else
		{
			Instantiator.Instance.SpawnCrackingSmallIceCube(transform.position);
		}
		gameObject.SetActiveRecursively(false);
	}
}
