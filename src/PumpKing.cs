/*
 * Player character that uses its own head as a weapon. The first trigger launches the head as
 * ammo. A later trigger detonates the last launched Pumpkin, but only after an explode delay that
 * shrinks with character level, and then makes the head available again. StartShooting checks the
 * reload time and restarts ShootTimer, which runs one of those two branches. The headAvailable
 * flag is shared by ShootTimer, PutbackHead and ShowMesh. PutbackHead also runs InflateHead, which
 * grows the inflatingHead model before turning the real head back on.
 */
using UnityEngine;
using System.Collections;

///<summary>
/// Responsible for the behaviour and stats of the PUMP KING.
/// 
///</summary>
public class PumpKing : PlayerType {

    public Transform headTransform;
    public Transform inflatingHead;

    private bool headAvailable=true;
    private float weaponHealt;
    /// <summary>
    /// Holds -1 until the first launch. It is the start point for the explode-delay check in
    /// ShootTimer.
    /// </summary>
    private float headLaunchedAt=-1;
    /// <summary>
    /// Set only when LoadedAmmo is non-null. If it stays null, the explode branch never runs, and
    /// only PutbackHead or ShowMesh can make the head available again.
    /// </summary>
    private Pumpkin lastPumpkinLaunched;
    private Material initialHeadMaterial;
    
    public float WeaponHealt
    {
        get { return weaponHealt; }
    }

    // Use this for initialization
    void Awake()
    {
        initialHeadMaterial = headTransform.renderer.material;
    }
    protected override void AnimationsInit()
    {
        base.AnimationsInit();
    }
    public override void ShowMesh()
    {
        base.ShowMesh();
        headAvailable = true;
        inflatingHead.gameObject.active = false;
        headTransform.gameObject.SetActiveRecursively(true);
    }
    public override void HideMesh()
    {
        base.HideMesh();
        // Stopping the inflate first keeps it from turning the head back on after it has been
        // hidden.
        StopCoroutine("InflateHead");
        inflatingHead.gameObject.active = false;
        headTransform.gameObject.SetActiveRecursively(false);
    }
    protected override void ShootAmmo()
    {
        base.ShootAmmo();
    }
    IEnumerator ShootTimer()
    {
        
        if (headAvailable)
        {
            // A running inflate is cancelled here, so it cannot re-enable the head after this
            // launch hides it.
            StopCoroutine("InflateHead");
            inflatingHead.gameObject.SetActiveRecursively(false);
            lastShootTime = Time.fixedTime;
            if (shootSound)            
               AudioUtils.PlaySoundClip(owner.CachedAudioSource, shootSound);
            if (shootLoopSound)
            {
                StopCoroutine("PlayReloadSound");
                StartCoroutine("PlayReloadSound");
            }
                
            // Packs camera shake into x and reload time into y for the handler call.
            Vector2 cameraShakeData = new Vector2( (WeaponCameraShake), (WeaponReloadTime));
            GamePlayController.Handler.OnPlayerShootHeavyWeapon( owner, cameraShakeData);
            AnimateShoot();
            // Waits about a fifteenth of a second after the shoot animation starts before the ammo
            // is fired.
            yield return new WaitForSeconds(0.06666667f);
            ShootAmmo();
            
            headTransform.gameObject.SetActiveRecursively(false);
            headLaunchedAt = Time.time;
            headAvailable = false;
            if (LoadedAmmo != null)  
                lastPumpkinLaunched = LoadedAmmo.gameObject.GetComponent<Pumpkin>();

 
            owner.ApplyWeaponRecoil();
            shooting = true;
            

        }
        else
        {
            // The delay is PUMPKIN_EXPLODE_DELAY minus PUMPKIN_EXPLODE_DIFF times level. For
            // example, a delay of 3 and a diff of 0.5 at level 2 give a threshold of 2 seconds
            // after launch.
            if (Time.time - headLaunchedAt > (WeaponTable.PUMPKIN_EXPLODE_DELAY - WeaponTable.PUMPKIN_EXPLODE_DIFF * CharacterLevel) && lastPumpkinLaunched != null)
            {
                lastPumpkinLaunched.Explode();
                headAvailable = true;
                // Resetting lastShootTime makes the next launch wait a full reload after the
                // explosion.
                lastShootTime = Time.time;


            }

        }
    }
    public override void StartShooting()
    {
        // lastShootTime is set from Time.fixedTime on launch but from Time.time on explode, and
        // both are compared against Time.time here.
        if (Time.time - lastShootTime > currWeaponReloadTime)
        {
            StopCoroutine("ShootTimer");
            StartCoroutine("ShootTimer");
        }
           
        
    }
    public override void StopShooting()
    {      
  
        base.StopShooting();

    }
    public override void ChangeCharacterMaterialProperties(Color newTintColor, Color newOutlineColor)
    {
        base.ChangeCharacterMaterialProperties(newTintColor, newOutlineColor);
        headTransform.renderer.material.color = newTintColor;
        headTransform.renderer.material.SetColor("_OutlineColor", newOutlineColor);
        
    }
    public override void ResetCharacterMaterial()
    {
        base.ResetCharacterMaterial();
        headTransform.renderer.material.color = Color.white;
        headTransform.renderer.material.SetColor("_OutlineColor", Color.black);
    }
    internal void PutbackHead()
    {
        
        // The inflate effect only plays while the mesh is visible. headAvailable is set in either
        // case.
        if (playerMesh.gameObject.active)
        {
            StopCoroutine("InflateHead");
            StartCoroutine("InflateHead", 0.2f);
        }
        headAvailable = true;
        
    }
    private IEnumerator InflateHead(float time)
    {
        // With time 0.2, Timer starts at 0.1. The first frame's scale is (0.2 - 0.1) / 0.2 = 0.5,
        // which replaces the 0.1 set on the next line. The scale then grows toward 1 over about
        // 0.1 seconds.
        float Timer = (time - 0.1f);
        inflatingHead.transform.localScale = Vector3.one * 0.1f;
        inflatingHead.gameObject.active = true;
        while (Timer > 0)
        {
            inflatingHead.transform.localScale = Vector3.one * (time - Timer) / time;
            Timer -= Time.deltaTime;
            yield return null;
        }

        
        inflatingHead.gameObject.active = false;
        headTransform.gameObject.SetActiveRecursively(true);
    }
}
