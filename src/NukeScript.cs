/*
 * Performs a wide blast. Explode restarts ExplodeCR, which animates the double rainbow effect if
 * present, shakes the main camera's parent, and sends damage to each enemy within
 * WeaponTable.FINAL_RADIUS_NUKE with no wall check. It then reports the count for the local
 * player's achievement and hides the object, all in one frame.
 */
using UnityEngine;
using System.Collections;

public class NukeScript : BaseWeapon {
		
	readonly LayerMask layerMaskEnemies =	1<<PhysicsLayer.ENEMY;
	public GUITexture whiteScreen;
	
	float size;
	float camShake;
	
	int Stats_Kill_In_One = 0;
	
	WeaponTable.AttackInfo attackInfo;

	Transform cam;
	
	public override void LoadWeaponProperties()
	{
		DAMAGE = 200;
		RANGE = WeaponTable.FINAL_RADIUS_NUKE;
		// This one AttackInfo is built once and reused for every victim, with only direction and
		// owner rewritten before each send.
		attackInfo = new WeaponTable.AttackInfo(DAMAGE, owner, direction, PlayerType.CharacterType.RainbowMan);
	}
	
	void Awake () {
		
		xForm = gameObject.transform;
		cam = Camera.main.transform.parent;
		camShake = 3;
	}

	public override void OnEnable()
	{
		base.OnEnable();
		// Scale x and y restart at zero on each enable; z stays 1.
		xForm.localScale = new Vector3(0,0,1);
	}

	public void Explode()
	{
		StopCoroutine("ExplodeCR");
		StartCoroutine("ExplodeCR");
	}
	
	IEnumerator ExplodeCR()
	{
		if(GamePlayController.Instance.DoubleRainbowEffect)
		{
			GamePlayController.Instance.DoubleRainbowEffect.Animate();	
		}
		cam.SendMessage("StartShaker", new Vector2(camShake, WeaponTable.NUKE_CAMERA_SHAKE_TIME), SendMessageOptions.DontRequireReceiver);

			
		Collider[] cols = Physics.OverlapSphere(xForm.position, RANGE,layerMaskEnemies);
		Stats_Kill_In_One = 0;
		foreach(Collider col in cols)
		{			
			if(col.transform.position.x < xForm.position.x)
			{
				// The weapon's own direction field is overwritten too, and it is left holding the
				// last victim's side.
				direction = -1;
			}
			else
			{
				direction = 1;
			}				
			attackInfo.direction = direction;
			attackInfo.weaponOwner = owner;
			
			Stats_Kill_In_One ++;
			col.gameObject.SendMessage("ApplyDamage", attackInfo, SendMessageOptions.DontRequireReceiver);
		}
		
		if(owner == GamePlayController.Instance.playerController)
		{
			AchievementManager.AchNukeKillInOne(Stats_Kill_In_One);
			Stats_Kill_In_One = 0;
		}
		
		gameObject.SetActiveRecursively(false);	
		yield return null;	
	}
	
}
