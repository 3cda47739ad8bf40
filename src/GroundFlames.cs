/*
 * Burns enemies in a fixed circle. Activate starts the particles and a coroutine that sends damage
 * to each enemy inside burnRadius every burnFrequency seconds until flameBurnTime runs out. One
 * second after that it hides the object.
 */
using UnityEngine;
using System.Collections;

public class GroundFlames : BaseWeapon {
	
	ParticleSystemActivator	particleSystemActivator;
	
	[SerializeField]
	public float flameBurnTime = 1.5f;
	
	[SerializeField]
	public float burnFrequency = 0.2f;
	
	[SerializeField]
	public float burnRadius = 2.0f;
	
	readonly LayerMask layerMaskEnemies =	1<<PhysicsLayer.ENEMY;
	const float GROUND_FLAMES_DAMAGE_MULTIPLIER = 0.9f;

	// Use this for initialization
	void Awake () 
	{
		particleSystemActivator= GetComponent<ParticleSystemActivator>();	
		xForm = transform;
	}
	
	public override void LoadWeaponProperties () 
	{
		// Damage is 90% of the Dragon character's weapon damage, read through owner, so owner must
		// be set before this runs.
		DAMAGE = owner.characters[(int)PlayerType.CharacterType.Dragon].WeaponDamage * GROUND_FLAMES_DAMAGE_MULTIPLIER;
	}
	
	public void Activate()
	{
		particleSystemActivator.Activate();
		
		StartCoroutine(CheckIfEnemiesAreInFlames());
	}

	IEnumerator CheckIfEnemiesAreInFlames()
	{
		float timer = flameBurnTime;

		while(timer > 0)
		{
			Debug.DrawLine(xForm.position, xForm.TransformPoint(Vector3.up * burnRadius), Color.cyan);
			Collider[] colls = Physics.OverlapSphere(xForm.position, burnRadius, layerMaskEnemies);
			// No hit list is kept, so an enemy that stays in the flames is damaged on every pass.
			// With the defaults, timer steps through 1.5, 1.3 … 0.1, about eight passes.
			foreach(Collider col in colls)
			{
				float dir = 0;
				if(col.transform.position.x < xForm.position.x)
				{
					dir = -1;
				}
				else
				{
					dir = 1;
				}		
				col.SendMessage("ApplyDamage", new WeaponTable.AttackInfo(DAMAGE, owner, dir, PlayerType.CharacterType.Dragon), SendMessageOptions.DontRequireReceiver);
			}
			timer -= burnFrequency;
			yield return new WaitForSeconds(burnFrequency);
		}
		yield return new WaitForSeconds(1);
		gameObject.SetActiveRecursively(false);
	}
}
