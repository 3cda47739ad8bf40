/*
 * Runs the opening tutorial. Initialize or InitializeMac sets up the prompts, either the
 * world-space move, shoot and jump objects or a spawned PSButtonsGUI, and starts CheckInput once.
 * CheckInput removes each prompt the first time the player uses that control, playing a pop sound.
 * When no prompt is left, it starts enemy and muffin spawning and clears ShowingGUI.
 * DeactivateAndDestroy removes every prompt, the spawned GUI and this component.
 */
using System.Collections;
using UnityEngine;

public class TutorialGUI : MonoBehaviour 
{
    public GameObject tutorialMove;
    public GameObject tutorialShoot;
    public GameObject tutorialJump;
    public PSButtonsGUI	psButtonsPrefab;
    public PSButtonsGUI	keyboardButtonsPrefab;
    public GameObject tutorialMuffins;
	
	public Renderer[] tutorialMuffinsRenderers;

    bool startedCheckingForInput;
	PSButtonsGUI psButtons;
    bool showingGUI = false;
	 /// <summary>
	 /// Loops once per frame while any prompt remains; destroyed Unity objects compare equal to
	 /// null, so the loop ends once every prompt is destroyed.
	 /// </summary>
	 IEnumerator CheckInput()
	{
		startedCheckingForInput = true;
		while ( tutorialJump || tutorialMove || tutorialShoot || psButtons )
		{
			// A control counts as tried on a nonzero horizontal movement, a nonzero vertical
			// movement or a set shoot button, read from the player controller when there is one.
			if ( tutorialMove || ( psButtons && psButtons.textMove.gameObject.active ) )
			{
				if ( GamePlayController.Instance.playerController && GamePlayController.Instance.playerController.movementVector.x != 0 )
				{
					
					AudioUtils.PlayClipAtPoint( GamePlayController.Instance.soundPop, Vector3.zero );
					
					if ( psButtons )
					{
						psButtons.HideMove();
					}
					
					if ( tutorialMove )
					{
						Destroy( tutorialMove );
					}
				}
			}
			
			if ( tutorialJump || ( psButtons && psButtons.textJump.gameObject.active ) )
			{
				if ( GamePlayController.Instance.playerController && GamePlayController.Instance.playerController.movementVector.y != 0 )
				{
					AudioUtils.PlayClipAtPoint( GamePlayController.Instance.soundPop, Vector3.zero );
					if ( psButtons )
					{
						psButtons.HideJump();
					}
					
					if ( tutorialJump )
					{
						Destroy( tutorialJump );
					}
				}
			}
			
			if ( tutorialShoot || ( psButtons && psButtons.textShoot.gameObject.active ) )
			{
				if ( GamePlayController.Instance.playerController && GamePlayController.Instance.playerController.shootButton )
				{
					AudioUtils.PlayClipAtPoint( GamePlayController.Instance.soundPop, Vector3.zero );
					if ( psButtons )
					{
						psButtons.HideShoot();
					}
					
					if ( tutorialShoot )
					{
						Destroy( tutorialShoot );
					}
				}
			}
			
			yield return null;
		}
		
		if ( psButtons )
		{
			Destroy( psButtons );
		}
		
		// Spawning waits until the tutorial is done, and ShowingGUI stays true until this point.
		GamePlayController.Handler.StartSpawningEnemies();
		GamePlayController.Handler.StartSpawningMuffins();
        showingGUI = false;
	}
	
	public void DeactivateAndDestroy()
	{
		if ( tutorialMove )
		{
			Destroy( tutorialMove );
		}
		if ( tutorialShoot )
		{
			Destroy( tutorialShoot );
		}
		if ( tutorialJump )
		{
			Destroy( tutorialJump );
		}
		if ( tutorialMuffins )
		{
			Destroy( tutorialMuffins );
		}
		if ( psButtons )
		{
			Destroy( psButtons.gameObject );
		}
		// Destroying this component also ends CheckInput, so spawning is not started on this path.
		Destroy( this );
	}
	
	public void ShowMuffinsText()
	{
		if ( tutorialMuffins )
		{
			foreach( Renderer renderer in tutorialMuffinsRenderers )
			{
				renderer.enabled = true;
			}
			tutorialMuffins.SetActiveRecursively( true );
		}
	}
	
	void  HideMuffinsText (){
		if ( tutorialMuffins )
		{
			foreach( Renderer renderer in tutorialMuffinsRenderers )
			{
				renderer.enabled = false;
			}
			tutorialMuffins.SetActiveRecursively( false );
		}
	}
	
	public void Initialize()
	{
        showingGUI = true;
		if ( ConditionalCompile.PSPhoneSlided )
		{
			// A round played again before every control was tried replaces the prompt it showed.
			if ( psButtons )
			{
				Destroy( psButtons.gameObject );
			}
			// On this path the world prompts are destroyed and the spawned GUI shows all three
			// controls.
			psButtons = (PSButtonsGUI)Instantiate( psButtonsPrefab );
			psButtons.ShowButtonsGUI( true, true, true );
			
			if ( tutorialMove )
			{
				Destroy( tutorialMove );
			}
			
			if ( tutorialShoot )
			{
				Destroy( tutorialShoot );
			}
			
			if ( tutorialJump )
			{
				Destroy( tutorialJump );
			}
		}
		else
		{
			if ( tutorialMove )
			{
				tutorialMove.SetActiveRecursively( true );
			}
			if ( tutorialShoot )
			{
				tutorialShoot.SetActiveRecursively( true );
			}
			if ( tutorialJump )
			{
				tutorialJump.SetActiveRecursively( true );
			}
		}
		
		HideMuffinsText();
		
		// The flag is never cleared, so a repeated call does not start a second CheckInput, and
		// once CheckInput has finished it is not started again.
		if ( !startedCheckingForInput )
		{
			StartCoroutine( CheckInput() );
		}
	}
	
	public void InitializeMac()
	{
        showingGUI = true;
		
		// This path always uses the keyboard prefab and removes the world prompts. A round played
		// again before every control was tried replaces the prompt it showed.
		if ( psButtons )
		{
			Destroy( psButtons.gameObject );
		}
		psButtons = (PSButtonsGUI)Instantiate( keyboardButtonsPrefab );
		// The spawned prompt's text meshes are registered for language updates, which the
		// Initialize path does not do.
		MonoBehaviourExtensions.AddNewTextMeshesToLanguageUpdates( psButtons.gameObject );
		psButtons.ShowButtonsGUI( true, true, true );
			
		if ( tutorialMove )
		{
			Destroy( tutorialMove );
		}
		
		if ( tutorialShoot )
		{
			Destroy( tutorialShoot );
		}
		
		if ( tutorialJump )
		{
			Destroy( tutorialJump );
		}
		
		HideMuffinsText();
		
		if ( !startedCheckingForInput )
		{
			StartCoroutine( CheckInput() );
		}
	}

	public bool ShowingGUI { get { return showingGUI; } }
}
