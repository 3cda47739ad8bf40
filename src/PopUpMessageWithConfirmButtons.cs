using UnityEngine;
using System;

public class PopUpMessageWithConfirmButtons : PopUpMessage {
	public EventHandler onPositiveButtonPressed;
	public EventHandler onNegativeButtonPressed;
	public Texture thumbTexture;
	
	/// <summary>
	/// Runs the base popup first, then wires the optional confirm and cancel actions and a
	/// thumbnail. popUpWindow must be a PopUpWithConfirmButtons, or the casts fail.
	/// </summary>
	public override void Show ()
	{
		base.Show ();
		if(onPositiveButtonPressed != null)
		{
			((PopUpWithConfirmButtons)popUpWindow).SetPostitiveButtonAction(onPositiveButtonPressed);
		}
		if(onNegativeButtonPressed != null)
		{
			((PopUpWithConfirmButtons)popUpWindow).SetNegativeButtonAction(onNegativeButtonPressed);
		}
		// The thumbnail is set only when the window has a thumbRenderer; a missing thumbTexture
		// then logs a warning and leaves the old texture.
		if(((PopUpWithConfirmButtons)popUpWindow).thumbRenderer)
		{
			if(thumbTexture != null)
			{
				((PopUpWithConfirmButtons)popUpWindow).thumbRenderer.material.SetTexture("_MainTex", thumbTexture);
			}
			else
			{
				DebugMuffin.LogWarning("thumbTexture not set on message showing a thumbnail image");
			}
		}
	}
}
