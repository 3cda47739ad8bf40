/*
 * Shows the base message, then binds each non-null handler to the window button with the same
 * array index. Null entries are skipped, so that button gets no action from this message.
 */
using System;
using UnityEngine;

public class PopUpMessageWithManyButtons : PopUpMessage
{
	public System.EventHandler[] onButtonPressedEvents;
	
	public override void Show()
	{	
		base.Show();
        for (int i = 0; i < onButtonPressedEvents.Length; i++)
        {
            EventHandler action = onButtonPressedEvents[i];
            if (action != null)
                ((PopUpWithManyButtons)popUpWindow).SetButtonAction(i, action);
        }
	}
}
