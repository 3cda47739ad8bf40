using UnityEngine;

/// <summary>
/// A lava rock thrown by the lava boss: it hops along the floor, and a rock the players beat lands
/// on the boss's head.
/// </summary>
public class EnemyLavaBall : EnemyModel
{
	public float hopSpeed = 12;

	protected override void Move(float deltaTime)
	{
		base.Move(deltaTime);
		if (characterController.isGrounded)
		{
			verticalSpeed = hopSpeed;
		}
	}

	protected override void Die(PlayerController killer)
	{
		if (killer && GamePlayController.Instance.Diablo)
		{
			GamePlayController.Instance.Diablo.HitByLavaBall();
		}
		base.Die(killer);
	}
}
