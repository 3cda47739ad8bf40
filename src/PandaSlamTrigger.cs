/*
 * Handles two slam attacks. AirCasting, run by ActivateAirCollisionCheck, casts two short downward
 * rays half a unit either side of the trigger each frame until it is stopped. Activate sets DAMAGE
 * and runs DeactivateTrigger, which hits enemies within one unit at full damage. For 0.2 seconds
 * after that it casts rays left and right over range, pushing back and damaging each new enemy
 * less the farther it is.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PandaSlamTrigger : BaseWeapon 
{
	List <Collider> enemiesHit;
	
	readonly LayerMask layerMaskEnemies =	1<<PhysicsLayer.ENEMY;
	readonly LayerMask layerMaskLevel = 	1<<PhysicsLayer.LEVEL;
	
	public override void LoadWeaponProperties () 
	{
	}
	
	public void SetPlayerController(PlayerController aPC)
	{
		owner = aPC;
	}
	
	void Awake()
	{
		enemiesHit = new List <Collider>();
		xForm = transform;
	}
	
	public void Activate(Vector3 newPosition, float range, float damage)
	{
		xForm.position = newPosition;
		Activate(range, damage);
	}
	
	public void ActivateAirCollisionCheck(bool activate, float damage)
	{
		if(activate)
		{
			DAMAGE = damage;
			gameObject.SetActiveRecursively(true);
			StopCoroutine("AirCasting");
			StartCoroutine("AirCasting");
		}
		else
		{
			StopCoroutine("AirCasting");
		}
	}
	
		/// <summary>
		/// This overload keeps whatever DAMAGE was last set.
		/// </summary>
		public void ActivateAirCollisionCheck(bool activate)
	{
		if(activate)
		{
			gameObject.SetActiveRecursively(true);
			StopCoroutine("AirCasting");
			StartCoroutine("AirCasting");
		}
		else
		{
			StopCoroutine("AirCasting");
		}
	}
	
	public void Activate(float range, float damage)
	{
		DAMAGE = damage;
		gameObject.SetActiveRecursively(true);
		enemiesHit.Clear();
		StopCoroutine("DeactivateTrigger");
		StartCoroutine("DeactivateTrigger", range);
	}
	
	IEnumerator AirCasting()
	{
		while(true)
		{
			RaycastHit hit;
			Physics.Raycast(xForm.position - Vector3.right * 0.5f, 
							Vector3.down, 
							out hit, 
							1, 
							layerMaskEnemies);
			
			// No hit list is kept here, so an enemy under a ray is damaged every frame, with
			// direction 0.
			if(hit.transform && owner.Alive)
			{
				hit.transform.SendMessage("ApplyDamage", new WeaponTable.AttackInfo(DAMAGE, owner, 0, PlayerType.CharacterType.Panda), SendMessageOptions.DontRequireReceiver);
			}
			Physics.Raycast(xForm.position + Vector3.right * 0.5f, 
							Vector3.down, 
							out hit, 
							1, 
							layerMaskEnemies);
			
			if(hit.transform && owner.Alive)
			{
				hit.transform.SendMessage("ApplyDamage", new WeaponTable.AttackInfo(DAMAGE, owner, 0, PlayerType.CharacterType.Panda), SendMessageOptions.DontRequireReceiver);
			}
			
			yield return null;
		}
	}
	
	IEnumerator DeactivateTrigger(float range)
	{
		// A fresh list replaces the one Activate cleared, so hits from an earlier slam never block
		// this one.
		enemiesHit = new List <Collider>();
		
		Collider[] cols = Physics.OverlapSphere(xForm.position, 1, layerMaskEnemies);
		{
			foreach(Collider col in cols)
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
					EnemyModel victim = col.transform.GetComponent<EnemyModel>();
					// A collider is recorded even when it lacks a live EnemyModel or the owner is
					// dead, so it is skipped for the rest of this slam.
					if(victim && !victim.isDead && owner.Alive)
					{	
						// The pushback vector pairs a fixed 50 with the ±1 side.
						victim.ForcePushback(new Vector2(50,dir));
						victim.ApplyDamage(new WeaponTable.AttackInfo(DAMAGE, owner, dir, PlayerType.CharacterType.Panda));
					}
				}
			}
		}	
		
		float timer = 0.2f;
		while(timer > 0)
		{
			RaycastHit[] hitsL = Physics.RaycastAll(
				xForm.position,
				Vector3.left,
				range,
				layerMaskEnemies);
			
			RaycastHit[] hitsR = Physics.RaycastAll(
				xForm.position,
				Vector3.right,
				range,
				layerMaskEnemies);
				
			Debug.DrawLine(xForm.position, xForm.position + Vector3.left * range);
			Debug.DrawLine(xForm.position, xForm.position + Vector3.right * range);
			
			// Right-hand hits are handled before left-hand ones; an enemy caught by both ray sets
			// is hit only once.
			foreach(RaycastHit hit in hitsR)
			{
				
				if(!enemiesHit.Contains(hit.collider) && NotBlockedByWall(hit.collider))
				{
					float dir =0;
					if(hit.collider.transform.position.x < xForm.position.x)
					{
						dir = -1;
					}
					else
					{
						dir = 1;
					}		
							
					enemiesHit.Add(hit.collider);
					EnemyModel victim = hit.transform.GetComponent<EnemyModel>();
					if(victim && !victim.isDead  && owner.Alive)
					{	
						victim.ForcePushback(new Vector2(50,dir));
						// Ray hits on either side fall off with distance: at range 4 and distance
						// 1, 75% of DAMAGE is dealt.
						victim.ApplyDamage(new WeaponTable.AttackInfo(DAMAGE * (range - hit.distance)/range, owner, dir, PlayerType.CharacterType.Panda));
					}
				}
			}
			
			foreach(RaycastHit hit in hitsL)
			{
				if(!enemiesHit.Contains(hit.collider) && NotBlockedByWall(hit.collider))
				{
					float dir =0;
					if(hit.collider.transform.position.x < xForm.position.x)
					{
						dir = -1;
					}
					else
					{
						dir = 1;
					}		
							
					enemiesHit.Add(hit.collider);
					EnemyModel victim = hit.transform.GetComponent<EnemyModel>();
					if(victim && !victim.isDead && owner.Alive)
					{	
						victim.ForcePushback(new Vector2(50,dir));
						// hit.distance is measured from the trigger, so an enemy at the very end
						// of range takes almost nothing.
						victim.ApplyDamage(new WeaponTable.AttackInfo(DAMAGE * (range - hit.distance)/range, owner, dir, PlayerType.CharacterType.Panda));
					}
				}
			}
			
			timer -= Time.deltaTime;		
			yield return null;
		}
	
		gameObject.SetActiveRecursively(false);
	}
	
	bool NotBlockedByWall(Collider col)
	{
		// Unlike the other triggers, every target here goes through the linecast, and any level
		// collider on the line blocks it.
		if(Physics.Linecast(xForm.position, col.transform.position, layerMaskLevel))
		{
			return false;
		}
		return true;
	}
}
