using System.Collections.Generic;

/// <summary>
/// The groups of one formation, handed out in order; after the last one it starts over.
/// </summary>
public class EnemyFormation
{
	List<EnemyFormationElement> items = new List<EnemyFormationElement>();
	int nextGroup;

	public List<EnemyFormationElement> Items
	{
		get { return items; }
	}

	public void AddGroup(EnemyFormationElement group)
	{
		items.Add(group);
	}

	public EnemyFormationElement GetNextGroup()
	{
		EnemyFormationElement group = items[nextGroup];
		nextGroup = (nextGroup + 1) % items.Count;
		return group;
	}
}
