/*
 * Drives the Dragon's flame jet from four particle emitters. StartEmitting bursts one particle
 * from each at once, under the same cooldown and singleEmitted rule as the other emitters.
 * DelayedEmitStart then turns all four on after one round-flame interval and keeps their drift
 * tied to the owner's movement. EnemyCollisionTest samples live flame particles to damage enemies
 * and to drop ground flames where far-travelled flames meet level geometry.
 */
using UnityEngine;
using System.Collections;

public class FlamethrowerEmitter : BaseWeaponEmitter {

    private const float AIR_FLAMES_DAMAGE_MULTIPLIER = 1.1f; 

    RaycastHit hitInfo;
    /// <summary>
    /// Matches only level geometry; used for the downward ground check.
    /// </summary>
    readonly LayerMask layerMaskEnvironment = 1 << PhysicsLayer.LEVEL; 
    
    public ParticleEmitter roundFlamesEmitter;
    public ParticleEmitter burningFlamesEmitter;
    public ParticleEmitter glowBackgroundEmitter;
    public ParticleEmitter jetStartFlamesEmitter;
    
    /// <summary>
    /// Radius of the overlap test around each sampled particle, and also the maximum ground-check
    /// distance.
    /// </summary>
    public float fireAttackDistance;
    
    float roundFlamesEmission;
    float burningFlamesEmission;
    float glowBackgroundEmission;
    float jetStartFlameEmission;

    public override void LoadWeaponProperties(){
        xForm = transform;
        // Damage is the Dragon's weapon damage times 1.1, so 10 becomes 11.
        DAMAGE = owner.characters[(int)PlayerType.CharacterType.Dragon].WeaponDamage * AIR_FLAMES_DAMAGE_MULTIPLIER;
    }
    
    /// <summary>
    /// Starts the emiting.
    /// </summary>
    public override void StartEmitting(){
        // The cooldown uses the round flames' rate: at 20 per second, a new burst needs more than
        // 0.05 s since the last one.
        if (!roundFlamesEmitter.emit && Time.time - lastEmitTime > 1f / roundFlamesEmitter.minEmission && !singleEmitted){ 
            
            // Each emitter's rate is saved, forced to 1 so Emit() produces one particle, then
            // restored.
            roundFlamesEmission = roundFlamesEmitter.maxEmission;
            burningFlamesEmission = burningFlamesEmitter.maxEmission;
            glowBackgroundEmission = glowBackgroundEmitter.maxEmission;
            jetStartFlameEmission = jetStartFlamesEmitter.maxEmission;

            roundFlamesEmitter.maxEmission = 1;
            roundFlamesEmitter.minEmission = 1;
            burningFlamesEmitter.maxEmission = 1;
            burningFlamesEmitter.minEmission = 1;
            glowBackgroundEmitter.minEmission = 1;
            glowBackgroundEmitter.maxEmission = 1;
            jetStartFlamesEmitter.maxEmission = 1;
            jetStartFlamesEmitter.minEmission = 1;
            
            roundFlamesEmitter.Emit();
            burningFlamesEmitter.Emit();
            glowBackgroundEmitter.Emit();
            jetStartFlamesEmitter.Emit();
            
            roundFlamesEmitter.maxEmission = roundFlamesEmission;
            roundFlamesEmitter.minEmission = roundFlamesEmission;
            burningFlamesEmitter.maxEmission = burningFlamesEmission;
            burningFlamesEmitter.minEmission = burningFlamesEmission;
            glowBackgroundEmitter.minEmission = glowBackgroundEmission;
            glowBackgroundEmitter.maxEmission = glowBackgroundEmission;
            jetStartFlamesEmitter.maxEmission = jetStartFlameEmission;
            jetStartFlamesEmitter.minEmission = jetStartFlameEmission;
            
            lastEmitTime = Time.time;
            singleEmitted = true;
        }
        
        StopCoroutine("DelayedEmitStart");
        StartCoroutine("DelayedEmitStart");            
    }
    
    /// <summary>
    /// Stops the emitting.
    /// </summary>
    public override void StopEmitting(){
        StopCoroutine("DelayedEmitStart");
        base.StopEmitting();
    }

    IEnumerator DelayedEmitStart(){
        yield return new WaitForSeconds(1 / roundFlamesEmitter.minEmission);


        roundFlamesEmitter.emit = true;
        burningFlamesEmitter.emit = true;
        glowBackgroundEmitter.emit = true;
        jetStartFlamesEmitter.emit = true;
        
        // Restarted by name, so one burst after another keeps a single copy running; StopEmitting
        // does not stop it, and it ends only when the object goes inactive.
        StopCoroutine("ChangeParticleSpeedBasedOnPlayerDirection");
        StartCoroutine("ChangeParticleSpeedBasedOnPlayerDirection");       
    }        
    
    IEnumerator ChangeParticleSpeedBasedOnPlayerDirection(){
        while (gameObject.active){
            // The x of each world velocity follows the owner's current movement direction every
            // frame, so the flames drift with the player.
            burningFlamesEmitter.worldVelocity = new Vector3(owner.CurrentXMovementDirection, 0, 0);
            roundFlamesEmitter.worldVelocity =  new Vector3(owner.CurrentXMovementDirection, 0, 0);
            yield return null;
        }
    }

    IEnumerator EnemyCollisionTest(){
        
        while (gameObject.active){
            Particle[] particles = roundFlamesEmitter.particles; 
            
            // Only every third particle (0, 3, 6, ...) is tested, and each sampled particle
            // touching an enemy sends its own ApplyDamage, so one enemy can be hit several times
            // per frame.
            for (int i = 0; i < particles.Length; i = i + 3){
                Collider[] colls  = Physics.OverlapSphere(particles[i].position, fireAttackDistance);
                
                foreach (Collider col in colls){
                    if (col.gameObject.layer == PhysicsLayer.ENEMY) {                     
                        float dir = 0.0f;
                        if (col.transform.position.x < xForm.position.x){
                            dir = -1.0f;
                        }else{
                            dir = 1.0f;
                        }
                        
                        col.SendMessage("ApplyDamage", new WeaponTable.AttackInfo(DAMAGE, owner, dir, PlayerType.CharacterType.Dragon), SendMessageOptions.DontRequireReceiver);                        
                    
                    }else if (col.gameObject.layer == PhysicsLayer.LEVEL) {  
                    	// lazy way of verifying if its spawned from a jump ... looks like a hack but shouldnt be too expensive
                        if ((particles[i].position - xForm.position).sqrMagnitude > fireAttackDistance * fireAttackDistance * 4.0f && Physics.Raycast(particles[i].position, Vector3.down, out hitInfo, fireAttackDistance, layerMaskEnvironment)){
                            // Reached only for particles more than twice fireAttackDistance from
                            // the emitter (squared distance over 4 × d²; for example, d = 0.5
                            // needs more than 1.0 units) with ground found below within d; the
                            // flame spawns at the ray's hit point.
                            Instantiator.Instance.SpawnGroundFlame(hitInfo.point, owner);
                        }
                    }
                }
            }
            yield return null;
        }
    }
}
