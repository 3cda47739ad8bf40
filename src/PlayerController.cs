using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The player, on layer 10. InputController writes movementVector, jumpStartButton and ShootButton;
/// the player runs and jumps with its CharacterController and shoots with its current character.
/// The game modes spawn and kill it through Alive, keep its lives and switch its character.
/// </summary>
public class PlayerController : MonoBehaviour {

	const float BULL_CHARGE_SPEED_FACTOR = 2f;
	const float BULL_SLOWDOWN_TIME = 0.3f;
	const float HIT_BACK_SPEED = 12f;
	const float HIT_BACK_TIME = 0.3f;
	/// <summary>
	/// A recoil is this share of a hit back.
	/// </summary>
	const float RECOIL_FACTOR = 0.3f;

	/// <summary>
	/// One per CharacterType, in its order.
	/// </summary>
	public PlayerType[] characters;
	/// <summary>
	/// A child in front of the player; it is kept on the side the player faces.
	/// </summary>
	public Transform ammoSpawnPosition;
	public TrailRenderer speedTrail;
	/// <summary>
	/// The layer the player-only camera of the Bull's rage effect draws.
	/// </summary>
	public int playerOnlyLayer = 12;
	public float speed = 6f;
	public float jumpSpeed = 12f;
	public float gravity = 30f;

	/// <summary>
	/// x: -1, 0 or 1 to run; y: 1 while jump is held.
	/// </summary>
	public Vector2 movementVector;
	/// <summary>
	/// Set on the press of jump; the jump takes it once the player stands.
	/// </summary>
	public bool jumpStartButton;
	public bool shootButton;
	public bool controllable = true;
	/// <summary>
	/// By perk index; perk 3 is the slow-down.
	/// </summary>
	public bool[] ActivePerk = new bool[6];
	public List<PlayerType.CharacterType> unlockedCharacters = new List<PlayerType.CharacterType>();

	Transform xForm;
	CharacterController characterController;
	AudioSource cachedAudioSource;
	PlayerType currentPlayerType;
	bool alive;
	bool bullCharging;
	float bullSpeedFactor = 1;
	float direction = 1;
	float verticalSpeed;
	float pushSpeed;
	float currentXMovement;

	public int PlayerID { get; set; }
	public int PrestigeModeLevel { get; set; }
	public int ExtraLifesAvailable { get; set; }

	public Transform XForm {
		get { return xForm; }
	}

	public AudioSource CachedAudioSource {
		get { return cachedAudioSource; }
	}

	public PlayerType CurrentPlayerType {
		get { return currentPlayerType; }
	}

	/// <summary>
	/// The side the player faces, -1 or 1.
	/// </summary>
	public float Direction {
		get { return direction; }
	}

	/// <summary>
	/// The run input; the Bull's charge sets it while input is locked out.
	/// </summary>
	public float MovementDirection {
		get { return movementVector.x; }
		set { movementVector.x = value; }
	}

	/// <summary>
	/// Horizontal speed of the last step, in units per second.
	/// </summary>
	public float CurrentXMovementDirection {
		get { return currentXMovement; }
	}

	/// <summary>
	/// While charging the Bull runs at double speed and ignores the run input.
	/// </summary>
	public bool BullCharging {
		get { return bullCharging; }
		set {
			bullCharging = value;
			bullSpeedFactor = value ? BULL_CHARGE_SPEED_FACTOR : 1;
		}
	}

	/// <summary>
	/// Set on every step from input: held shoots the current character, the release stops it.
	/// </summary>
	public bool ShootButton {
		set {
			bool shoot = value && controllable;
			if (shoot)
			{
				currentPlayerType.StartShooting();
			}
			else if (shootButton)
			{
				currentPlayerType.StopShooting();
			}
			shootButton = shoot;
		}
	}

	/// <summary>
	/// A live player shows its character and moves; a dead one stops shooting and hides, and neither
	/// blocks nor is hit until it respawns.
	/// </summary>
	public bool Alive {
		get { return alive; }
		set {
			alive = value;
			verticalSpeed = 0;
			characterController.enabled = alive;
			if (alive)
			{
				currentPlayerType.ShowMesh();
			}
			else
			{
				ShootButton = false;
				currentPlayerType.HideMesh();
			}
		}
	}

	void Awake()
	{
		xForm = transform;
		characterController = GetComponent<CharacterController>();
		cachedAudioSource = audio;
		for (int i = 0; i < characters.Length; i++)
		{
			characters[i].Initialize((PlayerType.CharacterType)i, ammoSpawnPosition, this);
			characters[i].HideMesh();
		}
		currentPlayerType = characters[0];
		Face(direction);
	}

	void FixedUpdate()
	{
		if (!alive)
		{
			return;
		}
		float x = controllable ? movementVector.x : 0;
		if (x != 0)
		{
			Face(Mathf.Sign(x));
		}
		if (characterController.isGrounded)
		{
			verticalSpeed = 0;
			if (jumpStartButton && controllable)
			{
				verticalSpeed = jumpSpeed;
				jumpStartButton = false;
			}
		}
		verticalSpeed -= gravity * Time.deltaTime;
		currentXMovement = x * speed * bullSpeedFactor + pushSpeed;
		characterController.Move(new Vector3(currentXMovement, verticalSpeed, 0) * Time.deltaTime);
	}

	/// <summary>
	/// Turns the character (models look left at a positive x scale) and the ammo spawn point.
	/// </summary>
	void Face(float newDirection)
	{
		direction = newDirection;
		Vector3 scale = currentPlayerType.transform.localScale;
		scale.x = -newDirection * Mathf.Abs(scale.x);
		currentPlayerType.transform.localScale = scale;
		Vector3 muzzle = ammoSpawnPosition.localPosition;
		muzzle.x = newDirection * Mathf.Abs(muzzle.x);
		ammoSpawnPosition.localPosition = muzzle;
	}

	public void ChangeWeaponLocal(PlayerType.CharacterType newCharacter)
	{
		PlayerType next = characters[(int)newCharacter];
		// The rage ends by switching back to this one.
		if (next is Bull)
		{
			((Bull)next).PreviousPlayerCharacterType = currentPlayerType.PlayerCharacterType;
		}
		currentPlayerType.StopShooting();
		currentPlayerType.HideMesh();
		currentPlayerType = next;
		Face(direction);
		if (alive)
		{
			currentPlayerType.ShowMesh();
		}
	}

	/// <summary>
	/// Reads each character's saved level and its stats for that level.
	/// </summary>
	public void UpdateCharacterLevelsLocal()
	{
		foreach (PlayerType character in characters)
		{
			character.CharacterLevel = GamePlayController.Instance.GetCharacterLevel(character.PlayerCharacterType);
			character.UpdateWeaponStats();
		}
	}

	public void ApplyWeaponRecoil()
	{
		StopCoroutine("HitBack");
		StartCoroutine("HitBack", -direction * RECOIL_FACTOR);
	}

	/// <summary>
	/// Pushes the player toward side (its sign; its size scales the push), fading out.
	/// </summary>
	IEnumerator HitBack(float side)
	{
		float timer = HIT_BACK_TIME;
		while (timer > 0)
		{
			pushSpeed = side * HIT_BACK_SPEED * timer / HIT_BACK_TIME;
			timer -= Time.deltaTime;
			yield return null;
		}
		pushSpeed = 0;
	}

	/// <summary>
	/// Brings the Bull's speed to the charge (true) or back to normal (false), which ends the charge.
	/// </summary>
	IEnumerator AccelerateBull(bool accelerate)
	{
		float target = accelerate ? BULL_CHARGE_SPEED_FACTOR : 1;
		while (bullSpeedFactor != target)
		{
			bullSpeedFactor = Mathf.MoveTowards(bullSpeedFactor, target, Time.deltaTime * (BULL_CHARGE_SPEED_FACTOR - 1) / BULL_SLOWDOWN_TIME);
			yield return null;
		}
		if (!accelerate)
		{
			BullCharging = false;
			SetPlayerSpeedTrailEnabled(false);
		}
	}

	public void SetPlayerSpeedTrailEnabled(bool trailEnabled)
	{
		speedTrail.enabled = trailEnabled;
	}

	public void EnterBullJapaneseEffect()
	{
		SetCharacterLayer(playerOnlyLayer);
	}

	public void ExitBullJapaneseEffect()
	{
		SetCharacterLayer(gameObject.layer);
	}

	void SetCharacterLayer(int layer)
	{
		foreach (Transform part in currentPlayerType.GetComponentsInChildren<Transform>(true))
		{
			part.gameObject.layer = layer;
		}
	}
}
