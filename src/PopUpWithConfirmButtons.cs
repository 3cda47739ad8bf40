using UnityEngine;
using System;

/// <summary>
/// A thumbnail popup with a positive and a negative button; like the background button, they
/// ignore clicks while the window is in its delay time.
/// </summary>
public class PopUpWithConfirmButtons : PopUpWithThumbMaterial
{
	public Button positiveButton;
	public Button negativeButton;
	private EventHandler positiveButtonAction;
	private EventHandler negativeButtonAction;
	
	public override void Awake()
	{
		base.Awake();
		positiveButton.clicked += OnPositiveButtonPressed;
		negativeButton.clicked += OnNegativeButtonPressed;
	}
	
	public void SetPostitiveButtonAction(EventHandler action)
	{
		positiveButtonAction = action;
	}
	
	public void SetNegativeButtonAction(EventHandler action)
	{
		negativeButtonAction = action;
	}
	
	private void OnPositiveButtonPressed(object sender, EventArgs args)
	{
		if (!inDelayTime && positiveButtonAction != null)
		{
			positiveButtonAction(sender, args);
		}
	}
	
	private void OnNegativeButtonPressed(object sender, EventArgs args)
	{
		if (!inDelayTime && negativeButtonAction != null)
		{
			negativeButtonAction(sender, args);
		}
	}
	
	public override void OnScaleChangeFinished(object sender, EventArgs args)
	{
		base.OnScaleChangeFinished(sender, args);
		positiveButton.ComputeRectangleBoundaries();
		negativeButton.ComputeRectangleBoundaries();
	}
}
