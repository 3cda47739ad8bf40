/// <summary>
/// One group of a formation: an enemy of enemyType (its pool index) at spawnPointIndex (-1 left,
/// 0 random, other right), then a wait of spawnTimeout seconds; -1 ends the formation.
/// </summary>
public class EnemyFormationElement
{
	public int enemyType;
	public int spawnPointIndex;
	public float spawnTimeout;

	public EnemyFormationElement(int enemyType, int spawnPointIndex, float spawnTimeout)
	{
		this.enemyType = enemyType;
		this.spawnPointIndex = spawnPointIndex;
		this.spawnTimeout = spawnTimeout;
	}
}
