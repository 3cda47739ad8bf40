using UnityEngine;

/// <summary>
/// The PumpKing's launched head: it rolls off the way it was thrown until the PumpKing (or a pit)
/// makes it explode, which hurts the enemies around it and regrows the PumpKing's head.
/// </summary>
public class Pumpkin : BaseWeapon {

	readonly LayerMask layerMaskEnemies = 1 << PhysicsLayer.ENEMY;

	public override void LoadWeaponProperties()
	{
		DAMAGE = owner.characters[(int)PlayerType.CharacterType.PumpKing].WeaponDamage;
		SPEED = owner.characters[(int)PlayerType.CharacterType.PumpKing].WeaponSpeed;
		RANGE = owner.characters[(int)PlayerType.CharacterType.PumpKing].WeaponRange;
	}

	void Awake()
	{
		xForm = transform;
	}

	public override void OnEnable()
	{
		base.OnEnable();
		rigidbody.velocity = direction * SPEED * Vector3.right;
	}

	public void Explode()
	{
		foreach (Collider col in Physics.OverlapSphere(xForm.position, RANGE, layerMaskEnemies))
		{
			float dir = col.transform.position.x < xForm.position.x ? -1 : 1;
			col.SendMessage("ApplyDamage", new WeaponTable.AttackInfo(DAMAGE, owner, dir, PlayerType.CharacterType.PumpKing), SendMessageOptions.DontRequireReceiver);
		}
		Instantiator.Instance.SpawnParticleEffect(xForm.position, Instantiator.ParticleSpawnType.PumpkinExplosion, 1);
		((PumpKing)owner.characters[(int)PlayerType.CharacterType.PumpKing]).PutbackHead();
		gameObject.SetActiveRecursively(false);
	}
}
