/*
 * Shows blinking key prompts for move, shoot and jump. ShowButtonsGUI turns on each requested text
 * and restarts its blink coroutine, which swaps the lit and unlit key objects every 0.4 seconds.
 * Each Hide method stops its blink, hides its text and keys, and destroys the whole object once
 * all three texts are off.
 */
using UnityEngine;

using System.Collections;

public class TutorialKeyboardGUI : MonoBehaviour 
{
	public TextMesh textJump;
	public TextMesh textShoot;
	public TextMesh textMove;
	
	public GameObject buttonX;
	public GameObject buttonSquare;
	public GameObject buttonRight;
	public GameObject buttonLeft;
	
	public GameObject buttonXOff;
	public GameObject buttonSquareOff;
	public GameObject buttonRightOff;
	public GameObject buttonLeftOff;
	
	public void HideMove()
	{
		StopCoroutine("BlinkMovement");
		textMove.gameObject.active = false;
		buttonRight.transform.parent.gameObject.SetActiveRecursively( false );
		// Whichever of the three Hide calls comes last destroys the object, in any order.
		if ( !textJump.gameObject.active && ! textShoot.gameObject.active )
		{
			Destroy( gameObject );
		}
	}
	
	public void HideShoot()
	{
		StopCoroutine("BlinkShoot");
		textShoot.gameObject.active = false;
		buttonSquare.gameObject.active = false;
		buttonSquareOff.gameObject.active = true;
		// HideJump makes the matching check on the shoot text before hiding the parent of buttonX.
		if ( !textJump.gameObject.active )
		{
			buttonSquare.transform.parent.gameObject.SetActiveRecursively( false );
			if ( !textMove.gameObject.active )
			{
				Destroy( gameObject );
			}
		}
	}
	
	public void HideJump()
	{
		StopCoroutine("BlinkJump");
		textJump.gameObject.SetActiveRecursively( false );
		buttonX.gameObject.active = false;
		buttonXOff.gameObject.active = true;
		
		if ( !textShoot.gameObject.active )
		{
			buttonX.transform.parent.gameObject.SetActiveRecursively( false );
			if ( !textMove.gameObject.active )
			{
				Destroy( gameObject );
			}
		}
	}
	
	public void ShowButtonsGUI( bool showMove, bool showShoot, bool showJump )
	{
		if ( showMove )
		{
			// Stopping before starting keeps a repeated call from running two blinks for the same
			// key.
			StopCoroutine("BlinkMovement");
			StartCoroutine("BlinkMovement");
			textMove.gameObject.active = true;
		}
		
		if ( showShoot )
		{
			StopCoroutine("BlinkShoot");
			StartCoroutine("BlinkShoot");
			textShoot.gameObject.active = true;
		}
		
		if ( showJump )
		{
			StopCoroutine("BlinkJump");
			StartCoroutine("BlinkJump");
			textJump.gameObject.SetActiveRecursively( true );
		}
	}
	
	IEnumerator BlinkMovement()
	{
		// Lit and unlit objects swap each phase, so a full cycle takes 0.8 seconds; the loop runs
		// until it is stopped by name or the object is destroyed.
		while( true )
		{
			buttonRight.gameObject.active = false;
			buttonLeft.gameObject.active = true;
			buttonRightOff.gameObject.active = true;
			buttonLeftOff.gameObject.active = false;
			yield return new WaitForSeconds( 0.4f);
			buttonRight.gameObject.active = true;
			buttonLeft.gameObject.active = false;
			buttonRightOff.gameObject.active = false;
			buttonLeftOff.gameObject.active = true;
			yield return new WaitForSeconds( 0.4f);
		}
	}
	
	IEnumerator BlinkJump()
	{
		while( true )
		{
			buttonX.gameObject.SetActiveRecursively( true );
			buttonXOff.gameObject.SetActiveRecursively( false );
			yield return new WaitForSeconds( 0.4f);
			buttonX.gameObject.SetActiveRecursively( false );
			buttonXOff.gameObject.SetActiveRecursively( true );
			yield return new WaitForSeconds( 0.4f);
		}
	}
	
	IEnumerator BlinkShoot()
	{
		while( true )
		{
			buttonSquare.gameObject.SetActiveRecursively( false );
			buttonSquareOff.gameObject.SetActiveRecursively( true );
			yield return new WaitForSeconds( 0.4f);
			buttonSquare.gameObject.SetActiveRecursively( true );
			buttonSquareOff.gameObject.SetActiveRecursively( false );
			yield return new WaitForSeconds( 0.4f);
		}
	}
	
}
