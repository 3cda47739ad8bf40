using UnityEngine;

/// <summary>
/// A flying enemy: it flies straight at its target player, through the level, and hangs in the air
/// while frozen.
/// </summary>
public class EnemyFlying : EnemyModel
{
	public Transform target;

	protected override void OnEnable()
	{
		base.OnEnable();
		target = ClosestPlayerTo(xForm.position);
	}

	protected override void Move(float deltaTime)
	{
		if (target && !Frozen)
		{
			xForm.position = Vector3.MoveTowards(xForm.position, target.position, CurrentSpeed * deltaTime);
		}
		xForm.position += Vector3.right * pushbackSpeed * deltaTime;
	}

	public static Transform ClosestPlayerTo(Vector3 position)
	{
		Transform closest = null;
		foreach (PlayerController pc in FindObjectsOfType(typeof(PlayerController)))
		{
			if (closest == null || (pc.transform.position - position).sqrMagnitude < (closest.position - position).sqrMagnitude)
			{
				closest = pc.transform;
			}
		}
		return closest;
	}
}
