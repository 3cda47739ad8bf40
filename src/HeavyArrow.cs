/*
 * Moves an arrow along the x axis while enabled. Each enemy it enters is sent damage while it
 * keeps flying, and touching level geometry stops and hides it.
 */
using UnityEngine;

public class HeavyArrow : BaseWeapon 
{
	bool moving = false;
	public AudioClip hitSound;
	// Use this for initialization
	void Awake () 
	{
		xForm = transform;
	}

	public override void LoadWeaponProperties ()
	{
		// Levels above L2 hurt as L2 does.
		switch((PlayerType.SpecialWeaponLevel)Mathf.Min(owner.characters[(int)PlayerType.CharacterType.Bear].CharacterLevel, (int)PlayerType.SpecialWeaponLevel.L2))
		{
			// L1 deals 1.5 times and L2 twice the Bear character's weapon damage; a level that
			// maps to neither case leaves DAMAGE unchanged.
			case PlayerType.SpecialWeaponLevel.L1:	DAMAGE = owner.characters[(int)PlayerType.CharacterType.Bear].WeaponDamage * 1.5f;
				break;
			
			case PlayerType.SpecialWeaponLevel.L2:	DAMAGE = owner.characters[(int)PlayerType.CharacterType.Bear].WeaponDamage * 2f;
				break;
		}
		
		SPEED = owner.characters[(int)PlayerType.CharacterType.Bear].WeaponSpeed;		
	}		
	
	public void UpdateWeaponLevel(int level)
	{
	}

	void FixedUpdate()
	{
		if(moving)
		{
			// direction sets the sign, so -1 moves left at SPEED units per second.
			xForm.position += direction * Vector3.right * SPEED * Time.deltaTime;
		}
	}
	
	void OnTriggerEnter(Collider col)
	{
		switch(col.gameObject.layer){

			case PhysicsLayer.ENEMY:	col.gameObject.SendMessage("ApplyDamage", new WeaponTable.AttackInfo(DAMAGE, owner, direction, PlayerType.CharacterType.Bear), SendMessageOptions.DontRequireReceiver);
										if(hitSound) AudioUtils.PlayClipAtPoint(hitSound,xForm.position);
				break;
			
			case PhysicsLayer.LEVEL:	moving = false;
										gameObject.SetActiveRecursively(false);
				break;
		
			default: break;
		}
	
	}

	public override void OnEnable () 
	{
		base.OnEnable();
		moving = true;
	}
}
