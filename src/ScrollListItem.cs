/*
 * Drives one entry of a scroll list. Awake caches its collider, transform, starting scale and
 * rotation, and child renderers, and the list then calls Show, Hide and the focus-zone methods on
 * it. Entering the focus zone tweens it up to 1.2 times its starting scale, and leaving tweens it
 * back. With cover flow on, it also slides along local z and rotates: to its starting rotation on
 * entry, or to one of two set angles on exit.
 */
using System.Collections;
using UnityEngine;

public class ScrollListItem : MonoBehaviour 
{
	
	public Renderer highlight;
	public Renderer thumbImage;
	public static int lastButtonPressedAt = 0;
	
	
	/// <summary>
	/// Edges are offsets from the item's own position, set by FindOuterEdges; until that runs they
	/// hold these unit defaults.
	/// </summary>
	protected Vector2 topLeftEdge = Vector2.right;
	protected Vector2 bottomRightEdge = Vector2.up;
	
	public Vector3 localRotationBackward;
	public Vector3 localRotationForward;
	public bool coverFlowBehavior;
	
	private Collider buttonCollider;
	
	bool isControlEnabled = true;
	
	private bool selected = false;
	private bool unlocked = false;
	
	private bool isSelected = false;
	
	private int index;
	
	public TextMesh textMesh;
	
	private Vector3 initialScale;
	private Vector3 initialRotation;
	
	private bool initialized;
	
	private Renderer[] renderers;
	private Renderer[] textRenderers;
	
	private Transform xForm;
	
	public void SetHighlightEnabled( bool value )
	{
		if ( highlight )
		{
			// The highlight can only show when button navigation is compiled in; in any other case
			// the call turns it off.
			if ( value && ConditionalCompile.UseButtonNavigation )
			{
				highlight.enabled = true;
			}
			else
			{
				highlight.enabled = false;
			}
		}
	}
	
	public UIScrollList ScrollListParent { get; set; }
	
	public Vector3 InitialScale { get { return initialScale; } }
	public TextMesh ItemTextMesh
	{
		get
		{
			if ( textMesh == null )
			{
				textMesh = GetComponentInChildren<TextMesh>();
			}
			return textMesh;
		}
	}
	public Vector2 TopLeftEdge { get { return topLeftEdge; } }
	public Vector2 BottomRightEdge { get { return bottomRightEdge; } }
	
	public int Index { get { return index; } set { index = value; } }
	
	void Awake()
	{
		if ( highlight )
		{
			highlight.enabled = false;
		}
		if ( !initialized )
		{
			Initialize();
		}
	}
	
	/// <summary>
	/// Show, Hide, the slides and ChangeScaleTo all read the fields cached here, so this must run
	/// first, as Awake does. Text renderers are gathered only if textMesh is already assigned at
	/// this point.
	/// </summary>
	public void Initialize()
	{
		if ( !initialized )
		{
			if ( !buttonCollider )
			{
				buttonCollider = collider;
			}
			
			xForm = transform;
			
			initialScale = xForm.localScale;
			initialRotation = xForm.localEulerAngles;
			renderers = GetComponentsInChildren<Renderer>(true);
			if ( textMesh )
			{
				textRenderers = textMesh.GetComponentsInChildren<Renderer>(true);
			}
		}
	}
	
	void SetTextEnabled(bool value)
	{
		if ( textMesh )
		{
			if ( value )
			{
				foreach ( Renderer renderer in textRenderers )
				{
					renderer.enabled = true;
				}
			}
			else
			{
				foreach ( Renderer renderer in textRenderers )
				{
					renderer.enabled = false;
				}
			}
		}
	}
	
	public void Show()
	{
		// The highlight renderer is skipped, so showing an item does not light it;
		// SetHighlightEnabled alone controls it.
		foreach ( Renderer renderer in renderers )
		{
			if ( renderer != highlight )
			{
				renderer.enabled = true;			
			}
		}
		
		// In cover flow an unselected item sits flat at z 0 without its text, while the selected
		// one shows its text and slides forward.
		if ( coverFlowBehavior )
		{
			if ( !selected )
			{
				xForm.localPosition = new Vector3( xForm.localPosition.x, xForm.localPosition.y, 0 );
				SetTextEnabled( false );
			}
			else
			{
				SetTextEnabled( true );
				StartCoroutine("MoveForwardCR");
			}
		}
	}
	
	public void Hide()
	{
		foreach ( Renderer renderer in renderers )
		{
			renderer.enabled = false;
		}
	}
	
	/// <summary>
	/// Bounds are in world space, so edges are taken relative to the transform position: bounds x 2
	/// to 4 and y 1 to 3 around position (3, 2) give top-left (-1, 1) and bottom-right (1, -1).
	/// </summary>
	public void FindOuterEdges()
	{
		if ( !buttonCollider )
		{
			buttonCollider = collider;
		}
		
		topLeftEdge = new Vector2( buttonCollider.bounds.min.x - transform.position.x, buttonCollider.bounds.max.y - transform.position.y );
		bottomRightEdge = new Vector2( buttonCollider.bounds.max.x - transform.position.x, buttonCollider.bounds.min.y - transform.position.y );
	}
	
	public virtual void OnEnterFocusZone()
	{
		// Both named scale tweens are stopped first so that a scale-down still running cannot
		// fight this one; a starting scale of 1 grows to 1.2 over 0.5 seconds.
		iTween.StopByName( gameObject, "scaleUp" );
		iTween.StopByName( gameObject, "scaleDown" );
		iTweenExtensions.ScaleTo( gameObject, initialScale * 1.2f, 0.5f, 0, EaseType.easeOutExpo, "scaleUp" );
		if ( coverFlowBehavior )
		{
			MoveForward();
			RotateTo( initialRotation );
		}
		if ( textMesh )
		{
			textMesh.gameObject.SetActiveRecursively( true );
		}
	}
	
	void ScaleDownToOriginalScale()
	{
		iTween.StopByName( gameObject, "scaleUp" );
		iTween.StopByName( gameObject, "scaleDown" );
		iTweenExtensions.ScaleTo( gameObject, initialScale, 0.5f, 0, EaseType.easeOutExpo, "scaleDown" );
	}
	
	void RotateTo( Vector3 targetRotation )
	{
		iTween.StopByName( gameObject, "rotateTo" );
		iTweenExtensions.RotateTo( gameObject, targetRotation, 0.5f, 0, EaseType.easeOutExpo, "rotateTo" );
	}
	
	void MoveBack()
	{
		// Unity cannot start a coroutine on an inactive object, so in that case the item is placed
		// straight at its end depth.
		if ( gameObject.active )
		{
			StopCoroutine( "MoveForwardCR" );
			StopCoroutine( "MoveBackCR" );
			StartCoroutine( "MoveBackCR" );
		}
		else
		{
			xForm.localPosition = new Vector3( xForm.localPosition.x, xForm.localPosition.y, 0 );
		}
	}
	
	void MoveForward()
	{
		if ( gameObject.active )
		{
			StopCoroutine( "MoveForwardCR" );
			StopCoroutine( "MoveBackCR" );
			StartCoroutine( "MoveForwardCR" );
		}
		else
		{
			xForm.localPosition = new Vector3( xForm.localPosition.x, xForm.localPosition.y, - 2 );
		}
	}
	
	public void OnExitFocusZoneLeft()
	{
		ScaleDownToOriginalScale();
		if ( coverFlowBehavior )
		{
			MoveBack();
			RotateTo( localRotationBackward );
		}
		if ( textMesh )
		{
			textMesh.gameObject.SetActiveRecursively( false );
		}
	}
	
	/// <summary>
	/// The lerp weight timer / 0.2 falls from 1 toward 0, moving z from 0 toward -1.5 while x and y
	/// are kept. With four 0.05-second frames it sets z to 0, -0.375, -0.75 and -1.125, then the
	/// timer runs out.
	/// </summary>
	IEnumerator MoveForwardCR()
	{
		float timer = 0.2f;
		while ( timer > 0 )
		{
			xForm.localPosition = Vector3.Lerp( new Vector3( xForm.localPosition.x, xForm.localPosition.y, - 1.5f ), new Vector3( xForm.localPosition.x, xForm.localPosition.y, 0 ), timer / 0.2f );
			timer -= Time.deltaTime;
			yield return null;
		}
	}
	
	/// <summary>
	/// The weight falls from 1 toward 0 here as well, taking z from -1.5 toward 0 over about 0.2
	/// seconds.
	/// </summary>
	IEnumerator MoveBackCR()
	{
		float timer = 0.2f;
		while ( timer > 0 )
		{
			xForm.localPosition = Vector3.Lerp( new Vector3( xForm.localPosition.x, xForm.localPosition.y, 0 ), new Vector3( xForm.localPosition.x, xForm.localPosition.y, -1.5f ), timer / 0.2f );
			timer -= Time.deltaTime;
			yield return null;
		}
	}
	
	public void OnExitFocusZoneRight()
	{
		ScaleDownToOriginalScale();
		if ( coverFlowBehavior )
		{
			MoveBack();
			RotateTo( localRotationForward );
		}
		if ( textMesh )
		{
			textMesh.gameObject.SetActiveRecursively( false );
		}
	}
	
	/// <summary>
	/// Only this item's own cached collider counts as a click on it.
	/// </summary>
	public bool CheckIfClicked( Collider hitCollider )
	{
		if ( hitCollider == buttonCollider )
		{
			return true;
		}
		return false;
	}
	
	public bool ControlIsEnabled 
	{
		get
		{
			return isControlEnabled;
		}
		set
		{
			isControlEnabled = value;
		}
	}
	
	public bool Selected 
	{
		get
		{
			return selected;
		}
		set
		{
			selected = value;
			if ( selected )
			{
				if ( unlocked )
				{
				}
			}
			else
			{
			}
		}
	}
	
	/// <summary>
	/// percent is a multiplier on the starting scale: 0.5 halves it and 1 restores it.
	/// </summary>
	public void ChangeScaleTo( float percent )
	{
		xForm.localScale = initialScale * percent;
	}
	
	public void ChangeScaleTo( Vector3 aNewScale )
	{
		xForm.localScale = aNewScale;
	}
	
	public void MoveOnZ( float to )
	{
		xForm.localPosition = new Vector3( xForm.localPosition.x, xForm.localPosition.y, to );
	}
}
