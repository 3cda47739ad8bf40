using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BlackHoleScript : BaseWeapon
{
    public AudioClip explodeSound;

    /// <summary>
    /// The gap of about 0.133 s between GROW_TIME and SHRINK_TIME is the extra wait used in
    /// Implode.
    /// </summary>
    const float GROW_TIME = 0.33333334f;
    const float SHRINK_TIME = 0.2f;

    /// <summary>
    /// Turns the physics range into the scale of the visual effect. For example, a RANGE of 3.71
    /// gives a scale of about 1.0.
    /// </summary>
    const float EFFECT_SCALE_MULTIPLIER = 0.26954177f;
    
    readonly LayerMask layerMaskEnemies = 1 << PhysicsLayer.ENEMY;

    private int Stats_Kill_In_One = 0;
    
    float actualSpeed;
    float verticalSpeed;
    
    bool moving;

    List<Collider> tempEnemiesListToSwallow;

    #region Init stuff
    public override void LoadWeaponProperties()
    {
        // Speed is fixed here; only the range comes from characters[4].
        SPEED =  40.0f;        
        RANGE = owner.characters[(int)PlayerType.CharacterType.Cyclops].WeaponRange;
    }

    void Awake(){
        xForm = transform;
		
        tempEnemiesListToSwallow = new List<Collider>();
    }

    /// <summary>
    /// Tells pool how to reset a recently spawned or recycled component.
    /// </summary>
    public override void OnEnable(){
        base.OnEnable();
        moving = true;
        actualSpeed = 0.0f;
        
        xForm.rotation = Quaternion.identity;        
       
        //ensures the black hole won't keep any negative scale.
        xForm.localScale = new Vector3(Mathf.Sign(xForm.localScale.x), Mathf.Sign(xForm.localScale.y), xForm.localScale.z);
    }
    #endregion

    /// <summary>
    /// Moves towards the last fire direction
    /// </summary>
    void FixedUpdate(){
        if (moving) {
            xForm.position = xForm.position + actualSpeed * direction  *  Time.deltaTime * Vector3.right;
            // Eases from 0 toward SPEED each step, so the hole accelerates smoothly instead of
            // starting at full speed.
            actualSpeed = Mathf.Lerp(actualSpeed, SPEED, 15 * Time.deltaTime);
        }
    }
    
    /// <summary>
    /// Implodes on any collision.
    /// </summary>
    /// <param name="col">Collider c.</param>
    void OnTriggerEnter(Collider col){
        // Only the first trigger implodes; later contacts are ignored once moving is false.
        if (moving){           
            moving =  false;
            
            StartCoroutine("Implode");
            
            //play implode sound
            AudioUtils.PlayClipAtPoint(explodeSound, xForm.position);             
        }
    }        

    /// <summary>
    /// Implodes.
    /// </summary>
    /// <returns>waits for the shrink time used for enemies to be pulled then eliminate them</returns>
    IEnumerator Implode(){
        Stats_Kill_In_One = 0;
        // spawn a gameobject that grows then shrinks         
        Instantiator.Instance.SpawnBlackHole(xForm.position, RANGE * EFFECT_SCALE_MULTIPLIER, renderer.sharedMaterial);
        
        // slow down the enemies within range
        Collider[] colls  = Physics.OverlapSphere(xForm.position, RANGE, layerMaskEnemies);
        
        foreach (Collider col in colls){
            col.SendMessage("MoveSlower", owner, SendMessageOptions.DontRequireReceiver);
        }       
        // waits a little for the implosion animation to finish
        float timer = SHRINK_TIME; 
        
        // Shrinks from scale 1 down to 0 over SHRINK_TIME.
        while (timer > 0){
            xForm.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, timer / SHRINK_TIME);    
            
            timer -= Time.deltaTime;
            yield return null;
        }     
        
        yield return new WaitForSeconds(GROW_TIME - SHRINK_TIME); // time for enemies to arrive to the explosion point and finish swallow animation 
        
        // The second sweep picks up enemies that drifted in during the wait; the first-sweep
        // colliders are added without duplicates.
        List<Collider> collidersList = new List<Collider>(Physics.OverlapSphere(xForm.position, RANGE, layerMaskEnemies));
        
        foreach (Collider col in colls){
            if (!collidersList.Contains(col)){
                collidersList.Add(col);
            }
        }

        tempEnemiesListToSwallow.Clear();
        tempEnemiesListToSwallow.AddRange(collidersList);
        
        foreach (Collider col in collidersList){
            StartCoroutine("SwallowEnemy",col.transform);
        }    
        
        // explosion animation last a little bit ... bandaid to get a bit more realistic feedback to the player 
        yield return new WaitForSeconds(SHRINK_TIME);


        // Fallback for enemies whose swallow animation did not reach the kill threshold. The list
        // still holds only those not removed by SwallowEnemy.
        foreach (Collider col in tempEnemiesListToSwallow){
            // Assumes every collider on the enemy layer carries an EnemyModel.
            EnemyModel em = col.GetComponent<EnemyModel>();
            if (!em.IsDead && !(em is EnemyLavaBall))
            {
                Stats_Kill_In_One++;
                GamePlayController.Handler.OnEnemyKilled(true, owner, em);
                GamePlayController.Handler.OnEnemyDeactivated(em);   
            }
        }

        // Achievements only count for the local player's black hole.
        if(owner == GamePlayController.Instance.playerController)
        {
            AchievementManager.AchBlackHoleKillsInOneCheck(Stats_Kill_In_One);
            Stats_Kill_In_One = 0;
        }

        gameObject.SetActiveRecursively(false);      
    }

    /// <summary>
    /// Swallows the enemy.
    /// </summary>
    /// <returns>The enemy.</returns>
    /// <param name="target">Enemy transform.</param>
    IEnumerator SwallowEnemy(Transform target){        

        // Lava balls are pulled in by the sweep but are never moved or killed.
        EnemyModel em = target.GetComponent<EnemyModel>();
        if (!(em is EnemyLavaBall))
        {
			// some variance to make animation more interesting
	        float rotDirection = Random.Range(-1.0f, 1.0f);        
	        // Reduces the random value to ±1, so each enemy spins one way or the other at 120
	        // degrees per second.
	        rotDirection = Mathf.Sign(rotDirection);

	        float timer = SHRINK_TIME;

	        Vector3 initialSuckPosition = target.position;
	        Vector3 initialSuckScale = target.localScale;
	        
	        while (timer > 0){
	            target.Rotate(Vector3.forward, rotDirection * 120 * Time.deltaTime);
	
	            target.position = Vector3.Lerp(xForm.position, initialSuckPosition, timer/SHRINK_TIME);
	            target.localScale = Vector3.Lerp(Vector3.zero, initialSuckScale, timer/SHRINK_TIME);
	
	            // The kill fires once the enemy is within 0.1 units or smaller than 0.1 in scale.
	            // It can fire on several frames, so IsDead guards against repeats.
	            if (Vector3.Distance(target.position, xForm.position) < 0.1f || target.localScale.y < 0.1f)
				{
	                if (!em.IsDead){
                        // Removing the enemy here keeps the fallback loop in Implode from killing
                        // it a second time.
                        tempEnemiesListToSwallow.Remove(em.collider);
	                    
	                    Stats_Kill_In_One++;
	                    GamePlayController.Handler.OnEnemyKilled(true, owner, em);
	                    GamePlayController.Handler.OnEnemyDeactivated(em);   
	                }
	            }
	            
	            timer -= Time.deltaTime;
	            yield return null;
	        }
        }
    }
}
