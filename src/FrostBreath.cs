/*
 * Shoots the Yeti's frost as a single burst from every child emitter, with particle lifetime set
 * from range and upward local speed from speed. EnemyCollisionTest samples the main emitter's
 * particles. An unfrozen enemy is frozen and pushed back once per burst, an enemy already frozen
 * before this burst takes damage once, and an ice cube on layer 25 has its freeze length reset
 * once. StartEmitting makes fresh tracking lists, so these limits apply per burst, and the lists
 * must exist before the test runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Frost breath.
/// </summary>
public class FrostBreath : BaseWeaponEmitter {

	List<GameObject> enemiesFrozen;
	List<GameObject> enemiesHit;

	public ParticleEmitter mainEmitter;	
	
	public float frostAttackDistance;
	
	float range;
	float speed;

	/// <summary>
	/// Starts the emiting.
	/// </summary>
	public override void StartEmitting(){
				
		enemiesFrozen = new List<GameObject>();
		enemiesHit = new List<GameObject>();
		
		EmitChildOnce();
	}

	/// <summary>
	/// Stops the emitting.
	/// </summary>
	public override void StopEmitting(){
		base.StopEmitting();
	}	

	/// <summary>
	/// Weapons common init.
	/// </summary>
	public override void LoadWeaponProperties(){
		// Caches xForm first, which the child lookup below relies on.
		base.LoadWeaponProperties();
		
		range = owner.characters[(int)PlayerType.CharacterType.Yeti].WeaponRange;
		DAMAGE = owner.characters[(int)PlayerType.CharacterType.Yeti].WeaponDamage;
		speed  = owner.characters[(int)PlayerType.CharacterType.Yeti].WeaponSpeed;
		
		ParticleEmitter[] particles = xForm.GetComponentsInChildren<ParticleEmitter>(true);
		
		foreach (ParticleEmitter particle in particles){
			// Range sets particle energy: a range of 1.0 gives lifetimes from 0.8 to 1.0.
			particle.minEnergy = range - 0.2f;
			particle.maxEnergy = range;
			
			Vector3 speedTemp = particle.localVelocity;
			speedTemp.y = speed;
			particle.localVelocity = speedTemp;
		}
	}

	IEnumerator EnemyCollisionTest(){
		while (gameObject.active){
			Particle[] particles = mainEmitter.particles; 
			
			for (int i = 0; i < particles.Length; i = i + 3){
				Collider[] colls  = Physics.OverlapSphere(particles[i].position, frostAttackDistance);
				
				foreach (Collider col in colls){
					if (col.gameObject.layer == PhysicsLayer.ENEMY){			
						EnemyModel enemy = col.gameObject.GetComponent<EnemyModel>();
						if (enemy != null)
						{
							float dir =  0.0f;
							
							if (owner.XForm.position.x < col.transform.position.x){
								dir = 1.0f;
							}else{
								dir =  -1.0f;
							}

							if(!enemiesFrozen.Contains(col.gameObject) && !enemy.Frozen)
							{
								// Freezing also increments the Yeti's STATS_KILL_COUNT, and the
								// freeze length is taken from the table at the Yeti's character
								// level.
								owner.characters[(int)PlayerType.CharacterType.Yeti].STATS_KILL_COUNT++;
								GamePlayController.Handler.OnFreezeEnemy(enemy, WeaponTable.FROST_LENGTH_YETI[owner.characters[(int)PlayerType.CharacterType.Yeti].CharacterLevel], owner);
								enemy.ForcePushback(new Vector2(WeaponTable.PUSHBACK[(int)PlayerType.CharacterType.Yeti], dir));
								
								enemiesFrozen.Add(col.gameObject);
							}
							else if(enemy.Frozen && !enemiesHit.Contains(col.gameObject) && !enemiesFrozen.Contains(col.gameObject))
	                        {                            
	                            // Enemies frozen by this burst are excluded, so freezing and
	                            // damage from one burst never land on the same enemy.
	                            enemy.ApplyDamage(new WeaponTable.AttackInfo(DAMAGE, owner, dir, PlayerType.CharacterType.Yeti));
	                            enemiesHit.Add(col.gameObject);
	                        }
						}
					}
					else if(col.gameObject.layer == 25)
					{
						if (!enemiesHit.Contains(col.gameObject))
						{
							IceCube iceCube = col.gameObject.GetComponent<IceCube>();
							
							if(iceCube)
							{
								iceCube.ResetFreezelength();
								enemiesHit.Add(col.gameObject);
							}
						}
					}			
				} 	
			}
			yield return null;
		}
	}
}
