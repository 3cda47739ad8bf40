/*
 * Plain data object, not a component. It holds a popup's text, sound and callbacks and pushes them
 * onto an assigned PopUpWindow when Show is called. popUpWindow must be set before Show or Hide.
 */
using UnityEngine;
using System;

public class PopUpMessage {
	public bool showFairy;
	public string title;
	public string description;
	
	public AudioClip soundAppear;
	public PopUpWindow popUpWindow;
	public EventHandler onBackgroundButtonPressed;
	public EventHandler onMessageShow;
	
	public virtual void Show()
	{
		if(soundAppear)
		{
			// While the tutorial granny is active, the sound plays as her voice on her audio
			// source; otherwise it plays at the window's position.
			if(GamePlayController.Instance && GamePlayController.Instance.popUpSystem.tutorialGranny.active)
			{
				VoiceManager.PlayLadyVoice(GamePlayController.Instance.oldLadyAudioSource, soundAppear);
			}
			else
			{
				AudioUtils.PlayClipAtPoint(soundAppear, popUpWindow.transform.position);
			}			
		}
		// A null title or description leaves the window's current text in place.
		if(title != null)
		{
			popUpWindow.SetTitle(title);
		}
		if(description != null)
		{
			popUpWindow.SetMessage(description);
		}
		// The window is activated before onMessageShow fires, so handlers see it visible.
		popUpWindow.gameObject.SetActiveRecursively(true);
		if(onMessageShow != null)
		{
			onMessageShow(this, null);
		}
		if(onBackgroundButtonPressed != null)
		{
			popUpWindow.SetBackGroundButtonAction(onBackgroundButtonPressed);
		}
	}
	
	public void Hide()
	{
		popUpWindow.gameObject.SetActiveRecursively(false);
	}
}
