using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Menu button. A finger or the mouse pressed and lifted inside its screen rect (and outside every
/// button in excludeButtons) raises clicked, as does any key in pollForKeys, selected or not. While
/// selected, the confirm key clicks it and an arrow hands the selection to the first active
/// neighbour on that side. One button is selected at a time: selecting one deselects the last. A
/// button shown or selected this frame reads no key until the next, so the key that brought it
/// there acts only once.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class Button : MonoBehaviour
{
	/// <summary>
	/// The button selected last; deselecting it does not clear this, so it can be selected again.
	/// </summary>
	public static Button focusedButton;
	
	public event EventHandler clicked;
	
	public bool setSelectedOnEnable;
	public List<KeyCode> pollForKeys = new List<KeyCode>();
	public List<Button> excludeButtons = new List<Button>();
	
	public List<Button> upNeighbours = new List<Button>();
	public List<Button> downNeighbours = new List<Button>();
	public List<Button> leftNeighbours = new List<Button>();
	public List<Button> rightNeighbours = new List<Button>();
	protected Dictionary<KeyCode, List<Button>> neighbours;
	
	protected bool selected;
	
	/// <summary>
	/// The button selected before this one took the keys on being shown, handed on as the arrows
	/// move the selection; it gets the keys back when the selected button is hidden (a popup's
	/// button hands them back to the one behind it).
	/// </summary>
	Button selectedBeforeShown;
	/// <summary>
	/// The frame this button was last shown or selected in.
	/// </summary>
	int quietFrame = -1;
	
	Rect buttonPixelBoundaries;
	bool pressedInside;
	
	/// <summary>
	/// Screen rect in pixels, origin bottom left. It is measured once at Start; whoever moves or
	/// scales the button measures it again with ComputeRectangleBoundaries.
	/// </summary>
	public Rect ButtonPixelBoundaries
	{
		get { return buttonPixelBoundaries; }
		set { buttonPixelBoundaries = value; }
	}
	
	public bool Selected
	{
		get { return selected; }
		set
		{
			// A button of a screen that a popup covers gets the keys only as the popup gives them back.
			if ( value && Covered )
			{
				focusedButton.selectedBeforeShown = this;
				return;
			}
			if ( value && focusedButton && focusedButton != this && focusedButton.selected )
			{
				focusedButton.Selected = false;
			}
			selected = value;
			if ( selected )
			{
				focusedButton = this;
				quietFrame = Time.frameCount;
			}
			UpdateAppearanceBasedOnSelected();
		}
	}
	
	/// <summary>
	/// The first text under the button, found even while the button is hidden.
	/// </summary>
	public virtual TextMesh buttonText
	{
		get { return GetComponentsInChildren<TextMesh>( true )[0]; }
	}
	
	void OnEnable()
	{
		quietFrame = Time.frameCount;
		if ( setSelectedOnEnable )
		{
			// A level list selects itself as its items come in, before this.
			if ( focusedButton != this && !Covered )
			{
				selectedBeforeShown = focusedButton;
			}
			Selected = true;
		}
	}
	
	void OnDisable()
	{
		selected = false;
		pressedInside = false;
		if ( focusedButton == this && selectedBeforeShown && selectedBeforeShown.gameObject.active && selectedBeforeShown.enabled )
		{
			selectedBeforeShown.Selected = true;
		}
		selectedBeforeShown = null;
	}
	
	protected virtual void Start()
	{
		neighbours = new Dictionary<KeyCode, List<Button>>
		{
			{ KeyCode.DownArrow, downNeighbours },
			{ KeyCode.UpArrow, upNeighbours },
			{ KeyCode.RightArrow, rightNeighbours },
			{ KeyCode.LeftArrow, leftNeighbours }
		};
		
		// A rect handed in before the first frame (the pause menu measures its buttons with its own
		// camera) is kept.
		if ( buttonPixelBoundaries.width == 0 )
		{
			ComputeRectangleBoundaries();
		}
	}
	
	void Update()
	{
		UpdateTouch();
		if ( quietFrame != Time.frameCount && !Covered )
		{
			UpdateKeys();
		}
	}
	
	/// <summary>
	/// The keys are with a button shown over this one's screen (a popup's), which took them from a
	/// button of this screen: until they come back, the screen's buttons read no keys.
	/// </summary>
	bool Covered
	{
		get
		{
			return focusedButton && focusedButton != this && focusedButton.selected && focusedButton.selectedBeforeShown
				&& focusedButton.selectedBeforeShown.transform.parent == transform.parent;
		}
	}
	
	/// <summary>
	/// Only an active button has a place on screen, so an inactive one keeps its old rect. It is
	/// measured with the camera that draws it.
	/// </summary>
	public void ComputeRectangleBoundaries()
	{
		if ( gameObject.active )
		{
			buttonPixelBoundaries = InputManager.TranslateButtonPoz( collider, CameraDrawing( gameObject ) );
		}
	}
	
	/// <summary>
	/// The main camera when it draws the object's layer, else the first camera that does (a menu seen
	/// through a camera of its own, as the pause menu).
	/// </summary>
	public static Camera CameraDrawing( GameObject go )
	{
		Camera main = Camera.main;
		if ( main && ( main.cullingMask & ( 1 << go.layer ) ) != 0 )
		{
			return main;
		}
		foreach ( Camera cam in FindObjectsOfType( typeof( Camera ) ) )
		{
			if ( ( cam.cullingMask & ( 1 << go.layer ) ) != 0 )
			{
				return cam;
			}
		}
		return main;
	}
	
	public void SetButtonBoundaries( Rect boundaries )
	{
		buttonPixelBoundaries = boundaries;
	}
	
	bool IsInside( Vector2 position )
	{
		if ( !buttonPixelBoundaries.Contains( position ) )
		{
			return false;
		}
		foreach ( Button excluded in excludeButtons )
		{
			if ( excluded && excluded.gameObject.active && excluded.buttonPixelBoundaries.Contains( position ) )
			{
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// The press must begin inside too, so a button that appears under a lifting finger stays
	/// quiet.
	/// </summary>
	public virtual void UpdateTouch()
	{
		foreach ( TouchGUI touch in InputGUI.touches )
		{
			if ( touch.phase == TouchPhase.Began )
			{
				pressedInside = IsInside( touch.position );
			}
			else if ( touch.phase == TouchPhase.Ended && pressedInside )
			{
				pressedInside = false;
				if ( IsInside( touch.position ) )
				{
					ButtonClicked();
				}
			}
		}
	}
	
	public virtual void UpdateKeys()
	{
		foreach ( KeyCode key in pollForKeys )
		{
			if ( InputPoller.GetKeyDown( key ) )
			{
				ButtonClicked();
				return;
			}
		}
		
		if ( selected )
		{
			KeyCode arrowKey = InputGUI.ArrowPressed;
			// Dollar stands for the confirm key.
			if ( arrowKey == KeyCode.Dollar )
			{
				ButtonClicked();
			}
			else if ( arrowKey != KeyCode.None )
			{
				Button neighbour = GetNeighbour( arrowKey );
				if ( neighbour != null )
				{
					StartCoroutine( SetNextSelectedAndDeselectCurrent( neighbour ) );
				}
			}
		}
	}
	
	public virtual void UpdateAppearanceBasedOnSelected()
	{
	}
	
	/// <summary>
	/// The first neighbour on that side that is active and enabled, or null.
	/// </summary>
	public Button GetNeighbour( KeyCode arrowKey )
	{
		List<Button> candidates;
		if ( neighbours.TryGetValue( arrowKey, out candidates ) )
		{
			foreach ( Button candidate in candidates )
			{
				if ( candidate && candidate.gameObject.active && candidate.enabled )
				{
					return candidate;
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// The next button is selected a frame later, so it doesn't also act on the key that moved here.
	/// </summary>
	public IEnumerator SetNextSelectedAndDeselectCurrent( Button next )
	{
		Selected = false;
		yield return null;
		next.selectedBeforeShown = selectedBeforeShown;
		next.Selected = true;
	}
	
	public void ButtonClicked()
	{
		if ( clicked != null )
		{
			clicked( this, EventArgs.Empty );
		}
	}
}
