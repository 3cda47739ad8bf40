/*
 * Shows a status text and, on a real-time schedule, a countdown followed by a force-disconnect
 * button. The schedule keeps running while the time scale is zero. SetActive(true) hides the
 * countdown text, the paper message and the button, then restarts ShowForceDisconnectButton. That
 * coroutine stays silent for five seconds and counts down the rest of showDisconnectDelay. It then
 * reveals the button, whose clicks go to the handler stored by SetForceDisconnectButtonAction.
 */
using System;
using System.Collections;
using UnityEngine;

public class PopUpStatusWindow : MonoBehaviour
{
	/// <summary>
	/// Seconds of silence after the window shows before the hiding countdown starts.
	/// </summary>
	private const float showHidingMessageDelay = 5f;
	public TextMesh hideTimerText;
	public TextMesh description;
	public Button forceDisconnectButton;
	public GameObject paperHideMessage;
	private EventHandler forceDisconnectButtonAction;
	public float showDisconnectDelay = 15f;
	
	public void Awake()
	{
		// The subscription is made once per component. The handler is looked up at click time, so
		// it can be replaced later without resubscribing.
		this.forceDisconnectButton.clicked += new EventHandler(OnForceDisconnectButtonPressed);
	}
	
	public void SetMessage(string message)
	{
		if (this.description)
		{
			TextMeshExtensions.SetText(this.description, message, true);
		}
	}
	
	/// <summary>
	/// Polls realtimeSinceStartup every frame instead of using WaitForSeconds, because the popup
	/// system sets the time scale to 0 while this window is up.
	/// </summary>
	private IEnumerator RealTimePause(float amount)
	{
		float destinationTime = Time.realtimeSinceStartup + amount;
		
		while(Time.realtimeSinceStartup <= destinationTime)
		{
			yield return null;
		}
	}
	
	public void SetActive(bool aValue)
	{
		// Deactivating takes the whole window down, and the running coroutine stops with it.
		base.gameObject.SetActiveRecursively(aValue);
		if (aValue)
		{
			if (this.paperHideMessage)
			{
				this.paperHideMessage.active = false;
			}

			if (this.hideTimerText)
			{
				this.hideTimerText.gameObject.SetActiveRecursively(false);
			}

			if (this.forceDisconnectButton)
			{
				this.forceDisconnectButton.gameObject.SetActiveRecursively(false);
			}

			// Restarting by name makes every show begin the full five-second silence again,
			// instead of continuing an older countdown.
			base.StopCoroutine("ShowForceDisconnectButton");
			base.StartCoroutine("ShowForceDisconnectButton");
		}
	}
	
	private IEnumerator ShowForceDisconnectButton()
	{
		//after 5 seconds START THE COUNTDOWN TO DISCONNECT!
		yield return base.StartCoroutine("RealTimePause", showHidingMessageDelay);
		
		// With the default 15 seconds, timer starts at 10 and the text reads 10, 9, … 1, one real
		// second each. The button appears about 15 seconds after showing. A delay of 5 or less
		// skips the countdown, and the button appears after the five-second pause.
		float timer = this.showDisconnectDelay - showHidingMessageDelay;
		while (timer > 0f)
		{
			this.hideTimerText.gameObject.SetActiveRecursively(true);
			if (this.paperHideMessage)
			{
				this.paperHideMessage.active = true;
			}
			this.hideTimerText.text = Language.Instance.GetText("HIDING_IN") + " " + timer.ToString();
			yield return base.StartCoroutine("RealTimePause", 1f);
			// A fractional start such as 7.5 counts 7.5, 6.5 … 0.5 and then stops.
			timer--;
		}
		
		this.hideTimerText.gameObject.SetActiveRecursively(false);
		if (this.forceDisconnectButton)
		{
			this.forceDisconnectButton.gameObject.SetActiveRecursively(true);
		}
	}

	public void SetForceDisconnectButtonAction(EventHandler action)
	{
		forceDisconnectButtonAction = action;
	}
	
	/// <summary>
	/// Clicks do nothing until an action has been set.
	/// </summary>
	private void OnForceDisconnectButtonPressed(object sender, EventArgs args)
	{
		if (forceDisconnectButtonAction != null)
		{
			forceDisconnectButtonAction(sender, args);
		}
	}
}
