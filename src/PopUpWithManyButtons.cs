/*
 * Every button shares one click handler, which looks up the clicked button's index and runs that
 * slot's action, unless the window is in its delay time. Awake sizes the action array, so
 * SetButtonAction must come after Awake.
 */
using UnityEngine;
using System;

/// <summary>
/// A popup with a row of buttons; SetButtonAction gives slot i (buttons[i]) its action.
/// </summary>
public class PopUpWithManyButtons : PopUpWindow
{
	public Button[] buttons;
	private EventHandler[] buttonActions;
	
	public override void Awake()
	{
		base.Awake();
		buttonActions = new EventHandler[buttons.Length];
		foreach (Button button in buttons)
		{
			button.clicked += OnButtonPressed;
		}
	}
	
	public void SetButtonAction(int slot, EventHandler action)
	{
		buttonActions[slot] = action;
	}
	
	private void OnButtonPressed(object sender, EventArgs args)
	{
		// Matches the sender against buttons, so clicking buttons[2] runs buttonActions[2].
		EventHandler action = buttonActions[Array.IndexOf(buttons, sender)];
		if (!inDelayTime && action != null)
		{
			action(sender, args);
		}
	}
	
	public override void OnScaleChangeFinished(object sender, EventArgs args)
	{
		base.OnScaleChangeFinished(sender, args);
		foreach (Button button in buttons)
		{
			button.ComputeRectangleBoundaries();
		}
	}
}
