/*
 * Shows the base message, then puts the thumbnail on the thumb renderer's material. It logs an
 * error when either the texture or the renderer is missing.
 */
using UnityEngine;

public class PopUpMessageWithThumb : PopUpMessage
{
	public Texture thumbTexture;
	
	public override void Show()
	{
		base.Show();
		if (thumbTexture && ((PopUpWithThumbMaterial)popUpWindow).thumbRenderer)
		{
			((PopUpWithThumbMaterial)popUpWindow).thumbRenderer.material.SetTexture("_MainTex", thumbTexture);
		}
		else
		{
			DebugMuffin.LogError("thumbTexture not set on message showing a thumbnail image");
		}
	}
}
