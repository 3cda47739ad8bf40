/*
 * Runs a tongue attack drawn by a line renderer. PullTongueOut restarts WaitForActivation, which
 * plays the long tongue clip, shows the line at full length and raycasts along it every frame
 * through two timed phases, damaging enemies. Between the phases it shakes the camera and shortens
 * the line to a nearer level wall. Afterwards it reports the hit count for the local player's
 * achievement and deactivates. HideTongue cuts the attack short.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(LineRenderer))]
public class LaserScript : BaseWeapon 
{
	const string ANIM_LONG_TONGUE_ATTACK		=  "LongTongue";
	
	int Stats_Kill_In_One = 0;
	
	/// <summary>
	/// Default length until LoadWeaponProperties writes the Frog character's range through
	/// TongueMaxLength.
	/// </summary>
	float tongueMaxLength 						= 10;
	
	float shortTongueTime;
	float longTongueTime;
	float activateCameraShake;
	
	LineRenderer lineRenderer;
	public LineRendererDummyAnimation lineRendererDummyAnimator;
    
	RaycastHit[] hits;
	RaycastHit hit;
	Animation anim;
	List <Transform> enemiesHit;
	
	readonly LayerMask layerMaskEnemies =		1<<PhysicsLayer.ENEMY;
	readonly LayerMask layerMaskEnvironment =	1<<PhysicsLayer.LEVEL;

	public override void LoadWeaponProperties()
	{
		DAMAGE = owner.characters[(int)PlayerType.CharacterType.Frog].WeaponDamage;
		
		TongueMaxLength = owner.characters[(int)PlayerType.CharacterType.Frog].WeaponRange;
	}	
	
	public float TongueMaxLength
	{
		set {tongueMaxLength = value;}
	}
	
	void Awake()
	{
		xForm = gameObject.transform;
		                		
		enemiesHit = new List <Transform>();
		
		if(!lineRendererDummyAnimator)
		{
			lineRendererDummyAnimator = GetComponent<LineRendererDummyAnimation>();
		}
		if(!lineRendererDummyAnimator)
		{
			DebugMuffin.LogError("lineRendererDummyAnimator not found for frog tongue");
		}
		shortTongueTime = 11f/15f;//0.73333335f;
		longTongueTime = 5f/15f;//0.33333334f;
		activateCameraShake = 1;
		
		anim = animation;
		
	}	
	
	void SetAnimationWrapModes()
	{
		if(anim)
		{
			anim[ANIM_LONG_TONGUE_ATTACK].wrapMode		= WrapMode.Once;
		}
	}
	
	void CrossFadeAnim(string animationName, float crossFadeTime)
	{
		anim[animationName].time 	= 0;
		anim.CrossFade(animationName, 	crossFadeTime);	
	}
	
	public void PullTongueOut()
	{
		
		// Coroutines can't start on an inactive object, so the caller must activate the tongue
		// before pulling it out.
		if(gameObject.active)
		{
			StopCoroutine("WaitForActivation");
			StartCoroutine("WaitForActivation");
		}
		else
		{
			DebugMuffin.LogError("can't pull tongue out, because the tongue gameobject is inactive");
		}
	}
	
	public void HideTongue()
	{
		StopCoroutine("WaitForActivation");
		
		if(lineRendererDummyAnimator)
		{
			lineRendererDummyAnimator.HideLine();
		}
		gameObject.SetActiveRecursively(false);
	}
	
	public IEnumerator WaitForActivation()
	{
		Stats_Kill_In_One = 0;
		SetAnimationWrapModes();
		enemiesHit.Clear();
	
		anim[ANIM_LONG_TONGUE_ATTACK].time = 0;
		anim.Play(ANIM_LONG_TONGUE_ATTACK);
		yield return null;
		
		lineRendererDummyAnimator.ShowLine(tongueMaxLength);
		
		// The first phase lasts 11/15 s. Both phases end early if the owner dies, and then no
		// shake, clamping or achievement check follows.
		float timer = shortTongueTime;
		while(timer > 0 && owner.Alive)
		{      
			CheckEnemiesWithLaserRaycast(lineRendererDummyAnimator.StartPointPosition, 
										 lineRendererDummyAnimator.EndPointPosition - lineRendererDummyAnimator.StartPointPosition,
										 Mathf.Abs(lineRendererDummyAnimator.StartPointPosition.x - lineRendererDummyAnimator.EndPointPosition.x));
			timer -= Time.deltaTime;
			yield return null;
		}

		if(owner.Alive)
		{
			GamePlayController.Handler.OnPlayerShootHeavyWeapon(OwnerID, new Vector2(activateCameraShake, WeaponTable.BIG_WEAPON_CAMERA_SHAKE_TIME));
	
			// The wall check casts only horizontally, toward the side the tongue points, up to 100
			// units. A wall at 6 with tongueMaxLength 10 clamps the line to 6, while a wall at 12
			// leaves it alone.
			if(Physics.Raycast(lineRendererDummyAnimator.StartPointPosition, 
								(lineRendererDummyAnimator.EndPointPosition.x - lineRendererDummyAnimator.StartPointPosition.x)*Vector3.right, 
								out hit, 100, layerMaskEnvironment))
			{
				if(hit.distance < tongueMaxLength)
				{
				
					lineRendererDummyAnimator.LimitLineLength(hit.distance);
				}
			}
			timer = longTongueTime;
			// Clearing the list lets enemies hit in the first phase be hit again during the 5/15 s
			// second phase, and each such enemy counts again in Stats_Kill_In_One.
			enemiesHit.Clear();
			while(timer > 0 && owner.Alive)
			{      
				CheckEnemiesWithLaserRaycast(lineRendererDummyAnimator.StartPointPosition, 
											 lineRendererDummyAnimator.EndPointPosition - lineRendererDummyAnimator.StartPointPosition,
											 Mathf.Abs(lineRendererDummyAnimator.StartPointPosition.x - lineRendererDummyAnimator.EndPointPosition.x));
				timer -= Time.deltaTime;
				yield return null;
			}
			
			lineRendererDummyAnimator.HideLine();
			if(owner == GamePlayController.Instance.playerController)
			{
				AchievementManager.AchTongueKillInOneCheck(Stats_Kill_In_One);
				Stats_Kill_In_One = 0;
			}
			
		}
		gameObject.SetActiveRecursively(false);
	
	}
	
	void CheckEnemiesWithLaserRaycast(Vector3 startPoz, Vector3 dir, float length)
	{
		if(length > 0)
		{       
			Debug.DrawLine(startPoz, startPoz + dir, Color.red);
			// Ray length is the horizontal gap between the line's ends, which equals the line
			// length only when both ends share the same y.
			hits = Physics.RaycastAll(startPoz,dir, length, layerMaskEnemies);
			if(hits != null)
			{
				foreach(RaycastHit someHit in hits)
				{
					if(!enemiesHit.Contains(someHit.transform))
					{Stats_Kill_In_One ++;
						// The direction passed is dir.x, the signed horizontal span, not just -1
						// or 1.
						someHit.transform.SendMessage("ApplyDamage", new WeaponTable.AttackInfo(DAMAGE, owner, dir.x, PlayerType.CharacterType.Frog), SendMessageOptions.DontRequireReceiver);
						enemiesHit.Add(someHit.transform);
					}
				}
			}
		}
	}
}
