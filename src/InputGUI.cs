using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pointer and menu-key reads shared by the menu widgets.
/// </summary>
public class InputGUI
{
	static readonly KeyCode[] menuKeys = { KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.Dollar };
	
	/// <summary>
	/// This frame's touches. Without a touch screen the mouse is added as finger 0: Began on the
	/// frame the left button goes down, Ended on the frame it comes up, Moved while held.
	/// </summary>
	public static List<TouchGUI> touches
	{
		get
		{
			List<TouchGUI> result = new List<TouchGUI>();
			foreach ( Touch touch in Input.touches )
			{
				TouchGUI touchGUI = new TouchGUI();
				touchGUI.position = touch.position;
				touchGUI.deltaPosition = touch.deltaPosition;
				touchGUI.phase = touch.phase;
				touchGUI.fingerId = touch.fingerId;
				result.Add( touchGUI );
			}
			if ( !GConst.IsTouch && InputManager.touchCount > 0 )
			{
				TouchGUI mouse = new TouchGUI();
				mouse.position = Input.mousePosition;
				mouse.phase = Input.GetMouseButtonDown( 0 ) ? TouchPhase.Began : Input.GetMouseButtonUp( 0 ) ? TouchPhase.Ended : TouchPhase.Moved;
				result.Add( mouse );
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
