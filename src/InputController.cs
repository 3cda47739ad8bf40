/*
 * Turns touches on on-screen buttons, keyboard keys, joystick axes and two external controller
 * sources into a small set of shared button flags, then applies those flags to a PlayerController.
 * The input readers write the pressing/holding flags and zoomDistance, and can raise the pause and
 * perk events. FixedUpdate passes this object to ConditionalCompile.UpdateGamePlayInput and then
 * calls HandleInput, which turns the flags into movement, jump, shooting and camera zoom. Update
 * copies the same flags onto the highlight renderers. Touch hit-testing needs InitUI or
 * InitUIControlsBounds to have run first, and PlayerControllerRef must be set before HandleInput
 * can run.
 */
using UnityEngine;

public class InputController : MonoBehaviour {
	/// <summary>
	/// InitUI picks the entry: index 0 by default, 1 when ConditionalCompile.IsTablet is set, and 2
	/// when the stored preference is set, so the array needs at least as many entries as the
	/// highest index in use.
	/// </summary>
	public MainGUILayout[] mainGUILayouts;
	
	public Transform buttonAttack;
	public Transform buttonJump;
	public Transform buttonLeft;
	public Transform buttonRight;
	public Transform buttonPause;
	public Transform buttonPerk;

	public MeshRenderer buttonAttackHighlight;
	public MeshRenderer buttonJumpHighlight;
	public MeshRenderer buttonRightHighlight;
	public MeshRenderer buttonLeftHighlight;
	public Transform rageMeter;
	public Transform topLeftUI;
	
	PlayerController playerController;
	/// <summary>
	/// Screen-space hit areas for touches, filled by InitUIControlsBounds. Until then they are
	/// empty Rects, so no touch matches them.
	/// </summary>
	Rect boundsAttack;
	Rect boundsJump;
	Rect boundsLeft;
	Rect boundsRight;
	Rect boundsPause;
	Rect boundsPerk;
	Rect boundsZoom;
	
	Touch touch;
	Touch touch1;
	Touch touch2;
	
	Vector2 touchPosition;
	/// <summary>
	/// Pinch amount from the last ReadTouchInput call, which is the only method that writes it.
	/// HandleInput zooms only when it is non-zero.
	/// </summary>
	float zoomDistance;
	bool pressingLeftButton;
	bool pressingRightButton;
	bool holdingJumpButton;
	bool pressingAttackButton;
	/// <summary>
	/// Remembers whether jump was held on the previous step, so HandleInput can tell a new press
	/// from a held button.
	/// </summary>
	bool previouslyHoldingJumpButton;

	public float pinchZoomMoveFactor = 0.05f; // Magic number, I just found this is nice for my devices
	
	bool pressingZoomInButton;
	bool pressingZoomOutButton;
	
	/// <summary>
	/// Set only by SetPerkButtonActive. ReadTouchInput fires the perk event from a touch only while
	/// this is true.
	/// </summary>
	bool perkButtonActive;
	
	int buttonIDJump = -1;
	
	/// <summary>
	/// Every reader raises these events with a null sender and null arguments.
	/// </summary>
	public event System.EventHandler onPauseButtonPressed;
	public event System.EventHandler onPerkButtonPressed;
	
	/// <summary>
	/// Highlights start hidden. Update shows them again whenever their flag is set.
	/// </summary>
	void Awake() {
		if (buttonAttackHighlight != null) {
			buttonAttackHighlight.enabled = false;
		}
		if (buttonJumpHighlight != null) {
			buttonJumpHighlight.enabled = false;
		}
		if (buttonRightHighlight != null) {
			buttonRightHighlight.enabled = false;
		}
		if (buttonLeftHighlight != null) {
			buttonLeftHighlight.enabled = false;
		}
		
		// This is a static field shared with InputPoller, so the stored preference also controls
		// whether a joystick push counts as jump there.
		InputPoller.jumpWithJoystickUp = PrefsWriter.GetValue<bool>("JoystickUpJumps", false);		

	}
	
	/// <summary>
	/// Each button collider is turned into a screen rectangle by InputManager.TranslateButtonPoz
	/// with the main camera. The buttons must already be in their final layout positions when this
	/// runs.
	/// </summary>
	public void InitUIControlsBounds() {
		Camera cam = Camera.main;
		
		boundsAttack = InputManager.TranslateButtonPoz(buttonAttack.collider, cam);
		boundsJump = InputManager.TranslateButtonPoz(buttonJump.collider, cam);
		boundsLeft = InputManager.TranslateButtonPoz(buttonLeft.collider, cam);
		boundsRight = InputManager.TranslateButtonPoz(buttonRight.collider, cam);
		boundsPause = InputManager.TranslateButtonPoz(buttonPause.collider, cam);
		boundsPerk = InputManager.TranslateButtonPoz(buttonPerk.collider, cam);
		
		// Takes the lowest top edge of the four gameplay buttons. For example, tops of 200, 220,
		// 180 and 210 give 180. With the pause button at x 900 and a screen height of 1080, the
		// pinch area becomes Rect(0, 180, 900, 900): from that height up to the screen top, and
		// left of the pause button.
		float boundsZoomY = Mathf.Min(boundsLeft.y + boundsLeft.height, boundsRight.y + boundsRight.height, 
			boundsAttack.y + boundsAttack.height, boundsJump.y + boundsJump.height);
		
		boundsZoom = new Rect(0, 
							boundsZoomY,
							boundsPause.x,
							Screen.height - boundsZoomY);
	}
	
	/// <summary>
	/// Copies position, scale and BoxCollider centre and size from the chosen layout. Each button's
	/// collider must be a BoxCollider for the casts to give a usable object.
	/// </summary>
	void InitUILayout(int layoutNumber) {
		// Ye yuck, but what can you do.
		// But hey I updated it slightly
		
		buttonLeft.localPosition = mainGUILayouts[layoutNumber].ArrowLeftLocalPosition;
		buttonLeft.localScale = mainGUILayouts[layoutNumber].ArrowLeftLocalScale;
		(buttonLeft.collider as BoxCollider).center = mainGUILayouts[layoutNumber].ArrowLeftColliderCenter;
		(buttonLeft.collider as BoxCollider).size = mainGUILayouts[layoutNumber].ArrowLeftColliderSize;
		
		
		buttonRight.localPosition = mainGUILayouts[layoutNumber].ArrowRightLocalPosition;
		buttonRight.localScale = mainGUILayouts[layoutNumber].ArrowRightLocalScale;
		(buttonRight.collider as BoxCollider).center = mainGUILayouts[layoutNumber].ArrowRightColliderCenter;
		(buttonRight.collider as BoxCollider).size = mainGUILayouts[layoutNumber].ArrowRightColliderSize;

		buttonAttack.localPosition = mainGUILayouts[layoutNumber].AttackButtonLocalPosition;
		buttonAttack.localScale = mainGUILayouts[layoutNumber].AttackButtonLocalScale;
		(buttonAttack.collider as BoxCollider).center = mainGUILayouts[layoutNumber].AttackButtonColliderCenter;
		(buttonAttack.collider as BoxCollider).size = mainGUILayouts[layoutNumber].AttackButtonColliderSize;

		buttonJump.localPosition = mainGUILayouts[layoutNumber].JumpButtonLocalPosition;
		buttonJump.localScale = mainGUILayouts[layoutNumber].JumpButtonLocalScale;
		(buttonJump.collider as BoxCollider).center = mainGUILayouts[layoutNumber].JumpButtonColliderCenter;
		(buttonJump.collider as BoxCollider).size = mainGUILayouts[layoutNumber].JumpButtonColliderSize;
		
		buttonPerk.localPosition = mainGUILayouts[layoutNumber].PerkButtonLocalPosition;
		buttonPerk.localScale = mainGUILayouts[layoutNumber].PerkButtonLocalScale;
		(buttonPerk.collider as BoxCollider).center = mainGUILayouts[layoutNumber].PerkButtonColliderCenter;
		(buttonPerk.collider as BoxCollider).size = mainGUILayouts[layoutNumber].PerkButtonColliderSize;

		buttonPause.transform.localPosition = mainGUILayouts[layoutNumber].PauseButtonLocalPosition;
		buttonPause.transform.localScale = mainGUILayouts[layoutNumber].PauseButtonLocalScale;
		(buttonPause.collider as BoxCollider).center = mainGUILayouts[layoutNumber].PauseButtonColliderCenter;
		(buttonPause.collider as BoxCollider).size = mainGUILayouts[layoutNumber].PauseButtonColliderSize;
		
		topLeftUI.localScale = mainGUILayouts[layoutNumber].TopLeftUILocalScale;
		rageMeter.localPosition = mainGUILayouts[layoutNumber].RageMeterLocalPosition;
		rageMeter.localScale = mainGUILayouts[layoutNumber].RageMeterLocalScale;
		
		// The hit rectangles come from the colliders just changed, so they are rebuilt last.
		InitUIControlsBounds();
	}

	public void InitUI() {
		if (PrefsWriter.GetValue<bool>("rebel at device", false)) {
			InitUILayout(2);
		}
		else if (ConditionalCompile.IsTablet) {
			InitUILayout(1);
		}
		else {
			InitUILayout(0);
		}
	}

	/// <summary>
	/// Write-only. FixedUpdate and Update test the reference before using it, so no gameplay input
	/// is applied until it is set.
	/// </summary>
	public PlayerController PlayerControllerRef {
		set {
			playerController = value;
		}
	}
	
	/// <summary>
	/// Runs once per physics step, so movement and jump changes line up with physics.
	/// </summary>
	void FixedUpdate() {
		if (playerController) {
			if (playerController.Alive) {
				// Do any platform specific reads from input controls
				DebugMuffin.LogBari( "1" );
				ConditionalCompile.UpdateGamePlayInput(this);
				HandleInput();
			}
			else {
				// When the player is not alive, the jump memory is cleared, so a jump still held
				// after revival counts as a fresh press.
				previouslyHoldingJumpButton = false;
			}
		}
		else {
			// Keep the button states updated, even when not playing the game
			DebugMuffin.LogBari( "2" );
			InputPoller.UpdateMogaState();
		}
	}
	
	/// <summary>
	/// Overwrites every movement and zoom flag on each call. It returns true if any listed key or
	/// joystick button is held, or if pause or perk was pressed this frame.
	/// </summary>
	public bool ReadKeysInput() {
		// Use keyboard movement only if a key is pressed
		bool retVal = false;
		if (Input.GetKey(KeyCode.LeftArrow)) {
			pressingLeftButton = true;
			retVal = true;
		}
		else {
			pressingLeftButton = false;
		}
		
		if (Input.GetKey(KeyCode.RightArrow)) {
			pressingRightButton = true;
			retVal = true;
		}
		else {
			pressingRightButton = false;
		}
		
		if (Input.GetKey(KeyCode.Z) || Input.GetKey("joystick button 1")) {
			pressingAttackButton = true;
			retVal = true;
		}
		else {
			pressingAttackButton = false;
		}

		if (Input.GetKey(KeyCode.V) || Input.GetKey(KeyCode.LeftShift)) {
			pressingZoomInButton = true;
			retVal = true;
		}
		else {
			pressingZoomInButton = false;
		}

		if (Input.GetKey(KeyCode.C) || Input.GetKey(KeyCode.RightShift)) {
			pressingZoomOutButton = true;
			retVal = true;
		}
		else {
			pressingZoomOutButton = false;
		}
		
		if (Input.GetKey (KeyCode.UpArrow) || Input.GetKey(KeyCode.X) || Input.GetKey("joystick button 0")) {
			holdingJumpButton = true;
			retVal = true;
		}
		else {
			holdingJumpButton = false;
		}
		
		// && binds tighter than ||, so this reads as (phone build with Pause, Return or Menu) or
		// (other build with Escape or Menu). The Menu key pauses on both.
		if (ConditionalCompile.IS_PLAYSTATION_PHONE && (Input.GetKeyDown(KeyCode.Pause) || Input.GetKeyDown(KeyCode.Return) || 
														Input.GetKeyDown(KeyCode.Menu))
			|| !ConditionalCompile.IS_PLAYSTATION_PHONE && (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Menu))) {
			if (onPauseButtonPressed != null) {
				onPauseButtonPressed(null, null);
			}
			retVal = true;
		}
		
		if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown("joystick button 2")) {
			if (onPerkButtonPressed != null) {
				onPerkButtonPressed(null, null);
			}
			retVal = true;
		}
		
		return retVal;
	}
	
	public void ReadMacKeysInput()
	{
		// These named axes and buttons must be defined in Unity's input settings, or Unity reports
		// an error when they are read.
		float horz = Input.GetAxisRaw("Joystick Left/Right");
		float vert = Input.GetAxisRaw("Joystick Up/Down");
		
		// A value past ±0.9 works as a dead zone. For example, -0.95 sets left and -0.5 sets
		// nothing.
		pressingLeftButton = Input.GetButton("Left") || horz < -0.9f;
		pressingRightButton = Input.GetButton("Right") || horz > 0.9f;
		
		pressingAttackButton = Input.GetButton("Attack");

		pressingZoomInButton = Input.GetKey(KeyCode.V) || Input.GetKey(KeyCode.LeftShift);
		pressingZoomOutButton = Input.GetKey(KeyCode.C) || Input.GetKey(KeyCode.RightShift);

		// A strong negative vertical axis counts as jump only while jumpWithJoystickUp is enabled.
		holdingJumpButton = Input.GetButton("Jump") || (vert < -0.9f && InputPoller.jumpWithJoystickUp);

		if (Input.GetKeyDown(KeyCode.Escape) && onPauseButtonPressed != null)
		{
			onPauseButtonPressed(null, null);
		}
		
		if (Input.GetButtonDown("Slowdown Perk") && onPerkButtonPressed != null)
		{
			onPerkButtonPressed(null, null);
		}
	}
	
	/// <summary>
	/// Does nothing unless iCadeBinding.iCadeActivated is set. Each flag is ORed with its value
	/// from an earlier reader in the same step instead of being replaced.
	/// </summary>
	public void UpdateiCadeInput()
	{
		if (iCadeBinding.iCadeActivated)
		{
			// The state is refreshed before any read, so the Down checks below compare the
			// previous refresh with this one.
			InputPoller.UpdateiCadeState();
			
			pressingAttackButton = InputPoller.GetiCadeButton(InputPoller.ActionButtons.Attack) || pressingAttackButton;
			holdingJumpButton = InputPoller.GetiCadeButton(InputPoller.ActionButtons.Jump) || holdingJumpButton;
			pressingLeftButton = InputPoller.GetiCadeButton(InputPoller.ActionButtons.Left) || pressingLeftButton;
			pressingRightButton = InputPoller.GetiCadeButton(InputPoller.ActionButtons.Right) || pressingRightButton;
			
			if (InputPoller.GetiCadeButtonDown(InputPoller.ActionButtons.Perk) && onPerkButtonPressed != null)
			{
				onPerkButtonPressed(null, null);
			}
			
			if (InputPoller.GetiCadeButtonDown(InputPoller.ActionButtons.Pause) && onPauseButtonPressed != null)
			{
				onPauseButtonPressed(null, null);
			}
		}
	}
	
	/// <summary>
	/// Unlike the iCade reader, this replaces the four flags outright. The return value covers only
	/// held buttons: a perk or pause press alone returns false.
	/// </summary>
	public bool UpdateMogaInput() {
		// Return false if were not using it
		if (MogaController.connected)
		{
			InputPoller.UpdateMogaState();

			pressingAttackButton = InputPoller.GetMogaButton(InputPoller.ActionButtons.Attack);
			holdingJumpButton = InputPoller.GetMogaButton(InputPoller.ActionButtons.Jump);
			pressingLeftButton = InputPoller.GetMogaButton(InputPoller.ActionButtons.Left);
			pressingRightButton = InputPoller.GetMogaButton(InputPoller.ActionButtons.Right);
			
			if (InputPoller.GetMogaButtonDown(InputPoller.ActionButtons.Perk) && onPerkButtonPressed != null)
			{
				onPerkButtonPressed(null, null);
			}
			
			if (InputPoller.GetMogaButtonDown(InputPoller.ActionButtons.Pause) && onPauseButtonPressed != null)
			{
				onPauseButtonPressed(null, null);
			}

			return pressingAttackButton || holdingJumpButton || pressingLeftButton || pressingRightButton;
		}
		
		return false;
	}
	
	/// <summary>
	/// Clears every flag first, so a button counts only while some finger is on it during this
	/// call.
	/// </summary>
	public void ReadTouchInput() {
		int numTouches = Input.touchCount;
		bool retVal = false;

		pressingLeftButton = false;
		pressingRightButton = false;
		pressingAttackButton = false;
		pressingZoomInButton = false;
		pressingZoomOutButton = false;
		holdingJumpButton = false;
		zoomDistance = 0;
		
		for (int i=0; i<numTouches; i++) {
			touch = Input.GetTouch(i);
			
			touchPosition = touch.position;
			
			// A touch on left or right is consumed there and cannot also count as attack, jump,
			// pause or perk. Once a flag is set, later touches on the same button fall through to
			// the other checks.
			if (!pressingLeftButton && boundsLeft.Contains(touchPosition) && buttonLeft.gameObject.active) {
				pressingLeftButton = true;
				retVal = true;
			}
			else if (!pressingRightButton && boundsRight.Contains(touchPosition) && buttonRight.gameObject.active) {
				pressingRightButton = true;
				retVal = true;
			}
			else {
				if (!pressingAttackButton && boundsAttack.Contains(touchPosition) && buttonAttack.gameObject.active) {
					pressingAttackButton = true;
					retVal = true;
				}
				
				if (!holdingJumpButton && boundsJump.Contains(touchPosition) && buttonJump.gameObject.active) {
					holdingJumpButton = true;
					retVal = true;
				}
				
				// Pause and perk react only in the Began phase, so a held finger fires the event
				// once.
				if (touch.phase == TouchPhase.Began) {
					if (boundsPause.Contains(touchPosition) && buttonPause.gameObject.active) {
						if (onPauseButtonPressed != null) {
							onPauseButtonPressed(null, null);
						}
						retVal = true;
					}
					else if (perkButtonActive && boundsPerk.Contains(touchPosition) && buttonPerk.gameObject.active) {
						if (onPerkButtonPressed != null) {
							onPerkButtonPressed(null, null);
						}
						retVal = true;
					}
				}
			}
		}
		
		// Only check for a pinch zoom when no buttons are being touched
		if (numTouches == 2 && !retVal) {
			touch1 = Input.GetTouch(0);
			touch2 = Input.GetTouch(1);
			
			// Both fingers must be inside the pinch area and both must be moving. A pinch that
			// starts on a button is therefore ignored.
			if (boundsZoom.Contains(touch1.position) && boundsZoom.Contains(touch2.position)
				&& touch1.phase == TouchPhase.Moved && touch2.phase == TouchPhase.Moved) {
				// Do a pinch zoom
				
				// Current finger positions
				Vector2 currentPos = touch1.position - touch2.position;
				
				// Previous finger positions
				Vector2 previousPos = touch1.position - touch1.deltaPosition - (touch2.position - touch2.deltaPosition);
				
				// Negative when fingers move apart; e.g. a gap growing from 100 to 120 pixels
				// gives 0.05 times -20.
				zoomDistance = pinchZoomMoveFactor * (previousPos.magnitude - currentPos.magnitude);	
			}
		}
	}
	
	/// <summary>
	/// Needs a non-null playerController, and writes only into it and the current camera.
	/// </summary>
	public void HandleInput() {
		// Perform jumping logic first since it has the most state/memory
		if (holdingJumpButton) {
			// jumpStartButton is set true only on the step jump goes from released to held. This
			// method clears it only when jump is released.
			if (!previouslyHoldingJumpButton) {
				previouslyHoldingJumpButton = true;
				
				playerController.jumpStartButton = true;
			}
			
			playerController.movementVector.y = 1;
		}
		else {
			playerController.jumpStartButton = false;
			previouslyHoldingJumpButton = false;
			
			playerController.movementVector.y = 0;
		}
		
		// Shooting is instant
		playerController.ShootButton = pressingAttackButton;
		
		if (zoomDistance != 0) {
			// The sign is flipped and the value clamped to [-1, 1]. For example, fingers spreading
			// from 100 to 120 pixels give zoomDistance -1, so ZoomManually(1).
			GamePlayController.Instance.currCamera.ZoomManually(Mathf.Clamp(-zoomDistance, -1, 1));
		}
		
		// When both zoom keys are held, they cancel and no key zoom happens.
		if (pressingZoomInButton && !pressingZoomOutButton) {
			GamePlayController.Instance.currCamera.ZoomManually(0.3f);
		}
		
		if (pressingZoomOutButton && !pressingZoomInButton) {
			GamePlayController.Instance.currCamera.ZoomManually(-0.3f);
		}
		
		// Horizontal movement is left unchanged while BullCharging. If both directions are held, x
		// is set to -1 and then 1, so right wins. If neither is held, x becomes 0.
		if (!playerController.BullCharging) {
			if (pressingLeftButton) {
				playerController.movementVector.x = -1;
			}
			else if (!pressingRightButton) {
				playerController.movementVector.x = 0;
			}
			
			if (pressingRightButton) {
				playerController.movementVector.x = 1;
			}
			else if (!pressingLeftButton) {
				playerController.movementVector.x = 0;
			}
		}
	}
	
	/// <summary>
	/// FixedUpdate skips reading input while the player is not alive, so input is still read here
	/// every frame in that state.
	/// </summary>
	void Update() {
		if (playerController && !playerController.Alive)
		{
			DebugMuffin.LogBari( "4" );
			ConditionalCompile.UpdateGamePlayInput(this);	
		}
	
		if (buttonAttackHighlight != null)
		{
			buttonAttackHighlight.enabled = pressingAttackButton;
		}
		
		if (buttonJumpHighlight != null)
		{
			buttonJumpHighlight.enabled = holdingJumpButton;
		}
		
		if (buttonRightHighlight != null)
		{
			buttonRightHighlight.enabled = pressingRightButton;
		}
		
		if (buttonLeftHighlight != null)
		{
			buttonLeftHighlight.enabled = pressingLeftButton;
		}
	}
	
	/// <summary>
	/// Shows or hides the whole perk button hierarchy and enables or disables perk touches
	/// together.
	/// </summary>
	public void SetPerkButtonActive(bool aValue) {
		buttonPerk.gameObject.SetActiveRecursively(aValue);
		perkButtonActive = aValue;
	}
}
