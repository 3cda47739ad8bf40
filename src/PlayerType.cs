using UnityEngine;
using System.Collections;

/// <summary>
/// One character of a PlayerController: its mesh, its weapon and the weapon stats of its level. A
/// plain character fires the next weapon of its pool, or starts its emitter; Bull, PumpKing,
/// SnowMan and Unicorn override the parts they do their own way.
/// </summary>
public class PlayerType : MonoBehaviour {

	/// <summary>
	/// The order is the index into PlayerController.characters and into the upgrade cards.
	/// </summary>
	public enum CharacterType { Knight, Gnome, Mage, Archer, Cyclops, NinjaKitty, Dragon, Monkey, Unicorn, Zombie, Grizzly, Bird, Frog, RainbowMan, Bull, PumpKing, Panda, Yeti, Bear, Health, PerkSlots, Unknown }

	/// <summary>
	/// Character levels 0 and 1, as the heavy arrow names them (it takes the levels above for L2).
	/// </summary>
	public enum SpecialWeaponLevel { L1, L2 }

	/// <summary>
	/// Shown while the character is the current one; its renderers take the tint colours.
	/// </summary>
	public Transform playerMesh;
	/// <summary>
	/// Parent of the character's weapons: projectiles, or one emitter that stays with the character.
	/// </summary>
	public Transform weaponProjectilesPool;
	public AudioClip shootSound;
	public AudioClip shootLoopSound;
	public AudioClip soundAppear;
	public float weaponCameraShake = 2f;

	[HideInInspector]
	public float WeaponDamage;
	[HideInInspector]
	public float WeaponSpeed;
	[HideInInspector]
	public float WeaponEmissionRate;
	[HideInInspector]
	public int STATS_KILL_COUNT;

	protected PlayerController owner;
	protected Animation anim;
	protected bool shooting;
	/// <summary>
	/// A fresh weapon is loaded.
	/// </summary>
	protected float lastShootTime = -Mathf.Infinity;
	protected BaseWeapon loadedAmmo;
	protected int characterLevel;
	protected float currWeaponReloadTime;
	protected float currWeaponRange;
	protected ObjectPool<BaseWeapon> weaponProjectiles;
	protected Transform ammoSpawnPosition;

	CharacterType playerCharacterType;
	BaseWeaponEmitter weaponEmitter;
	Renderer[] meshRenderers;

	public CharacterType PlayerCharacterType {
		get { return playerCharacterType; }
	}

	/// <summary>
	/// 0-based, as saved by the upgrade cards.
	/// </summary>
	public int CharacterLevel {
		get { return characterLevel; }
		set { characterLevel = value; }
	}

	public float WeaponReloadTime {
		get { return currWeaponReloadTime; }
		set { currWeaponReloadTime = value; }
	}

	public float WeaponRange {
		get { return currWeaponRange; }
		set { currWeaponRange = value; }
	}

	public bool IsShooting {
		get { return shooting; }
		set { shooting = value; }
	}

	public BaseWeapon LoadedAmmo {
		get { return loadedAmmo; }
	}

	public float WeaponCameraShake {
		get { return weaponCameraShake; }
	}

	public string AnimShoot {
		get { return "Shoot"; }
	}

	public virtual void Initialize(CharacterType aPlayerType, Transform aAmmoSpawnPosition, PlayerController aOwner)
	{
		playerCharacterType = aPlayerType;
		ammoSpawnPosition = aAmmoSpawnPosition;
		owner = aOwner;
		anim = GetComponentInChildren<Animation>();
		meshRenderers = playerMesh.GetComponentsInChildren<Renderer>(true);
		if (weaponProjectilesPool)
		{
			weaponProjectiles = new ObjectPool<BaseWeapon>(weaponProjectilesPool);
			// A copy of a player (the other player's, in multiplayer) fires from a copy of the player's pool.
			if (weaponProjectiles.Items.Count > 0 && weaponProjectiles[0].OwnerID && weaponProjectiles[0].OwnerID != owner)
			{
				weaponProjectilesPool = (Transform)Instantiate(weaponProjectilesPool);
				weaponProjectiles = new ObjectPool<BaseWeapon>(weaponProjectilesPool);
			}
			// Owned from the start, so each weapon loads its stats in OnEnable when it is fired.
			foreach (BaseWeapon weapon in weaponProjectiles.Items)
			{
				weapon.OwnerID = owner;
				if (weapon is BaseWeaponEmitter)
				{
					weaponEmitter = (BaseWeaponEmitter)weapon;
				}
			}
		}
		AnimationsInit();
	}

	protected virtual void AnimationsInit()
	{
		if (anim)
		{
			anim[AnimShoot].wrapMode = WrapMode.Once;
		}
	}

	/// <summary>
	/// Stats for the current level from the upgrade card's properties, in this order: damage, fire
	/// rate (shots per 10 s), range, speed, emission rate. A card may define fewer.
	/// </summary>
	public virtual void UpdateWeaponStats()
	{
		float[] values = new float[5];
		int count = GamePlayController.Instance.pauseMenuController.characterUpgradeMenus[(int)playerCharacterType].propertyValues.Length;
		for (int i = 0; i < count && i < values.Length; i++)
		{
			values[i] = GamePlayController.Instance.GetPropertyValue(playerCharacterType, i, characterLevel);
		}
		WeaponDamage = values[0];
		currWeaponReloadTime = values[1] > 0 ? 10f / values[1] : 0;
		currWeaponRange = values[2];
		WeaponSpeed = values[3];
		WeaponEmissionRate = values[4];
	}

	/// <summary>
	/// Called on every step the shoot button is held; fires once the weapon has reloaded.
	/// </summary>
	public virtual void StartShooting()
	{
		if (Time.time - lastShootTime > currWeaponReloadTime)
		{
			lastShootTime = Time.time;
			shooting = true;
			if (shootSound)
			{
				AudioUtils.PlaySoundClip(owner.CachedAudioSource, shootSound);
			}
			AnimateShoot();
			ShootAmmo();
		}
	}

	public virtual void StopShooting()
	{
		shooting = false;
		if (weaponEmitter)
		{
			weaponEmitter.StopEmitting();
		}
	}

	protected virtual void ShootAmmo()
	{
		if (weaponEmitter)
		{
			weaponEmitter.StartEmitting();
			// Flame and frost deal their damage from this test; it runs until the emitter is hidden.
			if (weaponEmitter is FlamethrowerEmitter || weaponEmitter is FrostBreath)
			{
				weaponEmitter.StopCoroutine("EnemyCollisionTest");
				weaponEmitter.StartCoroutine("EnemyCollisionTest");
			}
			return;
		}

		loadedAmmo = weaponProjectiles.GetNextObject();
		if (loadedAmmo == null)
		{
			return;
		}
		Transform ammo = loadedAmmo.transform;
		ammo.position = ammoSpawnPosition.position;
		// Flipped to the side it flies to, as the character is.
		Vector3 scale = ammo.localScale;
		scale.x = Mathf.Abs(scale.x) * owner.Direction;
		ammo.localScale = scale;
		loadedAmmo.Direction = owner.Direction;
		loadedAmmo.gameObject.SetActiveRecursively(true);

		// These weapons act on a call rather than on activation.
		if (loadedAmmo is LaserScript)
		{
			((LaserScript)loadedAmmo).PullTongueOut();
		}
		else if (loadedAmmo is GrizzlyClawTrigger)
		{
			((GrizzlyClawTrigger)loadedAmmo).Activate();
		}
		else if (loadedAmmo is PandaSlamTrigger)
		{
			((PandaSlamTrigger)loadedAmmo).Activate(currWeaponRange, WeaponDamage);
		}
		else if (loadedAmmo is NukeScript)
		{
			((NukeScript)loadedAmmo).Explode();
		}
		else if (loadedAmmo is BoomerangScript)
		{
			((BoomerangScript)loadedAmmo).SetTrailProperties(characterLevel + 1);
		}
	}

	public void AnimateShoot()
	{
		if (anim)
		{
			anim.CrossFade(AnimShoot, 0.05f);
		}
	}

	/// <summary>
	/// Characters look left at a positive x scale; PlayerController flips the scale to turn them.
	/// </summary>
	public bool LookingLeft()
	{
		return transform.localScale.x > 0;
	}

	protected IEnumerator PlayReloadSound()
	{
		yield return new WaitForSeconds(currWeaponReloadTime);
		AudioUtils.PlaySoundClip(owner.CachedAudioSource, shootLoopSound);
	}

	public virtual void ShowMesh()
	{
		playerMesh.gameObject.SetActiveRecursively(true);
		if (weaponEmitter)
		{
			weaponEmitter.gameObject.SetActiveRecursively(true);
		}
	}

	public virtual void HideMesh()
	{
		playerMesh.gameObject.SetActiveRecursively(false);
		if (weaponEmitter)
		{
			weaponEmitter.gameObject.SetActiveRecursively(false);
		}
	}

	public virtual void ChangeCharacterMaterialProperties(Color newTintColor, Color newOutlineColor)
	{
		TintMeshes(newTintColor, newOutlineColor);
	}

	public virtual void ResetCharacterMaterial()
	{
		TintMeshes(Color.white, Color.black);
	}

	void TintMeshes(Color tintColor, Color outlineColor)
	{
		foreach (Renderer meshRenderer in meshRenderers)
		{
			meshRenderer.material.color = tintColor;
			meshRenderer.material.SetColor("_OutlineColor", outlineColor);
		}
	}
}
