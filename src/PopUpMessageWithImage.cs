/*
 * Shows the base message, hands the window its image index, then calls Initiate.
 */
using UnityEngine;

public class PopUpMessageWithImage : PopUpMessage
{
	public int imageToShow = 1;
	
	public override void Show()
	{
		base.Show();
		((PopUpWithImages)popUpWindow).ImageToActivate = imageToShow;
		popUpWindow.Initiate();
	}
}
