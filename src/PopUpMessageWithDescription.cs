/*
 * Popup message with a colour and a line-art thumbnail and a fade flag; its window must be a
 * PopUpWithDescription.
 */
using UnityEngine;

public class PopUpMessageWithDescription : PopUpMessage {
	public Texture thumbColorTexture;
	public Texture thumbLineTexture;
	public bool fadeToColor;
	
	public override void Show ()
	{
		base.Show ();
		((PopUpWithDescription)popUpWindow).fade = fadeToColor;
		// The colour thumbnail needs both the texture and the window's renderer; if either is
		// missing, an error is logged.
		if(thumbColorTexture && ((PopUpWithDescription)popUpWindow).thumbColorRenderer)
		{
			((PopUpWithDescription)popUpWindow).thumbColorRenderer.material.SetTexture("_MainTex", thumbColorTexture);
		}
		else
		{
			DebugMuffin.LogError("thumbColorTexture not set on message showing a thumbnail image");
		}
		
		// The line thumbnail is skipped without any log when the texture or the renderer is
		// missing.
		if(thumbLineTexture && ((PopUpWithDescription)popUpWindow).thumbLineRenderer)
		{
			((PopUpWithDescription)popUpWindow).thumbLineRenderer.material.SetTexture("_MainTex", thumbLineTexture);
		}
	}
}
