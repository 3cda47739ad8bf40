/*
 * Keeps a snapshot of each external controller source from its previous refresh, so callers can
 * tell a new press from a held button, and maps ActionButtons onto each source's fields.
 * UpdateiCadeState and UpdateMogaState copy the current state into the snapshot before refreshing.
 * Each Down query therefore compares the two most recent refreshes, and refreshing twice between
 * queries drops that press edge. GetKeyDown combines Unity key presses with controller press
 * edges.
 */
using UnityEngine;

public class InputPoller{
	public enum ActionButtons {
		Left,
		Right,
		Jump,
		Attack,
		Perk,
		Pause
	}
	
	/// <summary>
	/// Holds the MogaController.buttonState from before the last UpdateMogaState call.
	/// </summary>
	static MogaButtonState oldMogaState;
	/// <summary>
	/// Starts equal to the current state, so no press edge is reported before the first refresh.
	/// </summary>
	static iCadeState oldiCadeState = iCadeBinding.state;
	bool oldMogaButton, oldMogaJoystickUp, oldMogaSelect, oldMogaPerk;
	
	public static bool jumpWithJoystickUp = false;
	
	static Vector2 joystickMovement = Vector2.zero;
	static Vector2 oldJoystickMovement = Vector2.zero;
	
	static int lastFrameInputRead = -1;
	
    /// <summary>
    /// Returns true for a Unity key press or for the mapped controller button going from up to
    /// down. UpArrow checks the downJoystick field and DownArrow checks the upJoystick field. Any
    /// key not listed falls through to Input.GetKeyDown.
    /// </summary>
    public static bool GetKeyDown(KeyCode kc)
    {
		switch(kc) {
			case KeyCode.Return:
			case KeyCode.Dollar:
			return ((MogaController.buttonState.buttonA && !oldMogaState.buttonA)
					|| Input.GetKeyDown("joystick button 0")
					|| Input.GetKeyDown(KeyCode.Return)
					|| (MogaController.buttonState.buttonSelect && !oldMogaState.buttonSelect));	
			case KeyCode.UpArrow:
			return ((MogaController.buttonState.downJoystick && !oldMogaState.downJoystick)
					|| Input.GetKeyDown(kc));
			case KeyCode.DownArrow:
			return ((MogaController.buttonState.upJoystick && !oldMogaState.upJoystick)
					|| Input.GetKeyDown(kc));
			case KeyCode.LeftArrow:
			return ((MogaController.buttonState.leftJoystick && !oldMogaState.leftJoystick)
					|| Input.GetKeyDown(kc));
			case KeyCode.RightArrow:
			return ((MogaController.buttonState.rightJoystick && !oldMogaState.rightJoystick)
					|| Input.GetKeyDown(kc));
			case KeyCode.Escape:
			return ((MogaController.buttonState.buttonB && !oldMogaState.buttonB)
					|| Input.GetKeyDown(kc));	
			default:
			return Input.GetKeyDown(kc);
		}
    }
	
	/// <summary>
	/// Only Jump, Perk and Pause have press edges. Every other action returns false. A joystick-up
	/// edge counts as jump only while jumpWithJoystickUp is set.
	/// </summary>
	public static bool GetiCadeButtonDown(ActionButtons actionButton)
	{
		switch(actionButton)
		{
			case ActionButtons.Jump:
			return (!oldiCadeState.ButtonH && iCadeBinding.state.ButtonH)
			   	   || (!oldiCadeState.JoystickUp && iCadeBinding.state.JoystickUp && jumpWithJoystickUp);
			
			case ActionButtons.Perk:
			return !oldiCadeState.ButtonG && iCadeBinding.state.ButtonG;
			
			case ActionButtons.Pause:
			return !oldiCadeState.ButtonA && iCadeBinding.state.ButtonA;
			
			default:
			return false;
		}
	}
	
	public static bool GetMogaButtonDown(ActionButtons actionButton)
	{
		switch(actionButton)
		{
			case ActionButtons.Jump:
			return !oldMogaState.buttonB && MogaController.buttonState.buttonB;
			
			case ActionButtons.Perk:
			return !oldMogaState.buttonPerk && MogaController.buttonState.buttonPerk;
			
			case ActionButtons.Pause:
			return !oldMogaState.buttonStart && MogaController.buttonState.buttonStart;
			
			default:
			return false;
		}
	}
	
	/// <summary>
	/// Held state for each action. Left and right also accept a face button as well as the
	/// joystick, and Perk and Pause return false here.
	/// </summary>
	public static bool GetiCadeButton(ActionButtons actionButton)
	{
		switch(actionButton)
		{
			case ActionButtons.Jump:
			return iCadeBinding.state.ButtonH || (iCadeBinding.state.JoystickUp && jumpWithJoystickUp);
			
			case ActionButtons.Attack:
			return iCadeBinding.state.ButtonF;
			
			case ActionButtons.Left:
			return iCadeBinding.state.JoystickLeft || iCadeBinding.state.ButtonB;
			
			case ActionButtons.Right:
			return iCadeBinding.state.JoystickRight || iCadeBinding.state.ButtonD;
			
			default:
			return false;
		}
	}
	
	/// <summary>
	/// Jump here reads buttonB, the same field that GetKeyDown treats as Escape.
	/// </summary>
	public static bool GetMogaButton(ActionButtons actionButton)
	{
		switch(actionButton)
		{
			case ActionButtons.Jump:
			return MogaController.buttonState.buttonB;
			
			case ActionButtons.Attack:
			return MogaController.buttonState.buttonA;
			
			case ActionButtons.Left:
			return MogaController.buttonState.leftJoystick;
			
			case ActionButtons.Right:
			return MogaController.buttonState.rightJoystick;
			
			default:
			return false;
		}
	}

	/// <summary>
	/// Shifts the current axes into the old value before reading new ones, so the two hold
	/// consecutive reads.
	/// </summary>
	public static void UpdateJoystickState()
	{
		oldJoystickMovement = joystickMovement;
		joystickMovement.x = Input.GetAxisRaw("Joystick Left/Right");
		joystickMovement.y = Input.GetAxisRaw("Joystick Up/Down");
	}

	public static void UpdateiCadeState()
	{
		oldiCadeState = iCadeBinding.state;
		iCadeBinding.updateState();
	}

	public static void UpdateMogaState()
	{
		oldMogaState = MogaController.buttonState;
		MogaController.Instance.UpdateInput();
	}
}
