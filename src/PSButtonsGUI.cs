/*
 * Tutorial overlay that blinks the on-screen prompts for moving, shooting and jumping.
 * ShowButtonsGUI starts a blink coroutine per requested prompt and shows its text. Each Hide
 * method stops that coroutine and hides its parts. The text objects' active flags are the shared
 * state: once all three texts are inactive, the whole overlay destroys itself.
 */
using UnityEngine;
using System.Collections;

public class PSButtonsGUI : MonoBehaviour {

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
		// The coroutines are started by name, so they must also be stopped by the same name
		// string.
		this.StopCoroutine("BlinkMovement");
		textMove.gameObject.active = false;
		buttonRight.transform.parent.gameObject.SetActiveRecursively(false);
		// The overlay is destroyed only when the other two prompts are already hidden.
		if(!textJump.gameObject.active && !textShoot.gameObject.active)
		{
			Destroy(gameObject);
		}
	}
	
	public void HideShoot()
	{
		this.StopCoroutine("BlinkShoot");
		textShoot.gameObject.SetActiveRecursively(false);
		buttonSquare.gameObject.SetActiveRecursively(false);
		buttonSquareOff.gameObject.SetActiveRecursively(false);
		// Shoot and jump each hide their button's parent only when the other's text is inactive;
		// the overlay is destroyed when move is gone as well.
		if(!textJump.gameObject.active)
		{
			buttonSquare.transform.parent.gameObject.SetActiveRecursively(false);
			if(!textMove.gameObject.active)
			{
				Destroy(gameObject);
			}
		}
	}
	
	public void HideJump()
	{
		this.StopCoroutine("BlinkJump");
		textJump.gameObject.SetActiveRecursively(false);
		buttonX.gameObject.SetActiveRecursively(false);
		buttonXOff.gameObject.SetActiveRecursively(false);
		if(!textShoot.gameObject.active)
		{
			buttonX.transform.parent.gameObject.SetActiveRecursively(false);
			if(!textMove.gameObject.active)
			{
				Destroy(gameObject);
			}
		}
	}
	
	public void ShowButtonsGUI(bool showMove, bool showShoot, bool showJump)
	{
		if(showMove)
		{
			// Stopped before restarting so a repeated call does not run two blink loops on the
			// same buttons.
			this.StopCoroutine("BlinkMovement");
			this.StartCoroutine("BlinkMovement");
			textMove.gameObject.active = true;
		}
		if(showShoot)
		{
			this.StopCoroutine("BlinkShoot");		
			this.StartCoroutine("BlinkShoot");
			textShoot.gameObject.active = true;
		}
		if(showJump)
		{
			this.StopCoroutine("BlinkJump");
			this.StartCoroutine("BlinkJump");
			textJump.gameObject.SetActiveRecursively(true);
		}
	}
	
	/// <summary>
	/// Loops until stopped, swapping the on and off images every 0.4 seconds, a full blink of 0.8
	/// seconds; movement starts in the off state.
	/// </summary>
	private IEnumerator BlinkMovement()
	{
		while(true)
		{
			buttonRight.gameObject.active = false;
			buttonLeft.gameObject.active = false;
			buttonRightOff.gameObject.active = true;
			buttonLeftOff.gameObject.active = true;
			
			yield return new WaitForSeconds(0.4f);
				
			buttonRight.gameObject.active = true;
			buttonLeft.gameObject.active = true;
			buttonRightOff.gameObject.active = false;
			buttonLeftOff.gameObject.active = false;
			
			yield return new WaitForSeconds(0.4f);

		}
	}
	
	/// <summary>
	/// Jump starts in the on state, unlike movement and shoot.
	/// </summary>
	private IEnumerator BlinkJump()
	{
		while(true)
		{
			buttonX.gameObject.SetActiveRecursively(true);
			buttonXOff.gameObject.SetActiveRecursively(false);
			
			yield return new WaitForSeconds(0.4f);
			
			buttonX.gameObject.SetActiveRecursively(false);	
			buttonXOff.gameObject.SetActiveRecursively(true);
			
			yield return new WaitForSeconds(0.4f);

		}
	}
	
	/// <summary>
	/// Shoot starts in the off state, like movement.
	/// </summary>
	private IEnumerator BlinkShoot()
	{
		while(true)
		{
			buttonSquare.gameObject.SetActiveRecursively(false);	
			buttonSquareOff.gameObject.SetActiveRecursively(true);
			
			yield return new WaitForSeconds(0.4f);
			
			buttonSquare.gameObject.SetActiveRecursively(true);
			buttonSquareOff.gameObject.SetActiveRecursively(false);
	
			yield return new WaitForSeconds(0.4f);

		}
	}
}
