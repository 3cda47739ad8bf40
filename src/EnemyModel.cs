using UnityEngine;
using System.Collections;

/// <summary>
/// A pooled enemy on layer 9. It walks along its movement direction, turns back at walls and falls
/// off ledges (the pit hands it to the game mode). Weapons hurt it through ApplyDamage; at zero
/// health the kill is reported to the Handler, which takes it out of play.
/// </summary>
[RequireComponent(typeof(CharacterController))]
public class EnemyModel : IndexedPoolItem
{
	/// <summary>
	/// Index of its pool in Instantiator.enemyPools: 0 small, 1 big, 2 flying, 3 lava rock.
	/// </summary>
	public int enemyType;
	public float maxHealth = 100;
	public float walkSpeed = 3;
	public float rageSpeedMultiplier = 1.5f;
	public float gravity = 20;
	public Animation enemyAnimation;

	/// <summary>
	/// Turns a pushback strength into a starting speed: the panda's 50 pushes about one unit.
	/// </summary>
	const float PUSHBACK_TO_SPEED = 0.2f;
	const float PUSHBACK_DAMPING = 10;
	const float MOVE_SLOWER_FACTOR = 0.3f;
	const float SLOW_DOWN_AND_DIE_TIME = 1;
	/// <summary>
	/// How far past its controller's radius the enemy reaches a player.
	/// </summary>
	const float KILL_REACH = 0.1f;

	public bool isDead;

	protected Transform xForm;
	protected CharacterController characterController;
	protected int movementDirection = 1;
	protected float verticalSpeed;
	protected float pushbackSpeed;

	NetworkView nView;
	float health;
	float speedPercent = 1;
	float slowdown = 1;
	float initialAnimationSpeed = 1;
	bool isInRageMode;
	bool frozen;
	bool burning;

	void Awake()
	{
		xForm = transform;
		characterController = GetComponent<CharacterController>();
		nView = networkView;
	}

	/// <summary>
	/// Rage mode is set by the spawner before activation and is kept; the rest starts over.
	/// </summary>
	protected virtual void OnEnable()
	{
		isDead = false;
		frozen = false;
		burning = false;
		health = maxHealth;
		verticalSpeed = 0;
		pushbackSpeed = 0;
		slowdown = 1;
		initialAnimationSpeed = 1;
	}

	/// <summary>
	/// An enemy out of play counts as dead, so a swallow or hit that lands after the mode took it
	/// away is ignored.
	/// </summary>
	void OnDisable()
	{
		isDead = true;
	}

	/// <summary>
	/// Moves, then kills the players it touches unless frozen.
	/// </summary>
	void Update()
	{
		pushbackSpeed = Mathf.Lerp(pushbackSpeed, 0, PUSHBACK_DAMPING * Time.deltaTime);
		Move(Time.deltaTime);
		if (!frozen)
		{
			foreach (Collider col in Physics.OverlapSphere(xForm.TransformPoint(characterController.center), characterController.radius + KILL_REACH, 1 << 10))
			{
				GamePlayController.Handler.OnPlayerKilledByEnemy(col.GetComponent<PlayerController>(), this);
			}
		}
	}

	protected virtual void Move(float deltaTime)
	{
		float walk = frozen ? 0 : movementDirection * CurrentSpeed;
		verticalSpeed -= gravity * deltaTime;
		CollisionFlags flags = characterController.Move(new Vector3((walk + pushbackSpeed) * deltaTime, verticalSpeed * deltaTime, 0));
		if ((flags & (CollisionFlags.Below | CollisionFlags.Above)) != 0)
		{
			verticalSpeed = 0;
		}
		if ((flags & CollisionFlags.Sides) != 0 && walk != 0)
		{
			movementDirection = -movementDirection;
		}
	}

	protected float CurrentSpeed
	{
		get { return walkSpeed * initialAnimationSpeed * speedPercent * slowdown * (isInRageMode ? rageSpeedMultiplier : 1); }
	}

	public void ApplyDamage(WeaponTable.AttackInfo attackInfo)
	{
		if (isDead)
		{
			return;
		}
		health -= attackInfo.damage;
		if (health <= 0)
		{
			Die(attackInfo.weaponOwner);
		}
		else
		{
			// direction points away from the weapon, so a positive one is a hit from the left
			Instantiator.Instance.SpawnStarsHitEffect(xForm.position, attackInfo.direction > 0);
			// Flames set it on fire: it burns with a trail until it is out of play
			if (attackInfo.characterType == PlayerType.CharacterType.Dragon && !burning)
			{
				burning = true;
				Instantiator.Instance.SpawnFireTrail(xForm, characterController.center.y);
			}
		}
	}

	/// <summary>
	/// Reports the kill to the killer's credit (none without a killer), then lets the mode take the
	/// enemy out of play, as the black hole does.
	/// </summary>
	protected virtual void Die(PlayerController killer)
	{
		isDead = true;
		if (killer)
		{
			GamePlayController.Handler.OnEnemyKilled(true, killer, this);
		}
		Instantiator.Instance.SpawnParticleEffect(xForm.position, enemyType == 1 ? Instantiator.ParticleSpawnType.EnemyImpactLarge : Instantiator.ParticleSpawnType.EnemyImpactSmall);
		GamePlayController.Handler.OnEnemyDeactivated(this);
	}

	/// <summary>
	/// x is the strength, y the side (+1 pushes to the right).
	/// </summary>
	public void ForcePushback(Vector2 pushback)
	{
		pushbackSpeed = pushback.x * pushback.y * PUSHBACK_TO_SPEED;
	}

	/// <summary>
	/// Sent by a black hole about to swallow the enemy.
	/// </summary>
	void MoveSlower(PlayerController pc)
	{
		slowdown = MOVE_SLOWER_FACTOR;
	}

	/// <summary>
	/// Sent by a SlowDownTrigger: the enemy comes to a halt and dies, with no player credited.
	/// </summary>
	IEnumerator SlowDownAndDie()
	{
		float timer = SLOW_DOWN_AND_DIE_TIME;
		while (timer > 0)
		{
			slowdown = timer / SLOW_DOWN_AND_DIE_TIME;
			timer -= Time.deltaTime;
			yield return null;
		}
		if (!isDead)
		{
			Die(null);
		}
	}

	public void SetInitialMovementDirection(int direction)
	{
		movementDirection = direction;
	}

	/// <summary>
	/// percent of the normal speed, e.g. 0.5 while the slow-down perk runs.
	/// </summary>
	public void SetEnemySpeedTo(float percent)
	{
		speedPercent = percent;
		UpdateAnimationSpeed();
	}

	/// <summary>
	/// Takes the current global slowdowns (perk and others) on a freshly spawned enemy.
	/// </summary>
	public void RefreshEnemyAnimationSpeed()
	{
		SetEnemySpeedTo(GamePlayController.Instance.GlobalEnemySlowdown * GamePlayController.Instance.GlobalEnemyPerkSlowdown);
	}

	void UpdateAnimationSpeed()
	{
		foreach (AnimationState state in enemyAnimation)
		{
			state.speed = frozen ? 0 : initialAnimationSpeed * speedPercent;
		}
	}

	public int EnemyType()
	{
		return enemyType;
	}

	/// <summary>
	/// A frozen enemy stands still (it still falls) until its ice cube breaks.
	/// </summary>
	public bool Frozen
	{
		get { return frozen; }
		set
		{
			frozen = value;
			UpdateAnimationSpeed();
		}
	}

	public bool IsDead
	{
		get { return isDead; }
	}

	public bool IsInRageMode
	{
		get { return isInRageMode; }
		set { isInRageMode = value; }
	}

	public float InitialAnimationSpeed
	{
		get { return initialAnimationSpeed; }
		set { initialAnimationSpeed = value; }
	}

	public Transform XForm
	{
		get { return xForm; }
	}

	public CharacterController CharacterController
	{
		get { return characterController; }
	}

	public NetworkView NView
	{
		get { return nView; }
	}
}
