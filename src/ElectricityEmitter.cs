/*
 * Fires the Mage's particle beam. A press bursts one particle at once if the last burst is older
 * than one emission interval. Continuous emission and the sparks then start one interval after the
 * latest StartEmitting call. Each particle collision with an enemy sends damage pushing away from
 * the emitter.
 */
using UnityEngine;
using System.Collections;

public class ElectricityEmitter : BaseWeaponEmitter {

    public ParticleEmitter energySparks;

    float EMISSION;

    
    float emissionOnBeginShoot;
    
    public override void LoadWeaponProperties(){
        xForm = transform;
        DAMAGE = owner.characters[(int)PlayerType.CharacterType.Mage].WeaponDamage;
        EMISSION = owner.characters[(int)PlayerType.CharacterType.Mage].WeaponEmissionRate;
        // Min and max are both set to the Mage rate, so the emitter runs at a single fixed rate.
        particleEmitter.maxEmission = EMISSION;
        particleEmitter.minEmission = EMISSION;
    }
    
    /// <summary>
    /// Starts the emiting.
    /// </summary>
    public override void StartEmitting(){
        if (!singleEmitted && !particleEmitter.emit && Time.time - lastEmitTime > 1f / EMISSION){
            emissionOnBeginShoot = xForm.particleEmitter.maxEmission;
            // Emit() without a count emits between min and max emission, so setting both to 1
            // yields exactly one particle before the rate is restored.
            xForm.particleEmitter.minEmission = 1;
            xForm.particleEmitter.maxEmission = 1;
            
            xForm.particleEmitter.Emit();
            
            xForm.particleEmitter.minEmission = emissionOnBeginShoot;
            xForm.particleEmitter.maxEmission = emissionOnBeginShoot;
            
            lastEmitTime = Time.time;
            singleEmitted = true;
        }
        
        StopCoroutine("DelayedEmitStart");
        // Restarting cancels any pending start; with a rate of 10, emission begins 0.1 s after the
        // most recent call.
        StartCoroutine("DelayedEmitStart");       
    }

    IEnumerator DelayedEmitStart(){
        yield return new WaitForSeconds(1f / EMISSION);
        
        
        xForm.particleEmitter.emit = true;
        energySparks.emit = true;       
    }
    
    /// <summary>
    /// Stops the emitting.
    /// </summary>
    public override void StopEmitting(){
        StopCoroutine("DelayedEmitStart");
        base.StopEmitting();
        
        energySparks.emit = false;
        energySparks.ClearParticles();
    }
    
    
    private void OnParticleCollision(GameObject objectHit){
        if (objectHit.layer == PhysicsLayer.ENEMY) {
            if (transform.position.x < objectHit.transform.position.x){
                direction = 1.0f;
            }else{
                direction =  -1.0f;
            }
            
            objectHit.gameObject.SendMessage("ApplyDamage", new WeaponTable.AttackInfo(DAMAGE, owner, direction, PlayerType.CharacterType.Mage), SendMessageOptions.DontRequireReceiver);                        
        }
    }
}
