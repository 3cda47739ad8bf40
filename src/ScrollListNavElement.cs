/*
 * Lets a whole scroll list act as one navigable button. It reads the UIScrollList on the same
 * object and, while this element is selected, highlights the list's selected item, or its first
 * item if none is selected. Polled keys become clicks on a delegate button. Left and right arrows
 * step the scroll position one item at a time and pass selection to a neighbouring button only at
 * either end of the list; up and down always pass it on.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScrollListNavElement : Button
{
	public Button doTheActionOfThisButtonWhenPressed;
	
	private UIScrollList scrollList;
	
	public override void UpdateAppearanceBasedOnSelected()
	{
		// All highlights are cleared first, so at most one item reflects this element's selection.
		for ( int i = 0; i < TheScrollList.Items.Count; i++ )
		{
			TheScrollList.Items[ i ].SetHighlightEnabled( false );
		}
		
		if ( TheScrollList.SelectedItem == null )
		{
			if ( TheScrollList.Items.Count > 0 )
			{
				TheScrollList.Items[0].SetHighlightEnabled( selected );
			}
		}
		else
		{
			TheScrollList.SelectedItem.SetHighlightEnabled( selected );
		}
	}
	
	UIScrollList TheScrollList
	{
		get
		{
			if ( scrollList == null )
			{
				scrollList = GetComponent<UIScrollList>();
			}
			return scrollList;
		}
	}
	
	protected override void Start()
	{
		neighbours = new Dictionary<KeyCode, List<Button>>
		{
			{ KeyCode.DownArrow, downNeighbours },
			{ KeyCode.UpArrow, upNeighbours },
			{ KeyCode.RightArrow, rightNeighbours },
			{ KeyCode.LeftArrow, leftNeighbours }
		};
		
		foreach( ScrollListItem item in TheScrollList.Items )
		{
			item.SetHighlightEnabled( false );
		}
		
		// Selection starts from setSelectedOnEnable, and the highlight is refreshed to match
		// straight away.
		Selected = setSelectedOnEnable;
		UpdateAppearanceBasedOnSelected();
	}
	
	public override void UpdateKeys()
	{
		foreach ( KeyCode key in pollForKeys )
		{
			if ( key == KeyCode.Return )
			{
				// Return is polled as gamepad button 0 as well as the keyboard key.
				if ( Input.GetKeyDown( "joystick button 0" ) || Input.GetKeyDown( key ) )
				{
					if ( doTheActionOfThisButtonWhenPressed && doTheActionOfThisButtonWhenPressed.gameObject.active )
					{
						doTheActionOfThisButtonWhenPressed.ButtonClicked();
					}
					else
					{
						DebugMuffin.LogWarning("this \"BUTTON\"-like creature cannot be touched - it does not have any button to delegate its function when one of the keys it is put to poll has been pressed. MIND. BLOWN.");
					}
					// Only the first pressed key in pollForKeys is handled, so a frame gives at
					// most one click.
					break;
				}
			}
			else
			{
				if ( Input.GetKeyDown( key ) )
				{
					if ( doTheActionOfThisButtonWhenPressed && doTheActionOfThisButtonWhenPressed.gameObject.active )
					{
						doTheActionOfThisButtonWhenPressed.ButtonClicked();
					}
					else
					{
						DebugMuffin.LogWarning("this \"BUTTON\"-like creature cannot be touched - it does not have any button to delegate its function when one of the keys it is put to poll has been pressed. MIND. BLOWN.");
					}
					break;
				}
			}
		}
		
		if ( selected )
		{
			KeyCode arrowKey = InputGUI.ArrowPressed;
			if ( arrowKey != KeyCode.None && arrowKey != KeyCode.Dollar )
			{
				Button neighbour = GetNeighbour( arrowKey );
				switch( arrowKey )
				{
				case KeyCode.LeftArrow:
					// A list with no selected item is left at either end.
					if ( TheScrollList.SelectedItem == null || TheScrollList.SelectedItem.Index == 0 )
					{
						if ( neighbour != null )
						{
							StartCoroutine( SetNextSelectedAndDeselectCurrent( neighbour ) );
						}
					}
					else
					{
						// Scroll position runs from 0 at the first item to 1 at the last; with 5
						// items, moving left from index 3 sets 2 × 0.25 = 0.5.
						TheScrollList.ScrollPosition = ( TheScrollList.SelectedItem.Index - 1 ) * NormalizedDistanceBetweenItems;
					}
					break;
				case KeyCode.RightArrow:
					if ( TheScrollList.SelectedItem == null || TheScrollList.SelectedItem.Index == TheScrollList.Items.Count - 1 )
					{
						if ( neighbour != null )
						{
							StartCoroutine( SetNextSelectedAndDeselectCurrent( neighbour ) );
						}
					}
					else
					{
						TheScrollList.ScrollPosition = ( TheScrollList.SelectedItem.Index + 1 ) * NormalizedDistanceBetweenItems;
					}
					break;
				case KeyCode.UpArrow:
				case KeyCode.DownArrow:
					if ( neighbour != null )
					{
						StartCoroutine( SetNextSelectedAndDeselectCurrent( neighbour ) );
					}
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// One item's share of the 0 to 1 scroll range: 5 items give 1 / 4 = 0.25.
	/// </summary>
	float NormalizedDistanceBetweenItems { get { return 1/ (float)( TheScrollList.Items.Count - 1 ); } }
	
	
	/// <summary>
	/// Left empty so touch input does nothing for this element; only keys drive it.
	/// </summary>
	public override void UpdateTouch() {}
}
