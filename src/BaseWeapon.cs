/*
 * Shared base for pooled projectiles. It holds damage, speed, range, a travel direction used as a
 * sign along world x, and the owning player. Stats are loaded through the abstract
 * LoadWeaponProperties whenever SetOwner runs or the object is re-enabled with an owner.
 */
using UnityEngine;

/// <summary>
/// Shooting weapon base class.
/// </summary>
public abstract class BaseWeapon : IndexedPoolItem {

    [HideInInspector]
    public float DAMAGE;
    [HideInInspector]
    public float SPEED;
    [HideInInspector]
    public float RANGE;

    public float Direction {
        set {
                direction = value;
        }  
    }

    protected float direction;
    protected Transform xForm;

    protected PlayerController owner;

    public PlayerController OwnerID {
        get{
            return owner;
        }
        set {
            owner =  value; 
        }
    }

    public void SetOwner(PlayerController pc){
        owner = pc;
        LoadWeaponProperties();
    }


    public virtual void OnEnable(){
        //load weapon properties
        if (owner) {
            LoadWeaponProperties();        
        }
    }

    /// <summary>
    /// Loads the weapon properties.
    /// </summary>
    public abstract void LoadWeaponProperties();
}
