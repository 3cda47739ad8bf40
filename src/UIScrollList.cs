using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A horizontal list of ScrollListItems, itemSpacing apart on local x. ScrollPosition runs from 0
/// (first item centred) to 1 (last item centred); the item nearest the centre is the selected one
/// and up to visibleItems on either side of it are shown. With touchScroll a drag scrolls the list
/// and the release snaps to an item; a tap on an item scrolls to it.
/// </summary>
public class UIScrollList : MonoBehaviour
{
	public float itemSpacing = 2f;
	public int visibleItems = 1;
	public bool touchScroll = true;
	
	/// <summary>
	/// Raised with the newly selected item as sender.
	/// </summary>
	public event EventHandler selectedItemChanged;
	
	List<ScrollListItem> items = new List<ScrollListItem>();
	ScrollListItem selectedItem;
	float scrollPosition;
	
	bool dragging;
	Vector2 dragStart;
	float lastDragX;
	
	Transform xForm;
	
	public List<ScrollListItem> Items { get { return items; } }
	public int Count { get { return items.Count; } }
	public ScrollListItem SelectedItem { get { return selectedItem; } }
	
	public float ScrollPosition
	{
		get { return scrollPosition; }
		set
		{
			scrollPosition = Mathf.Clamp01( value );
			PositionItems();
		}
	}
	
	void Awake()
	{
		xForm = transform;
		foreach ( ScrollListItem item in GetComponentsInChildren<ScrollListItem>( true ) )
		{
			AddItem( item, items.Count );
		}
	}
	
	public void ScrollToItemNumber( int itemNumber )
	{
		ScrollPosition = itemNumber / (float)Mathf.Max( 1, items.Count - 1 );
	}
	
	/// <summary>
	/// Clones prefab into the list at insertAt, with its text and thumbnail material.
	/// </summary>
	public void CreateItem( GameObject prefab, int insertAt, string text, Material thumbMaterial )
	{
		GameObject itemObject = (GameObject)Instantiate( prefab );
		itemObject.transform.parent = xForm;
		itemObject.transform.localPosition = Vector3.zero;
		ScrollListItem item = itemObject.GetComponent<ScrollListItem>();
		item.ItemTextMesh.text = text;
		item.thumbImage.material = thumbMaterial;
		AddItem( item, insertAt );
	}
	
	void AddItem( ScrollListItem item, int insertAt )
	{
		// The list calls Initialize itself, as an item's subclass may hide the base Awake.
		item.Initialize();
		item.ScrollListParent = this;
		items.Insert( insertAt, item );
		for ( int i = 0; i < items.Count; i++ )
		{
			items[ i ].Index = i;
		}
		PositionItems();
	}
	
	int FocusedIndex
	{
		get { return Mathf.RoundToInt( scrollPosition * ( items.Count - 1 ) ); }
	}
	
	void PositionItems()
	{
		if ( items.Count == 0 )
		{
			return;
		}
		int focused = FocusedIndex;
		for ( int i = 0; i < items.Count; i++ )
		{
			Transform itemTransform = items[ i ].transform;
			itemTransform.localPosition = new Vector3( ( i - scrollPosition * ( items.Count - 1 ) ) * itemSpacing, itemTransform.localPosition.y, itemTransform.localPosition.z );
			if ( Mathf.Abs( i - focused ) <= visibleItems )
			{
				items[ i ].Show();
			}
			else
			{
				items[ i ].Hide();
			}
		}
		
		ScrollListItem focusedItem = items[ focused ];
		if ( focusedItem != selectedItem )
		{
			if ( selectedItem )
			{
				selectedItem.Selected = false;
				if ( selectedItem.Index < focused )
				{
					selectedItem.OnExitFocusZoneLeft();
				}
				else
				{
					selectedItem.OnExitFocusZoneRight();
				}
			}
			selectedItem = focusedItem;
			selectedItem.Selected = true;
			selectedItem.OnEnterFocusZone();
			if ( selectedItemChanged != null )
			{
				selectedItemChanged( selectedItem, EventArgs.Empty );
			}
		}
	}
	
	void Update()
	{
		if ( !touchScroll || items.Count == 0 )
		{
			return;
		}
		foreach ( TouchGUI touch in InputGUI.touches )
		{
			if ( touch.phase == TouchPhase.Began )
			{
				Collider hit = InputManager.GetHitCollider( touch.position, Button.CameraDrawing( gameObject ) );
				dragging = hit && ( hit == collider || HitItem( hit ) );
				dragStart = touch.position;
				lastDragX = touch.position.x;
			}
			else if ( dragging )
			{
				// One item's width in pixels scrolls the list by one item.
				Camera cam = Button.CameraDrawing( gameObject );
				float itemPixels = cam.WorldToScreenPoint( xForm.TransformPoint( new Vector3( itemSpacing, 0, 0 ) ) ).x - cam.WorldToScreenPoint( xForm.position ).x;
				ScrollPosition -= ( touch.position.x - lastDragX ) / ( itemPixels * Mathf.Max( 1, items.Count - 1 ) );
				lastDragX = touch.position.x;
				if ( touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled )
				{
					dragging = false;
					Collider hit = InputManager.GetHitCollider( touch.position, cam );
					// A release within 10 pixels of the press is a tap.
					if ( hit && HitItem( hit ) && ( touch.position - dragStart ).magnitude < 10 )
					{
						ScrollToItemNumber( HitItem( hit ).Index );
					}
					else
					{
						ScrollToItemNumber( FocusedIndex );
					}
				}
			}
		}
	}
	
	ScrollListItem HitItem( Collider hit )
	{
		foreach ( ScrollListItem item in items )
		{
			if ( item.CheckIfClicked( hit ) )
			{
				return item;
			}
		}
		return null;
	}
}
