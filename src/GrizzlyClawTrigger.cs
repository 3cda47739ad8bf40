/*
 * Sends a one-time damage pulse to enemies around a point. Activate moves and enables the object,
 * then restarts DeactivateTrigger, which for half a second polls a sphere the size of the
 * collider. Each enemy gets at most one hit per activation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GrizzlyClawTrigger : BaseWeapon 
{
	
	float triggerRadius;
	readonly LayerMask layerMaskEnemies =	1<<PhysicsLayer.ENEMY;
	readonly LayerMask layerMaskLevel = 	1<<PhysicsLayer.LEVEL;
	List <Collider> enemiesHit;
	
	public override void LoadWeaponProperties () 
	{
		DAMAGE = 50;
	}
	
	public void SetPlayerController(PlayerController aPC)
	{
		owner = aPC;
	}
	
	void Awake()
	{
		enemiesHit = new List <Collider>();
		xForm = transform;
		triggerRadius = ((SphereCollider)collider).radius;
		collider.enabled = false;		
	}
	
	public void Activate(Vector3 newPosition)
	{
		xForm.position = newPosition;
		Activate();
	}
	
	public void Activate()
	{
		gameObject.SetActiveRecursively(true);
		enemiesHit.Clear();
		// Stopping first means a second Activate within the half second restarts the full timer
		// instead of running two polls.
		StopCoroutine("DeactivateTrigger");
		StartCoroutine("DeactivateTrigger");
	}
	
	IEnumerator DeactivateTrigger()
	{
		float timer = 0.5f;
		
		while(timer > 0)
		{
			Collider[] colls = Physics.OverlapSphere(xForm.position, triggerRadius, layerMaskEnemies);
			
			foreach(Collider col in colls)
			{
				if(!enemiesHit.Contains(col) && NotBlockedByWall(col))
				{
					float dir = 0;
					if(col.transform.position.x < xForm.position.x)
					{
						dir = -1;
					}
					else
					{
						dir = 1;
					}		
							
					enemiesHit.Add(col);
					col.SendMessage("ApplyDamage", new WeaponTable.AttackInfo(DAMAGE, owner, dir, PlayerType.CharacterType.Panda), SendMessageOptions.DontRequireReceiver);
				}
			}
			timer -= Time.deltaTime;		
			yield return null;
		}
	
		gameObject.SetActiveRecursively(false);
	}
	
	bool NotBlockedByWall(Collider col)
	{
		// Mostly horizontal targets skip the wall test: with dx 2 and dy 2, 3 > 2 returns true;
		// with dx 1 and dy 2, 1.5 < 2 falls through to a linecast against the level layer.
		if(Mathf.Abs(xForm.position.x - col.transform.position.x) * 1.5f > 
			Mathf.Abs(xForm.position.y - col.transform.position.y))
		{
			return true;
		}		
		
		if(Physics.Linecast(xForm.position, col.transform.position, layerMaskLevel))
		{
			return false;
		}
		return true;
	}
}
