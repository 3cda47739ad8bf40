using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The formations of one difficulty tier and the tier's time between formations.
/// </summary>
public class EnemyFormationPool
{
	List<EnemyFormation> formations = new List<EnemyFormation>();
	float timeoutBetweenFormations;

	public void AddFormation(EnemyFormation formation)
	{
		formations.Add(formation);
	}

	public void SetTimeoutBetweenFormations(float timeout)
	{
		timeoutBetweenFormations = timeout;
	}

	public float TimeoutBetweenFormations
	{
		get { return timeoutBetweenFormations; }
	}

	/// <summary>
	/// One enemy per group.
	/// </summary>
	public float AverageEnemiesPerFormation
	{
		get
		{
			int enemies = 0;
			foreach (EnemyFormation formation in formations)
			{
				enemies += formation.Items.Count;
			}
			return (float)enemies / formations.Count;
		}
	}

	public EnemyFormation GetRandomFormation()
	{
		return formations[Random.Range(0, formations.Count)];
	}
}
