/*
 * Flies a pooled boomerang along x at a fixed speed of 25 with Monkey damage, hurting each enemy
 * it passes through without stopping. The first wall contact reverses its direction and spin. The
 * next wall contact stops it, silences its looping spin sound and deactivates it. OnEnable undoes
 * a previous bounce and restarts a short timer that must finish before contacts on layer 10 are
 * reported.
 */
using UnityEngine;
using System.Collections;

public class BoomerangScript : BaseWeapon
{
    /// <summary>
    /// Seconds after enabling before the boomerang counts as armed.
    /// </summary>
    private float ARME_WEAPON_TIMEOUT = 0.1f;

    bool moving;
    bool hitWall;
    bool armed;

    public TrailRenderer trailLeft;
    public TrailRenderer trailRight;
    public ObjectRotator rotatorr;

    public AudioClip spinSound;

    AudioSource audioSource;

    #region Init stuff
    public override void LoadWeaponProperties(){
        DAMAGE = owner.characters[(int)PlayerType.CharacterType.Monkey].WeaponDamage;
        SPEED = 25.0f;
    }


    /// <summary>
    /// Level 2 shows both trails at 0.12 s and level 3 at 0.24 s, while any other level hides them;
    /// nothing changes unless both trails are assigned.
    /// </summary>
    public void SetTrailProperties(int level){        
        switch (level) {
            case 2:
                if (trailLeft && trailRight){
                    trailLeft.enabled = true;
                    trailRight.enabled = true;
                    trailLeft.time = 0.12f;
                    trailRight.time = 0.12f;
                }
                break;
                
            case 3:
                if (trailLeft && trailRight){
                    trailLeft.enabled = true;
                    trailRight.enabled = true;
                    trailLeft.time = 0.24f;
                    trailRight.time = 0.24f;
                }
                break;

            default:
                if (trailLeft && trailRight){
                    trailLeft.enabled = false;
                    trailRight.enabled = false;
                }
                break;
        }
    
    }

    void Awake(){
        xForm = gameObject.transform;
        audioSource = gameObject.GetComponent<AudioSource>();
    }

    /// <summary>
    /// Tells pool how to reset a recently spawned or recycled component.
    /// </summary>
    public override void OnEnable(){
        base.OnEnable();
        moving = true;
        // A boomerang that bounced last time gets its spin back.
        if (hitWall)
            rotatorr.rotateSpeed = -rotatorr.rotateSpeed;
        hitWall = false;
        
        AudioUtils.PlayLoopingSound(audioSource, spinSound);
        
        // Stopping first keeps only one timer running when the object is re-enabled; armed goes
        // false at once and true 0.1 s later.
        StopCoroutine("ArmedTimer");
        StartCoroutine("ArmedTimer");
    }

    IEnumerator ArmedTimer(){
        armed = false;
        yield return new WaitForSeconds(ARME_WEAPON_TIMEOUT);
        armed = true;
    }
    #endregion
    /// <summary>
    /// Totally manual move.
    /// </summary>
    void FixedUpdate(){
        if (moving){
            xForm.position = xForm.position + (direction * Vector3.right * SPEED * Time.deltaTime);
        }
    }

    /// <summary>
    /// Gets destroyed on wall touch or hits enemy
    /// </summary>
    /// <param name="col"></param>
    void OnTriggerEnter(Collider col) {
        switch (col.gameObject.layer){
            case PhysicsLayer.ENEMY:
                Instantiator.Instance.SpawnParticleEffect(xForm.position, Instantiator.ParticleSpawnType.EnemyImpactSmall, 1);
                // An enemy hit does not stop the boomerang, so it can damage several enemies in
                // one flight.
                col.gameObject.SendMessage("ApplyDamage", new WeaponTable.AttackInfo(DAMAGE, owner, direction, PlayerType.CharacterType.Monkey), SendMessageOptions.DontRequireReceiver);                        
                break;

            case PhysicsLayer.LEVEL: // Wall
                // The bounce only happens while the global enemy slowdown is exactly 1.0;
                // otherwise even the first wall contact ends the flight.
                if (!hitWall && GamePlayController.Instance.GlobalEnemySlowdown == 1.0f){
                    direction = -direction;
                    hitWall = true;
                    rotatorr.rotateSpeed = -rotatorr.rotateSpeed;
                }else{
                    AudioUtils.StopLoopingSound(audioSource, spinSound);

                    moving = false;
                    gameObject.SetActiveRecursively(false);
                }
                break;

            case (10): // Banana ChefBullets
                if (armed == true){
                    // Reported to the handler only once armed, passing the PlayerController found
                    // on the contacted object, which is null if it has none.
                    GamePlayController.Handler.OnBananaHitPlayer(col.GetComponent<PlayerController>(), this);
                }
                break;
        }
    }
}
