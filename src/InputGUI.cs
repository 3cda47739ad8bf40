using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pointer and menu-key reads shared by the menu widgets.
/// </summary>
public class InputGUI
{
	static readonly KeyCode[] menuKeys = { KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.Dollar };
	
	/// <summary>
	/// This frame's touches. Without a touch screen the mouse stands in as finger 0: Began on the
	/// frame the left button goes down, Ended on the frame it comes up, Moved while held.
	/// </summary>
	public static List<TouchGUI> touches
	{
		get
		{
			List<TouchGUI> result = new List<TouchGUI>();
			TouchGUI touchGUI = new TouchGUI();
			if ( GConst.IsTouch )
			{
				foreach ( Touch touch in Input.touches )
				{
					touchGUI.position = touch.position;
					touchGUI.deltaPosition = touch.deltaPosition;
					touchGUI.phase = touch.phase;
					touchGUI.fingerId = touch.fingerId;
					touchGUI.PositionIsSet = true;
					result.Add( touchGUI );
				}
			}
			else if ( InputManager.touchCount > 0 )
			{
				touchGUI.position = Input.mousePosition;
				touchGUI.phase = Input.GetMouseButtonDown( 0 ) ? TouchPhase.Began : Input.GetMouseButtonUp( 0 ) ? TouchPhase.Ended : TouchPhase.Moved;
				touchGUI.PositionIsSet = true;
				result.Add( touchGUI );
			}
			return result;
		}
	}
	
	/// <summary>
	/// The arrow pressed this frame (keys or controller, see InputPoller.GetKeyDown), Dollar for the
	/// controller's confirm button, otherwise None.
	/// </summary>
	public static KeyCode ArrowPressed
	{
		get
		{
			foreach ( KeyCode key in menuKeys )
			{
				if ( InputPoller.GetKeyDown( key ) )
				{
					return key;
				}
			}
			return KeyCode.None;
		}
	}
}
