/*
 * Opens and closes a sliding panel of extra buttons from one activation button. Opening activates
 * the background, plays its scaling animation from the start, and shows the buttons only when the
 * animation ends. Closing hides the buttons at once, plays the reverse animation, then deactivates
 * the background. Both steps run as coroutines started by name, and each start first stops both,
 * so only one of them runs at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SliderMenu : MonoBehaviour
{
	public Button activationButton;
	public List<Button> buttons;
	public GameObject slidingBackground;
	
	private void Awake()
	{
		// Subscribed once, in Awake, for the life of this object.
		activationButton.clicked += OnActivationButtonClicked;
	}
	
	private void OnEnable() {
		// Every enable starts the menu closed, with no animation.
		foreach ( Button buttonInOptions in buttons )
		{
			if ( buttonInOptions )
			{
				buttonInOptions.gameObject.SetActiveRecursively( false );
			}
		}
		slidingBackground.SetActiveRecursively( false );
	}
	
	IEnumerator HideExtraButtons()
	{
		foreach ( Button buttonInOptions in buttons )
		{
			if ( buttonInOptions )
			{
				buttonInOptions.gameObject.SetActiveRecursively( false );
			}
		}
		slidingBackground.animation[ "MainMenuScalingButtonReverse" ].time = 0;
		slidingBackground.animation.Play( "MainMenuScalingButtonReverse" );
		// Waits for the clip's full length so the background stays active until the reverse
		// animation has played out.
		yield return new WaitForSeconds( slidingBackground.animation[ "MainMenuScalingButtonReverse" ].length );
		slidingBackground.gameObject.SetActiveRecursively( false );
	}
	
	IEnumerator ShowExtraButtons()
	{
		slidingBackground.SetActiveRecursively( true );
		slidingBackground.animation[ "MainMenuScalingButton" ].time = 0;
		slidingBackground.animation.Play( "MainMenuScalingButton" );
		yield return new WaitForSeconds( slidingBackground.animation[ "MainMenuScalingButton" ].length );
		foreach ( Button buttonInOptions in buttons )
		{
			if ( buttonInOptions )
			{
				buttonInOptions.gameObject.SetActiveRecursively( true );
			}
		}
	}
	
	public void HideSlidingElements()
	{
		StopCoroutine("ShowExtraButtons");
		StopCoroutine("HideExtraButtons");
		StartCoroutine("HideExtraButtons");
	}
	
	void OnActivationButtonClicked( object sender, System.EventArgs eventArgs)
	{
		// An active background that is not playing its reverse means the menu is open or opening,
		// so a click closes it; while it closes, a click opens it again.
		if ( slidingBackground.gameObject.active && !slidingBackground.animation.IsPlaying( "MainMenuScalingButtonReverse" ) )
		{
			HideSlidingElements();
		}
		else
		{
			StopCoroutine("HideExtraButtons");
			StopCoroutine("ShowExtraButtons");
			StartCoroutine("ShowExtraButtons");
		}
	}
}
