/*
 * Tracks a pooled egg and explodes it once: either when it comes within reach of an active enemy
 * or, after a 0.5 s grace period, when its rigidbody has slowed below a speed threshold. The
 * explosion requests a camera shake, plays a sound, and damages every enemy collider within RANGE,
 * pushing each away from the egg. It then spawns a particle effect and deactivates the egg.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Egg script.
/// </summary>
public class EggScript : BaseWeapon {

     
    public AudioClip explodeSound;
    
    float activateCameraShake;
    float sqrExplodeVelocity;
    bool hadExploded;
    
    float colliderRadius;
    
    readonly LayerMask layerMaskEnemies = 1 << PhysicsLayer.ENEMY;

    /// <summary>
    /// Loads the weapon properties.
    /// </summary>
    public override void LoadWeaponProperties(){
        DAMAGE = owner.characters[(int)PlayerType.CharacterType.Bird].WeaponDamage;
        RANGE = owner.characters[(int)PlayerType.CharacterType.Bird].WeaponRange;
    }

    void Awake(){
        // Camera shake strength passed with the shoot event; the velocity threshold is compared
        // squared, so 2.5 means a speed of about 1.58.
        activateCameraShake = 2.0f;
        sqrExplodeVelocity = 2.5f;
        
        xForm = gameObject.transform;
        
        colliderRadius = gameObject.GetComponent<SphereCollider>().radius;
    }
    
    /// <summary>
    /// Resets the weapon by default in the actual state of the object.
    /// </summary> 
    public override void OnEnable(){
        base.OnEnable();
        hadExploded = false;
        StartCoroutine(DistanceCheck());
    }        

    void FixedUpdate(){      
        if (HasHitEnemy()){
            StartCoroutine(Explode());             
        }            
    }


    /// <summary>
    /// explodes the egg if not on movement and hasn't already exploded
    /// </summary>
    IEnumerator DistanceCheck()
    {
        yield return new WaitForSeconds(0.5f);
        while (gameObject.active)
        {
            // Squared speed is compared with the squared threshold, and hadExploded keeps this
            // loop from starting a second explosion.
            if (xForm.rigidbody.velocity.sqrMagnitude < sqrExplodeVelocity && !hadExploded)
            {
                StartCoroutine(Explode());
            }
            yield return null;
        }
    }

    /// <summary>
    /// Determines whether this egg is touching any active enemy.
    /// </summary>
    /// <returns><c>true</c> if this egg touches an active enemy; otherwise, <c>false</c>.</returns>
    bool HasHitEnemy(){       
        float distanceSqr = 0;     
        float distanceColliders = 0;
        
        foreach (EnemyModel e in Instantiator.Instance.activeEnemies){
            // Measures from the enemy's CharacterController centre in world space.
            distanceSqr = Vector3.SqrMagnitude(e.XForm.TransformPoint(e.CharacterController.center) - xForm.position);
            distanceColliders = (e.CharacterController.radius + colliderRadius) * (e.CharacterController.radius + colliderRadius);
            // Compares squared distances with 0.8 of slack: an enemy radius of 0.5 and an egg
            // radius of 0.3 give 0.64 + 0.8 = 1.44, so centres within 1.2 units count as a hit.
            if (distanceColliders + 0.8f > distanceSqr)
            {
                return true;
            }              
        }

        return false;
    }

    
    /// <summary>
    /// Explode this weapon.
    /// </summary>
    public IEnumerator Explode(){
        GamePlayController.Handler.OnPlayerShootHeavyWeapon(OwnerID, new Vector2(activateCameraShake, WeaponTable.BIG_WEAPON_CAMERA_SHAKE_TIME));

        //play explode sound
        AudioUtils.PlayClipAtPoint(explodeSound, xForm.position); 

        Collider[] colls  = Physics.OverlapSphere(xForm.position, RANGE, layerMaskEnemies);

        foreach (Collider col in colls){
            float dir = 0.0f;
            // Enemies left of the egg are pushed with -1, and all others with +1.
            if (col.transform.position.x < xForm.position.x){
                dir = -1.0f;
            }else{
                dir = 1.0f;
            }

            col.SendMessage("ApplyDamage", new WeaponTable.AttackInfo(DAMAGE, owner, dir, PlayerType.CharacterType.Bird), SendMessageOptions.DontRequireReceiver);                        
        }

        Instantiator.Instance.SpawnParticleEffect(xForm.position, Instantiator.ParticleSpawnType.EggExplosion, 1);
        
        gameObject.SetActiveRecursively(false);
        // Set after deactivation; the rest of this call still runs before the coroutine reaches
        // its yield.
        hadExploded = true;
        yield return null;
    }
}
