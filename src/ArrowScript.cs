/*
 * Moves a pooled arrow along world x each physics step. On its first trigger contact it either
 * damages an enemy or just stops, and in both cases it deactivates itself so the pool can reuse
 * it. When re-enabled, the base OnEnable reloads speed and damage from the owner, and this class
 * resets rotation and movement. The AttackInfo built in Awake is refreshed with the current owner,
 * direction and damage just before it is sent, so one instance is reused for every hit.
 */
using UnityEngine;

/// <summary>
/// Arrow script.
/// </summary>
public class ArrowScript : BaseWeapon {

    public enum ArrowType {KnightArrow, ArcherArrow}
    public ArrowType arrowType;

    public AudioClip hitSound;
    protected bool moving;

    protected WeaponTable.AttackInfo attackInfo;

    /// <summary>
    /// Inits the arrow.
    /// </summary>
    protected virtual void Awake(){
        xForm = transform;

        if (arrowType == ArrowType.KnightArrow){
            attackInfo =  new WeaponTable.AttackInfo(DAMAGE, owner, direction, PlayerType.CharacterType.Knight);
        }else{
            attackInfo =  new WeaponTable.AttackInfo(DAMAGE, owner, direction, PlayerType.CharacterType.Archer);
        }
    }

    /// <summary>
    /// Tells pool how to reset a recently spawned or recycled component.
    /// </summary>
    public override void OnEnable(){
        base.OnEnable();
        xForm.rotation = Quaternion.identity;
        moving   = true;
    }

    protected void FixedUpdate(){
        // Moves direction × SPEED units per second along x; with SPEED 25 and a 0.02 s fixed step,
        // that is 0.5 units per step.
        if (moving)
	    xForm.position = transform.position + (direction * Vector3.right * SPEED * Time.fixedDeltaTime);
    } // FixedUpdate ()


    protected virtual void OnTriggerEnter(Collider col){

        // The moving and active checks stop a second trigger in the same step from hitting twice.
        if (col.gameObject.layer == PhysicsLayer.ENEMY && moving && gameObject.active){
            moving = false;
            
            // Leaves a stuck copy on the enemy using the material of the arrow's first child
            // renderer, so the arrow itself can return to the pool.
            Instantiator.Instance.SpawnStickyArrow(col.transform, xForm, xForm.GetChild(0).renderer.material);

            attackInfo.weaponOwner =  owner;
            attackInfo.direction = direction;
            attackInfo.damage = DAMAGE;

            col.gameObject.SendMessage("ApplyDamage", attackInfo, SendMessageOptions.DontRequireReceiver);   

            gameObject.SetActiveRecursively(false);

        }else if (moving && gameObject.active){
            moving = false;

                
            gameObject.SetActiveRecursively(false);
        }
        
        // This check sits outside both branches, so the hit sound plays on every trigger call,
        // including calls after the arrow has already stopped.
        if (hitSound){
            AudioUtils.PlayClipAtPoint(hitSound, xForm.position);
        }
    }


    /// <summary>
    /// Loads the weapon properties.
    /// </summary>
    public override void LoadWeaponProperties(){

        if (arrowType == ArrowType.KnightArrow){
            SPEED = owner.characters[(int)PlayerType.CharacterType.Knight].WeaponSpeed;
            DAMAGE = owner.characters[(int)PlayerType.CharacterType.Knight].WeaponDamage;           
        }else{

            if (owner) {
                SPEED = owner.characters[(int)PlayerType.CharacterType.Archer].WeaponSpeed;
                DAMAGE = owner.characters[(int)PlayerType.CharacterType.Archer].WeaponDamage;                   
            }else{
                // Without an owner the archer arrow uses speed 25 and damage 35.
                SPEED = 25.0f;
                DAMAGE = 35.0f;   
            }
        }
    }
}
