/*
 * Turns either a named input button or touches inside the object's on-screen rectangle into three
 * events: press begin, held, and release. SetPosition runs on every enable. It moves the object to
 * a saved viewport spot and caches its pixel rectangle for touch tests. Update hands the object to
 * ConditionalCompile. The pressingButton flag, shared by UpdatePC and UpdateTouch, lets a release
 * be raised once after holding stops.
 */
using UnityEngine;
using System;

public class GamePlayButton : MonoBehaviour {
	public event EventHandler onButtonPressed;
	public event EventHandler onButtonPressedBegin;
	public event EventHandler onFinishedPressingButton;
	
	bool pressingButton;
	string inputName;
	Rect buttonPixelBoundaries;
	Transform xForm;
	
	void Awake()
	{
		xForm = transform;
	}
	
	void Start()
	{
		// The GameObject's name is used as the input button name in UpdatePC, as well as the
		// prefix of the saved position keys.
		inputName = name;
	}

	void OnEnable()
	{
		SetPosition();
	}
	
	public void SetPosition()
	{
		// The current viewport point is the default for the keys name_X and name_Y, so a button
		// with nothing saved stays where it is.
		Vector3 pos = Camera.main.WorldToViewportPoint(xForm.position);
		Vector2 v;
		v.x = PrefsWriter.GetValue(name + "_X", pos.x);
		v.y = PrefsWriter.GetValue(name + "_Y", pos.y);
		// The depth passed is the button's z minus the camera's z: with the camera at z -10 and
		// the button at z 0 it is 10.
		transform.position = Camera.main.ViewportToWorldPoint(new Vector3(
			v.x, 
			v.y, 
			-Camera.main.transform.position.z + xForm.position.z));
		// Recomputed after the move so touch hits match the new position.
		buttonPixelBoundaries = InputManager.TranslateButtonPoz(collider, Camera.main);
	}
	
	void Update()
	{
		ConditionalCompile.UpdateGamePlayButton(this);
	}
	
	public bool UpdatePC()
	{
		bool result = false;
		// Held and release are reported only when both of these events have subscribers; otherwise
		// pressingButton is never set here.
		if(onButtonPressed != null && onFinishedPressingButton != null)
		{
			if(Input.GetButton(inputName))
			{
				onButtonPressed(null, null);
				pressingButton = true;
				result = true;
			}
			else if(pressingButton == true)
			{
				// Release fires once, on the first frame the button is no longer held after having
				// been held.
				pressingButton = false;
				onFinishedPressingButton(null, null);
			}
		}
		if(onButtonPressedBegin != null && Input.GetButtonDown(inputName))
		{
			if(onButtonPressedBegin != null)
			{
				onButtonPressedBegin(null, null);
				result = true;
			}
		}
		
		// True if the begin or held event was raised this frame.
		return result;
	}
	
	public void UpdateTouch()
	{
		if(InputGUI.touches.Count > 0)
		{
			foreach(TouchGUI touch in InputGUI.touches)
			{
				// Touches outside the cached rectangle are skipped, so a finger sliding off does
				// not release the button while any touch remains.
				if(buttonPixelBoundaries.Contains(touch.position))
				{
					if(touch.phase == TouchPhase.Began)
					{
						if(onButtonPressedBegin != null)
						{
							onButtonPressedBegin(null, null);
						}
					}
					else if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
					{
						if(onFinishedPressingButton != null)
						{
							onFinishedPressingButton(null, null);
						}
						pressingButton = false;
					}
					else
					{
						// Moved and stationary phases count as holding and fire every frame.
						if(onButtonPressed != null)
						{
							onButtonPressed(null, null);
						}
						pressingButton = true;
					}
				}
			}
		}
		else if(pressingButton)
		{
			// With no touches at all, a held button is released exactly once.
			if(onFinishedPressingButton != null)
			{
				onFinishedPressingButton(null, null);
			}
			pressingButton = false;
		}
	}
}
