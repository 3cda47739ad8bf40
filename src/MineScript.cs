/*
 * Drives a mine dropped by an ObjectDrop component. On landing it either reports a fall into a
 * hole or plays landSound. An enemy entering its trigger with no wall in the way reports the blast
 * and a camera shake to the gameplay handler. The blast itself runs from StartExplosion, which
 * sends damage to enemies in range, reports the count for the local player's achievement, spawns
 * the effect and hides the mine.
 */
using UnityEngine;
using System.Collections;

public class MineScript : BaseWeapon 
{
	const float EFFECT_RADIUS_MULTIPLIER = 7.5070424f;
	
	readonly LayerMask layerMaskEnemies =	1<<PhysicsLayer.ENEMY;
	readonly LayerMask layerMaskLevel = 	1<<PhysicsLayer.LEVEL;
	ObjectDrop objectDropComponent;
	float activateCameraShake;
	
	int Stats_Kill_In_One = 0;
	public AudioClip landSound;
	public AudioClip explodeSound;
	
	public void SetPlayerController(PlayerController aPC)
	{
		owner = aPC;
	}
	
	public override void LoadWeaponProperties () 
	{
		DAMAGE = 200;
		RANGE = owner.characters[(int)PlayerType.CharacterType.Unicorn].WeaponRange;
	}
		
	void Awake()
	{
		xForm = transform;
		objectDropComponent = GetComponent<ObjectDrop>();
		objectDropComponent.onLand += OnLandOccured;
		
		if(!objectDropComponent)
		{
			DebugMuffin.LogError("Add ObjectDrop component to the mine");
		}
		activateCameraShake = 2;
		
	}

	void OnLandOccured (object sender,System.EventArgs args)
	{
		ObjectDrop tempObjDrop = (ObjectDrop)sender;	
		if(tempObjDrop.hitCollider.tag.Equals("FallOffTrigger"))
		{
			GamePlayController.Handler.OnPoopFeltInHole(this);		
		}
		else
		{
			AudioUtils.PlayClipAtPoint(landSound,xForm.position);
		}
	}
	
	public override void OnEnable()
	{
		base.OnEnable();
		objectDropComponent.enabled	 = true;
		// Both are reset on every enable, so each drop starts with ObjectDrop running and zero
		// bounce force.
		objectDropComponent.BounceForce = Vector3.zero;
	}
	
	void OnTriggerEnter(Collider col)
	{
		
		int layer = col.gameObject.layer;
		
		switch(layer)
		{
			case PhysicsLayer.ENEMY:{

				if(gameObject.active)
				{
					// The drop achievement check runs only while ObjectDrop is still enabled, and
					// only for the local player's mine.
					if(objectDropComponent.enabled)
					{
						if(owner == GamePlayController.Instance.playerController)
						{
							AchievementManager.AchDropPoopCheck();
						}
					}
					if(NotBlockedByWall(col))
					{
						GamePlayController.Handler.OnMineExploded(owner, PoolIndex);
						GamePlayController.Handler.OnPlayerShootHeavyWeapon(OwnerID, new Vector2(activateCameraShake, WeaponTable.BIG_WEAPON_CAMERA_SHAKE_TIME));
						
					}
				}
				
				break;
			}
			default: DebugMuffin.Log("shit felt through here"); break;
		}
	}
	
	bool NotBlockedByWall(Collider col)
	{
		// Only enemies to the right of the mine can skip the wall test. An enemy 2 right and 2 up
		// gives 3 > 2 and returns true, while an enemy 2 to the left gives -3 and goes to the
		// linecast.
		if(-(xForm.position.x - col.transform.position.x) * 1.5f > 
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

	public void StartExplosion()
	{
		StartCoroutine("Explode");
	}

	IEnumerator Explode()
	{
		if(explodeSound)
		{
			AudioUtils.PlayClipAtPoint(explodeSound, xForm.position);
		}
			
		// With RANGE 2 the radius is about 15.01. No wall check applies here, so each enemy
		// collider in the sphere is sent damage and counted.
		Collider[] colls = Physics.OverlapSphere(xForm.position, RANGE*EFFECT_RADIUS_MULTIPLIER , layerMaskEnemies);
		Stats_Kill_In_One = 0;
		foreach(Collider col in colls)
		{Stats_Kill_In_One ++;
			float dir = 0;
			if(col.transform.position.x < xForm.position.x)
			{
				dir = -1;
			}
			else
			{
				dir = 1;
			}
			col.SendMessage("ApplyDamage", new WeaponTable.AttackInfo(DAMAGE, owner, dir, PlayerType.CharacterType.Unicorn), SendMessageOptions.DontRequireReceiver);
		}
		if(owner == GamePlayController.Instance.playerController)
		{
			AchievementManager.AchPoopKillInOneCheck(Stats_Kill_In_One);
			Stats_Kill_In_One = 0;
		}
		
		Instantiator.Instance.SpawnParticleEffect(xForm.position+Vector3.up , Instantiator.ParticleSpawnType.UnicornPoopExplosion, RANGE);
		
		// Deactivation comes before the first yield, so the whole blast completes within the
		// StartExplosion call.
		gameObject.SetActiveRecursively(false);
		yield return null;
	}
	
}
