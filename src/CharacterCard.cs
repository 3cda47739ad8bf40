/*
 * Drives one character card in the level-up menu: it shows the character's property bars for the
 * current and next level, a star rating and a thumbnail, and it toggles between its slot and a
 * zoomed-in view. Awake initialises the bars, computes maxLevel and wires both buttons. Start
 * records the card's home pose. OnEnable reloads the saved level and the unlock status, then
 * refreshes the display. A slot click runs the Zoom coroutine, which tweens the card between
 * zoomedInTransform and the saved pose. The static theMenuThatIsZooming keeps every other card
 * from zooming meanwhile. The upgrade button spends level-up points to raise currentLevel and then
 * redraws through UpdateProperties.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterCard : MonoBehaviour
{
	/// <summary>
	/// Bar i pairs with propertiesNextLevel[i] and propertyValues[i]; UpdateProperties loops over
	/// properties.Count, so both other lists need at least that many entries.
	/// </summary>
	public List<ProgressBar> properties;
    public List<ProgressBar> propertiesNextLevel;

    public Button buttonUpgrade;
    public Button buttonSlot;

    public Renderer star1;
    public Renderer star2;
    public Renderer star3;

    public Material starFullMaterial;
    public Material starEmptyMaterial;
    public Material thumbLockedMaterial;
    public Material characterMaterial;

    public TextMesh textLevelZoomedIn;
    public TextMesh textCharacterDescription;

    /// <summary>
    /// Indexed by currentLevel: the entry is the price of going from currentLevel to the next
    /// level.
    /// </summary>
    public int[] pointsRequiredPerLevelUpgrade;

    [System.Serializable]
    public class MinMaxValuePair
    {
        public float minValue;
        public float maxValue;
    }

    [System.Serializable]
    public class ValueWRTLevelArray
    {
        /// <summary>
        /// Percentages, divided by 100 before they reach a progress bar; the length of element 0
        /// sets both maxLevel and MaxLevel.
        /// </summary>
        public int[] percentActiveByLevel;
    }

    public MinMaxValuePair[] minMaxValuesPerProperty;
    public ValueWRTLevelArray[] propertyValues;

    enum CharacterStatus { Locked, Unlocked }
    public int requiredPlayerLevelToUnlock = 1;
    public int muffinsRequiredToUnlock = 0;
    /// <summary>
    /// Serves as the save key for the level, and its int value forms the localisation keys for name
    /// and description.
    /// </summary>
    public PlayerType.CharacterType playerType;

    public enum UpgradeMenuState { Zooming, ZoomedIn, ZoomedOut };
    /// <summary>
    /// Stays Zooming while the coroutine runs; OnButtonSlotClicked starts no new zoom in that
    /// state.
    /// </summary>
    private UpgradeMenuState currentState = UpgradeMenuState.ZoomedOut;

	/// <summary>
	/// When false, the stars are hidden and zooming in shows the coming-soon text instead of the
	/// upgrade controls.
	/// </summary>
	public bool characterReady = true;

    private Transform xForm;

    public Transform zoomedInTransform;
    /// <summary>
    /// Made in Start as a copy of the card's initial local pose under the same parent; zoom-out and
    /// QuickZoomOut return the card to it.
    /// </summary>
    private Transform zoomedOutTransform;

    public Renderer thumbImageZoomedIn;
    public Renderer thumbImageZoomedOut;

    private CharacterStatus characterStatus;
    /// <summary>
    /// Shared by all cards: set when a card starts zooming and cleared only when it ends zoomed out
    /// or calls QuickZoomOut; while it holds another card, slot clicks are ignored.
    /// </summary>
    public static CharacterCard theMenuThatIsZooming =  null;

    /// <summary>
    /// Raised with null event args each time a locked card is clicked.
    /// </summary>
    public event System.EventHandler clickedWhenLocked;

    protected int currentLevel;
    public int CurrentLevel
    {
        get
        {
            return currentLevel;
        }
    }

    /// <summary>
    /// Set in Awake to the length of percentActiveByLevel, one more than MaxLevel; a length of 3
    /// gives maxLevel 3 and MaxLevel 2. It decides how many star objects are visible.
    /// </summary>
    private int maxLevel;

    /// <summary>
    /// Two passes: maxLevel (1 to 3) sets which stars are visible, then starsLevel sets their
    /// materials. Example: maxLevel 3 and starsLevel 2 show three stars, two full and one empty.
    /// starsLevel 0 hides all stars, and values above 3 leave the materials unchanged.
    /// </summary>
    protected virtual void SetStarsLevel(int starsLevel)
    {
		if(characterReady == false)
		{
			star1.gameObject.active = false;
            star2.gameObject.active = false;
            star3.gameObject.active = false;
			return;
		}
        // Any other maxLevel, such as 0 when propertyValues is empty, leaves visibility as it was.
        switch (maxLevel)
        {
            case 1:
                star1.gameObject.active = true;
                star2.gameObject.active = false;
                star3.gameObject.active = false;
                break;
            case 2:
                star1.gameObject.active = true;
                star2.gameObject.active = true;
                star3.gameObject.active = false;
                break;
            case 3:
                star1.gameObject.active = true;
                star2.gameObject.active = true;
                star3.gameObject.active = true;
                break;
        }
        
        switch (starsLevel)
        {
            case 0:
                star1.gameObject.active = false;
                star2.gameObject.active = false;
                star3.gameObject.active = false;
                break;
            case 1:
                star1.sharedMaterial = starFullMaterial;
                star2.sharedMaterial = starEmptyMaterial;
                star3.sharedMaterial = starEmptyMaterial;
                break;
            case 2:
                star1.sharedMaterial = starFullMaterial;
                star2.sharedMaterial = starFullMaterial;
                star3.sharedMaterial = starEmptyMaterial;
                break;
            case 3:
                star1.sharedMaterial = starFullMaterial;
                star2.sharedMaterial = starFullMaterial;
                star3.sharedMaterial = starFullMaterial;
                break;
        }
    }

	/// <summary>
	/// A locked card gives feedback (event, shake, sound, a one-second wait) and leaves
	/// currentState unchanged. Otherwise the card flips between ZoomedOut and ZoomedIn, and the
	/// buttons and key polling are moved to match the new state.
	/// </summary>
	private IEnumerator Zoom()
	{
		if(characterStatus == CharacterStatus.Locked)
		{
            if (clickedWhenLocked != null)
                clickedWhenLocked(this, null);
            iTweenExtensions.PunchRotation(gameObject, Vector3.forward * 20f, 1f, 0f);
			AudioUtils.PlayClipAtPoint(GamePlayController.Instance.pauseMenuController.upgradeNotPossibleSound, xForm.position);
			yield return new WaitForSeconds(1f);
		}																		 
		else
		{
			// Claimed before any tween, so clicks on other cards are refused for the whole
			// animation.
			theMenuThatIsZooming = this;
			if(buttonUpgrade != null)
				buttonUpgrade.gameObject.SetActiveRecursively(false);

			// Only ZoomedIn or ZoomedOut can be found here, because a click never starts Zoom
			// while the state is Zooming.
			UpgradeMenuState stateBeforeZooming = currentState;
			
			currentState = UpgradeMenuState.Zooming;
			Transform destinationMenu;
			
			if(stateBeforeZooming == UpgradeMenuState.ZoomedOut)
			{
				destinationMenu = zoomedInTransform;
	            (textLevelZoomedIn.transform.parent.parent).gameObject.SetActiveRecursively(true);
	            
		        if(characterReady == false)
		        {
			        buttonUpgrade.transform.parent.gameObject.SetActiveRecursively(false);
			        textLevelZoomedIn.gameObject.SetActiveRecursively(false);
			        textCharacterDescription.SetText("COMING_SOON_CHARACTER");
		        }
		        // Refreshes bars, text and stars before the zoomed-in details come into view.
		        UpdateProperties();
		        
			    // Background cards and the back and buy-points buttons are disabled while this
			    // card is zoomed in; the zoom-out branch enables them again.
			    GamePlayController.Instance.SetEnableCharCardsInBackground(false, this);
			    AudioUtils.PlayClipAtPointWithPitchAndVolume(GamePlayController.Instance.pauseMenuController.cardFlipSound, xForm.position, 1f, 1f);
	            GamePlayController.Instance.pauseMenuController.buttonBackFromLvlUpCharacters.enabled = false;
	            GamePlayController.Instance.pauseMenuController.buttonBuyPoints.enabled = false;
	        
				iTweenExtensions.MoveTo(gameObject, destinationMenu.position, 0.5f, 0f, EaseType.easeOutExpo);
				iTweenExtensions.ScaleTo(gameObject, destinationMenu.localScale, 0.5f, 0f, EaseType.spring);
	            iTweenExtensions.RotateTo(gameObject, destinationMenu.localEulerAngles, 0.7f, 0f, EaseType.easeOutQuint);
				// The wait equals the longest tween (the 0.7 s rotation), so the state changes
				// only after the motion ends.
				yield return new WaitForSeconds(0.7f);
			}
			else
			{
				GamePlayController.Instance.SetEnableCharCardsInBackground(true, this);
				AudioUtils.PlayClipAtPointWithPitchAndVolume(GamePlayController.Instance.pauseMenuController.cardFlipBackSound, xForm.position, 1f, 1f);
				destinationMenu = zoomedOutTransform;
				
	            // setSelectedOnEnable is off only while the back button is re-enabled, then set
	            // back to true.
	            GamePlayController.Instance.pauseMenuController.buttonBackFromLvlUpCharacters.setSelectedOnEnable = false;
	            GamePlayController.Instance.pauseMenuController.buttonBackFromLvlUpCharacters.enabled = true;
	            GamePlayController.Instance.pauseMenuController.buttonBackFromLvlUpCharacters.setSelectedOnEnable = true;
	            GamePlayController.Instance.pauseMenuController.buttonBuyPoints.enabled = true;
	            
				iTweenExtensions.MoveTo(gameObject, destinationMenu.position, 0.5f, 0f, EaseType.easeOutExpo);
				iTweenExtensions.ScaleTo(gameObject, destinationMenu.localScale, 0.5f, 0f, EaseType.spring);
				iTweenExtensions.RotateTo(gameObject, destinationMenu.localEulerAngles, 0.5f, 0f, EaseType.spring);
				// The details panel is hidden only after the tweens finish, so it stays visible
				// while the card moves back.
				yield return new WaitForSeconds(0.5f);
				(textLevelZoomedIn.transform.parent.parent).gameObject.SetActiveRecursively(false);
			}
			
			// Sets the opposite of the starting state: ZoomedOut becomes ZoomedIn and ZoomedIn
			// becomes ZoomedOut.
			currentState = stateBeforeZooming == UpgradeMenuState.ZoomedIn ? UpgradeMenuState.ZoomedOut : UpgradeMenuState.ZoomedIn;
			
			if(buttonUpgrade != null)
			{	
				// Shown only when zoomed in, still below MaxLevel, and ready. With 3 levels
				// (MaxLevel 2), currentLevel 1 passes (2 <= 2) and currentLevel 2 fails.
				if(currentState == UpgradeMenuState.ZoomedIn && currentLevel + 1 <= MaxLevel && characterReady)
		        {
					
				    buttonUpgrade.gameObject.SetActiveRecursively(true);
				    buttonUpgrade.ComputeRectangleBoundaries();
				    // The check keeps the upgrade button from being added twice over repeated
				    // zooms.
				    if(buttonSlot.excludeButtons.Contains(buttonUpgrade) == false)
				    {
				    	buttonSlot.excludeButtons.Add(buttonUpgrade);
	                }
				    if(characterStatus == CharacterStatus.Locked)
			        {
			            textLevelZoomedIn.SetText(Language.Instance.GetText("CHARACTER_NAME_" + (int)playerType) + " - " + Language.LevelNumberLanguageOrder(Language.Instance.GetText("LEVEL"), " ", "" + (currentLevel + 1)));
			            SetStarsLevel(currentLevel + 1);
			        }
			    }
		        else
	            {
					buttonUpgrade.gameObject.SetActiveRecursively(false);
					buttonSlot.excludeButtons.Clear();
	            }
			}
			
		    // Zoomed out: selection goes back to the slot, the static lock is released, and
		    // Pause/Escape move from the slot to the menu's back button.
		    if(currentState == UpgradeMenuState.ZoomedOut)
		    {
		        Button.focusedButton.Selected = false;
		        buttonSlot.Selected = true;
		        
		        buttonSlot.ComputeRectangleBoundaries();
		        theMenuThatIsZooming = null;
		        buttonSlot.pollForKeys.Clear();
		        GamePlayController.Instance.pauseMenuController.buttonBackFromLvlUpCharacters.pollForKeys.Add(KeyCode.Pause);
		        GamePlayController.Instance.pauseMenuController.buttonBackFromLvlUpCharacters.pollForKeys.Add(KeyCode.Escape);
		        
		    }
		    else
		    {
		        // Zoomed in: the slot takes Pause/Escape from the back button, and its area
		        // becomes the whole screen, with the upgrade button held in excludeButtons.
		        buttonSlot.Selected = false;
		        if(buttonUpgrade.gameObject.active)
		            buttonUpgrade.Selected = true;
		        
		        buttonSlot.pollForKeys.Add(KeyCode.Pause);
		        buttonSlot.pollForKeys.Add(KeyCode.Escape);
		        GamePlayController.Instance.pauseMenuController.buttonBackFromLvlUpCharacters.pollForKeys.Clear();
		        buttonSlot.SetButtonBoundaries(new Rect(0, 0, Screen.width, Screen.height));
		    }
	    }
	}
    
    private void Awake()
    {
		foreach(var prop in properties)
			prop.Init();
		
		foreach(var prop in propertiesNextLevel)
			prop.Init();
		
		
        if(textCharacterDescription)
            textCharacterDescription.SetText("CHARACTER_DESCRIPTION_" + (int)playerType);
        // With an empty array, maxLevel stays 0.
        if(propertyValues.Length > 0)
	        maxLevel = propertyValues[0].percentActiveByLevel.Length;
        
		// Subscribed once per Awake; no shown code unsubscribes them.
		buttonUpgrade.clicked += OnButtonUpgradeClicked;
		buttonSlot.clicked += OnButtonSlotClicked;
    }
    /// <summary>
    /// The highest valid index into percentActiveByLevel.
    /// </summary>
    public virtual int MaxLevel{ get{ return (propertyValues[0].percentActiveByLevel.Length) - 1; } }

    /// <summary>
    /// Must run before any Zoom, which uses xForm and zoomedOutTransform.
    /// </summary>
    private void Start()
    {
        xForm = transform;
        // A new empty GameObject, a sibling of the card, holds the card's starting local position,
        // rotation and scale.
        zoomedOutTransform = new GameObject().transform;
        zoomedOutTransform.parent = xForm.parent;
        zoomedOutTransform.name = "Zoomed Out Transform for " + playerType;
        zoomedOutTransform.localPosition = xForm.localPosition;
        zoomedOutTransform.localEulerAngles = xForm.localEulerAngles;
        zoomedOutTransform.localScale =	xForm.localScale;
    }
    
    /// <summary>
    /// Runs each time the card is enabled, so the level and unlock status are read fresh. Unlocking
    /// needs both the muffin count and the player level to reach their thresholds.
    /// </summary>
    private void OnEnable()
    {   
        currentLevel = GamePlayController.Instance.PrefKeeper.GetValueCSPM<int>(playerType.ToString(), 0);
        characterStatus = (muffinsRequiredToUnlock <= GamePlayController.Instance.PrefKeeper.MuffinCount && requiredPlayerLevelToUnlock <= GamePlayController.Instance.PrefKeeper.PlayerLevel) ? CharacterStatus.Unlocked : CharacterStatus.Locked;
        
        // A locked card, or one resting in its slot, never shows the upgrade button.
        if(characterStatus == CharacterStatus.Locked || currentState == UpgradeMenuState.ZoomedOut)
        {
			if( buttonUpgrade != null )
				buttonUpgrade.gameObject.SetActiveRecursively(false);
        }
        
        UpdateProperties();
    	
        SetStarsAndMaterial();
    }

    /// <summary>
    /// Three cases: locked shows the locked thumbnail and no stars; a demo-restricted card shows a
    /// sketch texture and no stars; otherwise stars for currentLevel + 1 and the character
    /// material.
    /// </summary>
    protected virtual void SetStarsAndMaterial()
    {
        if(characterStatus == CharacterStatus.Locked)
        {
            thumbImageZoomedOut.sharedMaterial = thumbLockedMaterial;
            SetStarsLevel(0);
        }
        else if (GConst.DemoModeCharacters && CardIndex(playerType) >= GConst.DEMO_MAX_UNLOCKED_CHARACTER_ORDER_INDEX)
        {
            // Cards at or past the demo limit in the unlock order get this sketch texture on the
            // zoomed-out renderer's own material.
            Texture characterThumb = ResourceLoader.LoadLvlUpCharacterThumbSketch(playerType);
            thumbImageZoomedOut.renderer.material.SetTexture("_MainTex", characterThumb);
            SetStarsLevel(0);
        }
        else
        {
            SetStarsLevel(currentLevel + 1);
            thumbImageZoomedOut.sharedMaterial = characterMaterial;
        }
    }
    /// <summary>
    /// Returns the position of playerType in UNLOCK_ORDER. A type not in the list gets 0, so it is
    /// treated like the first card.
    /// </summary>
    private int CardIndex(PlayerType.CharacterType playerType)
    {
        for (int i = 0; i < GConst.UNLOCK_ORDER.Length; i++)
        {
            if (GConst.UNLOCK_ORDER[i] == playerType)
                return i;
        }
        return 0;
    }
    
    /// <summary>
    /// Waits one frame before it clears the slot's excluded buttons.
    /// </summary>
    public IEnumerator DeactivateUpgradeButtonsBoundariesDelayed()
    {
        yield return null;
        buttonSlot.excludeButtons.Clear();
    }
    
    protected virtual void UpdateProperties()
    {
        // Clamps to [0, length - 1], so a stored level above the table's end shows as the top
        // level.
        currentLevel = Mathf.Clamp(currentLevel, 0, propertyValues[0].percentActiveByLevel.Length - 1);
        for(int i = 0; i < properties.Count; ++i)
        {
            properties[i].UpdateProgressBar(propertyValues[i].percentActiveByLevel[currentLevel] / 100f);
            // The next-level bar index is currentLevel + 1, capped at currentLevel for a locked
            // card (the bar matches the current one) and at maxLevel - 1 otherwise. With length 3
            // and currentLevel 2, index 3 is capped to 2.
            propertiesNextLevel[i].UpdateProgressBar(propertyValues[i].percentActiveByLevel[Mathf.Clamp(currentLevel + 1, 0, characterStatus == CharacterStatus.Locked ? currentLevel : (maxLevel - 1) )]/100f);
        }
		// The Health type shows "name: N"; every other type uses the localised level wording.
		if(playerType == PlayerType.CharacterType.Health)
			textLevelZoomedIn.SetText(Language.Instance.GetText("CHARACTER_NAME_" + (int)playerType) + ": " + (currentLevel + 1));
		else																																							   
			textLevelZoomedIn.SetText(Language.Instance.GetText("CHARACTER_NAME_" + (int)playerType) + " - " + Language.LevelNumberLanguageOrder(Language.Instance.GetText("LEVEL"), " ", "" + (currentLevel + 1)));
		

        SetStarsLevel(currentLevel + 1);
        

        thumbImageZoomedIn.material = characterMaterial;
        thumbImageZoomedOut.material = characterMaterial;

        // True only at the top level (currentLevel = length - 1). There the button is hidden and
        // its exclusion cleared a frame later; otherwise the label shows
        // pointsRequiredPerLevelUpgrade[currentLevel].
        if(currentLevel + 1 > (propertyValues[0].percentActiveByLevel.Length - 1) && buttonUpgrade != null)
        {
			buttonUpgrade.gameObject.SetActiveRecursively(false);
            StartCoroutine(DeactivateUpgradeButtonsBoundariesDelayed());
		}
		else if(buttonUpgrade != null)
		{
			buttonUpgrade.buttonText.SetText(Language.Instance.GetText("UPGRADE") + "\n" + pointsRequiredPerLevelUpgrade[currentLevel] + " " + Language.Instance.GetText("POINTS"));
			
		}
    }
	
	/// <summary>
	/// With enough points, the cost is deducted, the level is raised and redrawn, and the change is
	/// logged and reported. Example: 10 points against a cost of 4 leaves 6. Without enough points,
	/// a one-time hint popup appears and a failure sound plays.
	/// </summary>
	protected void OnButtonUpgradeClicked(object sender, System.EventArgs args)
	{
		if(GamePlayController.Instance.PrefKeeper.LevelUpPoints >= pointsRequiredPerLevelUpgrade[currentLevel])
        {
            if(GamePlayController.Instance.pauseMenuController.upgradeSound)
                AudioUtils.PlayClipAtPoint(GamePlayController.Instance.pauseMenuController.upgradeSound, xForm.position);
            
            int remainingPoints = GamePlayController.Instance.PrefKeeper.LevelUpPoints - pointsRequiredPerLevelUpgrade[currentLevel];
            // The remaining points are written both to saved prefs and to the in-memory PrefKeeper
            // value.
            GamePlayController.Instance.PrefKeeper.SetValueCS<int>("L.U.P.", remainingPoints);
            GamePlayController.Instance.PrefKeeper.LevelUpPoints = remainingPoints;
            currentLevel++;
            UpdateProperties();
            // Logs the new level 1-based, after the increment.
            Analytics.logEvent("UPGRADEMENU", "UPGRADE", (currentLevel+1).ToString(), playerType.ToString(), 1);
            GamePlayController.Handler.OnCharacterLevelUpdate((int)playerType, currentLevel);

            if (GamePlayController.Instance)            
                GamePlayController.Instance.pauseMenuController.RefreshPointsText();
        }
        else
        {
            // The saved flag makes the buy-points hint appear only once.
            if (GamePlayController.Instance.PrefKeeper.GetValueCS<bool>("TutMsgShownMONEY", false) == false)
            {
                GamePlayController.Instance.popUpSystem.AddSimpleMessage(Language.Instance.GetText("YOU_CAN_BUY_PTS_FOR_THAT"),new System.EventHandler(GamePlayController.Instance.eventsHandler.OnPopUpHideOnClickClicked),GamePlayController.Instance.popUpSystem.popupSimple, false);
                GamePlayController.Instance.popUpSystem.ShowAllMessages();
                GamePlayController.Instance.PrefKeeper.SetValueCS<bool>("TutMsgShownMONEY", true);
            }

            if (GamePlayController.Instance.pauseMenuController.upgradeNotPossibleSound)
                AudioUtils.PlayClipAtPoint(GamePlayController.Instance.pauseMenuController.upgradeNotPossibleSound, xForm.position);
        }
	}
    
    private void OnButtonSlotClicked(object sender, System.EventArgs args)
    {
        // An unlocked card past the demo limit opens the buy-more-characters popup instead of
        // zooming.
        if (GConst.DemoModeCharacters && CardIndex(playerType) >= GConst.DEMO_MAX_UNLOCKED_CHARACTER_ORDER_INDEX
        && characterStatus != CharacterStatus.Locked)
        {
            GamePlayController.Instance.pauseMenuController.ShowBuyMoreCharactersPopUp(true);
        }
        else if (theMenuThatIsZooming == null  || (theMenuThatIsZooming != null && theMenuThatIsZooming == this))
        {
            // Ignores clicks during an animation, so only one Zoom coroutine runs at a time.
            if (currentState != UpgradeMenuState.Zooming)
                StartCoroutine(Zoom());
        }
    }
    /// <summary>
    /// If the current card is zooming. Stop it and zoom out immediately
    /// </summary>
    public void QuickZoomOut()
    {
		// Stops every running tween, not only this card's, and the card's own zoom, and snaps the
		// card straight back to its slot.
		iTween.Stop();
		// This also stops a pending DeactivateUpgradeButtonsBoundariesDelayed; the next line does
		// its clearing at once.
		StopAllCoroutines();
		currentState = UpgradeMenuState.ZoomedOut;
		buttonSlot.excludeButtons.Clear();
		
		// Snaps the card to the pose saved in Start, with no tween.
		xForm.CopyTransform(zoomedOutTransform);
		theMenuThatIsZooming = null;
		buttonSlot.ComputeRectangleBoundaries();
    }
    public UpgradeMenuState CurrentState{ get{ return currentState; } }
}
