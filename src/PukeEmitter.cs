/*
 * Sets the puke particle stream and its candy emitters from the Zombie character's stats, and
 * sends damage to enemies hit by the particles.
 */
using UnityEngine;

public class PukeEmitter : BaseWeaponEmitter 
{
	public ParticleEmitter[] candyEmitters = null;
	public float[] emitterEmissions = null;
	float localVelocity;
	
	public override void LoadWeaponProperties () 
	{
		xForm  = transform;

		DAMAGE = owner.characters[(int)PlayerType.CharacterType.Zombie].WeaponDamage;
		localVelocity = owner.characters[(int)PlayerType.CharacterType.Zombie].WeaponSpeed;
		
		particleEmitter.localVelocity = new Vector3 (0,localVelocity,0);
		// Emission scales with the speed ratio: a speed twice LOCAL_VELOCITY_ZOMBIE_PUKE_INITAL
		// doubles EMISSION_ZOMBIE_PUKE_INITIAL. Min equals max, so the rate is fixed.
		particleEmitter.maxEmission = Mathf.RoundToInt(WeaponTable.EMISSION_ZOMBIE_PUKE_INITIAL * localVelocity/WeaponTable.LOCAL_VELOCITY_ZOMBIE_PUKE_INITAL);
		particleEmitter.minEmission = particleEmitter.maxEmission;


		foreach(ParticleEmitter pe in candyEmitters)
		{
			pe.localVelocity = new Vector3 (0,WeaponTable.LOCAL_VELOCITY_CANDY_INITIAL *localVelocity/WeaponTable.LOCAL_VELOCITY_ZOMBIE_PUKE_INITAL,0);
			pe.minEmission = Mathf.RoundToInt(WeaponTable.EMISSION_CANDY_INITIAL * localVelocity/WeaponTable.LOCAL_VELOCITY_ZOMBIE_PUKE_INITAL);
			// Candy emitters use the same speed ratio, with a max one above the min.
			pe.maxEmission = pe.minEmission + 1;
		}
	}

	void OnParticleCollision(GameObject objectHit)
	{
		if(objectHit.layer == PhysicsLayer.ENEMY)
		{
			if(transform.position.x < objectHit.transform.position.x)
			{
				direction = 1;
			}
			else
			{
				direction = -1;
			}
			objectHit.gameObject.SendMessage ("ApplyDamage",new WeaponTable.AttackInfo (DAMAGE, owner, direction, PlayerType.CharacterType.Zombie),
				SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public override void StartEmitting()
	{
		emitterEmissions = new float[candyEmitters.Length+1];
		// One particle fires only when the emitter is not emitting, at least 1/minEmission seconds
		// have passed since the last one (0.05 s at 20), and none has been single-emitted yet. A
		// minEmission of 0 makes the interval infinite, so it never fires.
		if(!particleEmitter.emit && (Time.time - lastEmitTime) > (1f / particleEmitter.minEmission) && !singleEmitted)
		{
			// The last slot holds the main rate so it can be restored after emitting exactly one
			// particle at rate 1.
			emitterEmissions[emitterEmissions.Length-1] = particleEmitter.minEmission;
			particleEmitter.minEmission = 1;
			particleEmitter.maxEmission = 1;
			particleEmitter.Emit();
			particleEmitter.minEmission = emitterEmissions[emitterEmissions.Length-1];
			particleEmitter.maxEmission = emitterEmissions[emitterEmissions.Length-1];
			lastEmitTime = Time.time;
			singleEmitted = true;
		}
		StopCoroutine("EmitChild");
		StartCoroutine("EmitChild");
	}
}
