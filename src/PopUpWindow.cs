/*
 * Base popup window: it holds the title and description text and routes background and share
 * button clicks to actions set from outside. It also stores an integer that the share action
 * receives. Awake records the starting scale that scale-in tweens grow to. The share button is
 * kept only when the integration flag is on and a share action is already assigned at Awake;
 * otherwise it is destroyed. Both click handlers ignore presses while inDelayTime is set, and
 * DelayTimer holds that flag for a given span of real time.
 */
using System;
using System.Collections;
using UnityEngine;

public class PopUpWindow : MonoBehaviour
{
	public TextMesh title;
	public TextMesh description;
	public Button backgroundButton;
	public Button buttonPost2Facebook;
	public PopUpWindow.PostMessage2Facebook onPost2FacebookAction;
	private Vector3 initscale;
	private System.EventHandler backGroundButtonAction;
	protected bool inDelayTime;
	
	public bool InDelayTime
	{
		get
		{
			return inDelayTime;
		}
	}
	
	/// <summary>
	/// The integer passed to the share action; the popup system writes a score, a level number or a
	/// character number here.
	/// </summary>
	public int PopupData
	{
		get;
		set;
	}
	
	public Vector3 InitScale
	{
		get
		{
			return initscale;
		}
	}
	
	public virtual void Awake()
	{
		initscale = base.transform.localScale;
		if (backgroundButton)
		{
			// Subscribes the private relay, so the action can be swapped later through
			// SetBackGroundButtonAction.
			backgroundButton.clicked += OnBackGroundButtonPressed;
		}
		if (GConst.UseFacebookIntegration)
		{
			if (buttonPost2Facebook != null)
			{
				if (onPost2FacebookAction != null)
					buttonPost2Facebook.clicked += onPost2FacebookPressed;
				else
					GameObject.Destroy(buttonPost2Facebook.gameObject);
			}
		}
		else
		{
			if (buttonPost2Facebook != null)
				GameObject.Destroy(buttonPost2Facebook.gameObject);
		}
	}
	
	public virtual void Initiate(){
		
	}
	
	public void onPost2FacebookPressed(object sender, System.EventArgs args)
	{
		// Clicks during the delay, or with no action, do nothing.
		if(!inDelayTime && onPost2FacebookAction!=null)
		{
			onPost2FacebookAction(PopupData);
		}
	}
	
	/// <summary>
	/// Without a background button the action is dropped and not stored.
	/// </summary>
	public void SetBackGroundButtonAction(EventHandler action)
	{
		if (backgroundButton)
		{
			backGroundButtonAction = action;
		}
	}
	
	public void SetHideDelay(float delay)
	{
		
	}
	
	public void SetTitle(string title)
	{
		if (this.title)
		{
			TextMeshExtensions.SetText(this.title, title, true);
		}
	}
	
	public void SetMessage(string message)
	{
		if (this.description)
		{
			TextMeshExtensions.SetText(this.description, message, true);
		}
	}
	
	private void OnBackGroundButtonPressed(object sender, EventArgs args)
	{
		if (!inDelayTime && backGroundButtonAction != null)
		{
			backGroundButtonAction(sender, args);
		}
	}
	
	/// <summary>
	/// Subclasses override this to clear their own handlers. Resetting the delay flag lets clicks
	/// through at once.
	/// </summary>
	public virtual void ClearAllEvents()
	{
		backGroundButtonAction = null;
		inDelayTime = false;
	}
	
	/// <summary>
	/// backgroundButton must be assigned here. The share button may already have been destroyed,
	/// and Unity's null check covers that.
	/// </summary>
	public virtual void OnScaleChangeFinished(object sender, EventArgs args)
	{
		this.backgroundButton.ComputeRectangleBoundaries();
		if (this.buttonPost2Facebook != null)
			this.buttonPost2Facebook.ComputeRectangleBoundaries();
	}
	
	/// <summary>
	/// Measured in real time, so it also runs while the time scale is 0. With a delay of 2, clicks
	/// are ignored for about 2 real seconds.
	/// </summary>
	private IEnumerator DelayTimer(float delay)
	{
		inDelayTime = true;
		float lastTime = Time.realtimeSinceStartup;
		while(delay > Time.realtimeSinceStartup - lastTime)
			yield return null;
		inDelayTime = false;
	}
	
	/// <summary>
	/// Receives PopupData when the share button is pressed.
	/// </summary>
	public delegate void PostMessage2Facebook(int data);
	
}
