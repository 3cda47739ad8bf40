using UnityEngine;

/// <summary>
/// The layout editor: the DraggButtons under it follow the finger (or mouse) that pressed them,
/// seen through layoutCamera. Saving stores their places and switches the game to the player's own
/// layout (pref "rebel at device", read by InputController.InitUI).
/// </summary>
public class GUILayoutCreator : MonoBehaviour
{
	public Camera layoutCamera;
	
	DraggButton[] buttons;
	DraggButton draggedButton;
	int dragFingerId;
	
	DraggButton[] Buttons
	{
		get
		{
			if ( buttons == null )
			{
				buttons = GetComponentsInChildren<DraggButton>( true );
			}
			return buttons;
		}
	}
	
	/// <summary>
	/// Puts the buttons where they were last saved.
	/// </summary>
	public void Init()
	{
		foreach ( DraggButton button in Buttons )
		{
			DraggButton.ReadPosition( button.transform, layoutCamera );
		}
	}
	
	public void LoadDefaultButtonPosFromPref()
	{
		foreach ( DraggButton button in Buttons )
		{
			button.ResetPosition();
		}
	}
	
	public void CalculateColidersAndSaveButtonsPositions()
	{
		foreach ( DraggButton button in Buttons )
		{
			button.SavePosition( layoutCamera );
		}
		PrefsWriter.SetValue( "rebel at device", true );
	}
	
	void Update()
	{
		foreach ( TouchGUI touch in InputGUI.touches )
		{
			if ( touch.phase == TouchPhase.Began && !draggedButton )
			{
				Collider hit = InputManager.GetHitCollider( touch.position, layoutCamera );
				if ( hit )
				{
					draggedButton = hit.GetComponent<DraggButton>();
					dragFingerId = touch.fingerId;
				}
			}
			else if ( draggedButton && touch.fingerId == dragFingerId )
			{
				draggedButton.MoveTo( touch.position, layoutCamera );
				if ( touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled )
				{
					draggedButton = null;
				}
			}
		}
	}
}
