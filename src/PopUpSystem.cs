/*
 * Queues popup messages and shows them one at a time over a grey background, freezing play while
 * one is open. Each Add method builds a PopUpMessage or a subtype and fills its fields; some also
 * write share data and a share handler onto the window. The message is then appended to
 * messageList. ShowAllMessagesCR walks that list through messageIndex and waits while a message is
 * open here or in an excluded system. ShowMessageInternal scales the window in, and
 * OnCompleteScaleIn then disables buttons of the pause menu underneath. HidePopUpMessage
 * re-enables those buttons and hands off to the game handler, while OnCompleteFadeOut clears the
 * showing state and resumes play. Achievements have their own queue, which slides one shared
 * window on and off screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PopUpSystem : MonoBehaviour
{
	/// <summary>
	/// The queue of this system waits while any listed system reports IsShowingMessage. Every entry
	/// must be assigned.
	/// </summary>
	public PopUpSystem[] excludedPopUps;
	/// <summary>
	/// Duration given to the scale-in tween of each queued window.
	/// </summary>
	public float fadeTime;
	/// <summary>
	/// Time for one achievement slide. Each achievement takes slideTime on, slideTime off plus 0.5
	/// seconds, and an extra slideTime wait: with 1, that is 3.5 seconds.
	/// </summary>
	public float slideTime = 1f;
	public PopUpWindow popupLevelUnlocked;
	public PopUpWithDescription popupWithThumbAndDescription;
	public PopUpWindow popupSimple;
	public PopUpStatusWindow popupStatusMessage;
	public PopUpWindowWithHighScore popupHighScore;
	public PopUpWithConfirmButtons popupWithThumbAndConfirmButtons;
	public PopUpWithManyButtons popupRateGame;
	public PopUpWithConfirmButtons popupWithDescriptionAndConfirmButtons;
	public PopUpWithManyButtons popupWithThreeButtons;
	public PopUpWindow popupAchievement;
	public PopUpWithConfirmButtons popupPrestigeModeChoosePrefab;
	public PopUpWithImages popupTutorialWithImagePrefab;
	public Transform achivementOnSceenPos;
	public Transform achivementOffSceenPos;
	public AudioClip soundUnlock;
	public AudioClip soundAchivement;
	public Transform backgroundGrey;
	public GameObject tutorialGranny;
	/// <summary>
	/// Entries are never removed, so indexes stay stable. messageIndex points at the next entry to
	/// show, and shownMessageIndexes records the indexes already popped.
	/// </summary>
	private List<PopUpMessage> messageList;
	private List<PopUpMessage> messageAchievementsList;
	private List<int> shownMessageIndexes;
	/// <summary>
	/// Filled when a window finishes scaling in and read when the popup is hidden, so the same
	/// buttons come back.
	/// </summary>
	private List<Button> buttonsThatNeedToBeEnabledBack = new List<Button>();
	private int messageIndex;
	/// <summary>
	/// True from ShowMessageInternal until OnCompleteFadeOut. It holds the queue back and is what
	/// other systems read through IsShowingMessage.
	/// </summary>
	private bool showingMessage;
	private bool blockButtons;
	private PopUpWithImages popupTutorialWithImage;
	private PopUpWithConfirmButtons popupPrestigeModeChoose;
	private PopUpWindow windowCurrentlyShowing;
	private bool showingAchievementsMessage;
	
	/// <summary>
	/// Builds the window from its prefab on first use, registers its text meshes for language
	/// updates and keeps it inactive until shown. Unity's boolean check on the cached instance is
	/// false once it has been destroyed, so a destroyed window is rebuilt.
	/// </summary>
	public PopUpWithConfirmButtons PopupPrestigeModeChoose
	{
		get
		{
			if (popupPrestigeModeChoose)
				return popupPrestigeModeChoose;
			popupPrestigeModeChoose = (PopUpWithConfirmButtons)GameObject.Instantiate(popupPrestigeModeChoosePrefab);
			popupPrestigeModeChoose.gameObject.AddNewTextMeshesToLanguageUpdates();
			popupPrestigeModeChoose.gameObject.SetActiveRecursively(false);
			return popupPrestigeModeChoose;
		}
	}
	
	/// <summary>
	/// Same lazy build as PopupPrestigeModeChoose, for the tutorial image window.
	/// </summary>
	public PopUpWithImages PopupTutorialWithImage
	{
		get
		{
			if (popupTutorialWithImage)
				return popupTutorialWithImage;
			popupTutorialWithImage = (PopUpWithImages)GameObject.Instantiate(popupTutorialWithImagePrefab);
			popupTutorialWithImage.gameObject.AddNewTextMeshesToLanguageUpdates();
			popupTutorialWithImage.gameObject.SetActiveRecursively(false);
			return popupTutorialWithImage;
		}
	}
	
	public bool BlockButtons
	{
		get
		{
			return blockButtons;
		}
		set
		{
			blockButtons = value;
		}
	}
	
	public bool ShowingMessage
	{
		get
		{
			return showingMessage;
		}
		set
		{
			showingMessage = value;
		}
	}
	
	public PopUpWindow WindowCurrentlyShowing
	{
		get
		{
			return windowCurrentlyShowing;
		}
		set
		{
			windowCurrentlyShowing = value;
		}
	}
	
	/// <summary>
	/// Returns the live list, so callers that change it change the queue itself.
	/// </summary>
	public List<PopUpMessage> MessageList
	{
		get
		{
			return messageList;
		}
	}
	
	public bool IsShowingMessage
	{
		get
		{
			return showingMessage;
		}
	}
	
	/// <summary>
	/// The lists exist only after Awake, so every Add method needs Awake to have run first.
	/// </summary>
	private void Awake()
	{
		messageList = new List<PopUpMessage>();
		messageAchievementsList = new List<PopUpMessage>();
		shownMessageIndexes = new List<int>();
		messageIndex = 0;
	}
	
	public void AddCharacterUnlockWithDescriptionMessage(Texture colorTex, int characterNr, Texture lineTex, string message, string title, System.EventHandler onBackgroundButtonPressed, PopUpWindow window, AudioClip sound)
	{
		// Uses no show callback and fades to color.
		AddCharacterUnlockWithDescriptionMessage(colorTex, characterNr, lineTex, message, title, onBackgroundButtonPressed, null, window, sound, true);
	}
	
	public void AddCharacterUnlockWithDescriptionMessage(Texture colorTex, int characterNr, Texture lineTex, string message, string title, System.EventHandler onBackgroundButtonPressed, PopUpWindow window, AudioClip sound, bool fadeToColor)
	{
		AddCharacterUnlockWithDescriptionMessage(colorTex, characterNr, lineTex, message, title, onBackgroundButtonPressed, null, window, sound, fadeToColor);
	}

	/// <summary>
	/// The share handler is written to the window when the message is queued; the character number
	/// when it shows, so each queued message shares its own character.
	/// </summary>
	public void AddCharacterUnlockWithDescriptionMessage(Texture colorTex, int characterNr, Texture lineTex, string message, string title, System.EventHandler onBackgroundButtonPressed, System.EventHandler onMessageShow, PopUpWindow window, AudioClip sound, bool fadeToColor)
	{
		PopUpMessageWithDescription popUpMessageWithDescription = new PopUpMessageWithDescription();
		popUpMessageWithDescription.title = title;
		popUpMessageWithDescription.description = message;
		popUpMessageWithDescription.thumbColorTexture = colorTex;
		popUpMessageWithDescription.thumbLineTexture = lineTex;
		popUpMessageWithDescription.onBackgroundButtonPressed = onBackgroundButtonPressed;
		// The closure captures characterNr and window. PopupData is therefore set when this
		// message appears, and a caller's onMessageShow runs after that, so it can already read
		// the value.
		popUpMessageWithDescription.onMessageShow = delegate(object sender, EventArgs ea)
		{
			window.PopupData = characterNr;
			if (onMessageShow != null)
				onMessageShow(sender, ea);
		};
		popUpMessageWithDescription.popUpWindow = window;
		popUpMessageWithDescription.soundAppear = sound;
		popUpMessageWithDescription.fadeToColor = fadeToColor;
		// Replaces any share handler the window had; every message on this window shares through
		// the character-unlock handler.
		window.onPost2FacebookAction = new PopUpWindow.PostMessage2Facebook(GamePlayController.Handler.onShareCharacterUnlocked);
		messageList.Add(popUpMessageWithDescription);
	}

	
	public void AddSimpleMessage(string message, EventHandler onBackgroundButtonPressed, PopUpWindow window, bool showFairy)
	{
		// Same as the full overload with no appear sound.
		AddSimpleMessage(message, onBackgroundButtonPressed, window, showFairy, null);
	}
	
	public void AddSimpleMessage(string message, EventHandler onBackgroundButtonPressed, PopUpWindow window, bool showFairy, AudioClip soundOnAppear)
	{
		PopUpMessage popUpMessage = new PopUpMessage();
		popUpMessage.description = message;
		popUpMessage.onBackgroundButtonPressed = onBackgroundButtonPressed;
		popUpMessage.popUpWindow = window;
		popUpMessage.showFairy = showFairy;
		popUpMessage.soundAppear = soundOnAppear;
		messageList.Add(popUpMessage);
	}
	
	public void AddHighScoreMessage(int starsToShow, int score, string title, string message, System.EventHandler onBackgroundButtonPressed, PopUpWindowWithHighScore window, AudioClip sound = null)
	{
		PopUpMessage popUpMessage = new PopUpMessage();
		popUpMessage.title = title;
		popUpMessage.description = message;
		popUpMessage.onBackgroundButtonPressed = onBackgroundButtonPressed;
		popUpMessage.popUpWindow = window;
		popUpMessage.soundAppear = sound;
		// Stars and score go onto the window when the message is queued, not when it shows. A
		// second high-score message queued for the same window overwrites them for both.
		window.SetStars(starsToShow);
		window.PopupData = score;
		window.onPost2FacebookAction = new PopUpWindow.PostMessage2Facebook(GamePlayController.Handler.onShareHighScorePressed);
		messageList.Add(popUpMessage);
	}
	
	public void AddLevelUnlockedMessage(Texture ColorTexture, int unlockedLevelNr, string title, EventHandler onBackgroundButtonPressed, PopUpWindow window, AudioClip sound)
	{
		AddLevelUnlockedMessage(ColorTexture, unlockedLevelNr, title, onBackgroundButtonPressed, null, window, sound);
	}
	
	public void AddLevelUnlockedMessage(Texture ColorTexture, int unlockedLevelNr, string title, EventHandler onBackgroundButtonPressed, EventHandler onMessageShow, PopUpWindow window, AudioClip sound)
	{
		PopUpMessageWithThumb popUpMessageWithThumb = new PopUpMessageWithThumb();
		popUpMessageWithThumb.title = title;
		popUpMessageWithThumb.onBackgroundButtonPressed = onBackgroundButtonPressed;
		popUpMessageWithThumb.popUpWindow = window;
		popUpMessageWithThumb.thumbTexture = ColorTexture;
		popUpMessageWithThumb.onMessageShow = onMessageShow;
		popUpMessageWithThumb.soundAppear = sound;
		// Also written at queue time: the window holds the level of the most recently queued
		// message for this window.
		window.PopupData = unlockedLevelNr;
		window.onPost2FacebookAction = new PopUpWindow.PostMessage2Facebook(GamePlayController.Handler.onShareLevelUnlockedPressed);
		messageList.Add(popUpMessageWithThumb);
	}
	
	public void AddLevelUnlockWithButtonsMessage(Texture ColorTexture, int unlockedLevelNr, string message, string title, EventHandler onPositiveButtonPressed, EventHandler onNegativeButtonPressed, PopUpWindow window, AudioClip sound)
	{
		PopUpMessageWithConfirmButtons popUpMessageWithConfirmButtons = new PopUpMessageWithConfirmButtons();
		popUpMessageWithConfirmButtons.title = title;
		popUpMessageWithConfirmButtons.description = message;
		popUpMessageWithConfirmButtons.onPositiveButtonPressed = onPositiveButtonPressed;
		popUpMessageWithConfirmButtons.onNegativeButtonPressed = onNegativeButtonPressed;
		popUpMessageWithConfirmButtons.popUpWindow = window;
		popUpMessageWithConfirmButtons.thumbTexture = ColorTexture;
		popUpMessageWithConfirmButtons.soundAppear = sound;
		// Queue-time write, as in AddLevelUnlockedMessage.
		window.PopupData = unlockedLevelNr;
		window.onPost2FacebookAction = new PopUpWindow.PostMessage2Facebook(GamePlayController.Handler.onShareLevelUnlockedPressed);
		messageList.Add(popUpMessageWithConfirmButtons);
	}
	
	/// <summary>
	/// Entry i of onButtonsPressed becomes the action of button i when the message shows.
	/// </summary>
	public void AddPopupWithButtonsMessage(string message, EventHandler[] onButtonsPressed, PopUpWindow window, AudioClip sound)
	{
		PopUpMessageWithManyButtons popUpMessageWithManyButtons = new PopUpMessageWithManyButtons();
		popUpMessageWithManyButtons.description = message;
		popUpMessageWithManyButtons.onButtonPressedEvents = onButtonsPressed;
		popUpMessageWithManyButtons.popUpWindow = window;
		popUpMessageWithManyButtons.soundAppear = sound;
		messageList.Add(popUpMessageWithManyButtons);
	}
	
	/// <summary>
	/// Sets no title, no PopupData and no share handler; the window keeps whatever earlier messages
	/// left there.
	/// </summary>
	public void AddPrestigeChooseWithButtonsMessage(Texture prestigeTexture, string message, EventHandler onPositiveButtonPressed, EventHandler onNegativeButtonPressed, PopUpWindow window, AudioClip sound)
	{
		PopUpMessageWithConfirmButtons popUpMessageWithConfirmButtons = new PopUpMessageWithConfirmButtons();
		popUpMessageWithConfirmButtons.description = message;
		popUpMessageWithConfirmButtons.onPositiveButtonPressed = onPositiveButtonPressed;
		popUpMessageWithConfirmButtons.onNegativeButtonPressed = onNegativeButtonPressed;
		popUpMessageWithConfirmButtons.popUpWindow = window;
		popUpMessageWithConfirmButtons.thumbTexture = prestigeTexture;
		popUpMessageWithConfirmButtons.soundAppear = sound;
		messageList.Add(popUpMessageWithConfirmButtons);
	}
	
	public void AddPrestigeConfirmWithButtonsMessage(string prestigeDescription, string confirmText, EventHandler onPositiveButtonPressed, EventHandler onNegativeButtonPressed, PopUpWindow window, AudioClip sound)
	{
		PopUpMessageWithConfirmButtons popUpMessageWithConfirmButtons = new PopUpMessageWithConfirmButtons();
		// The prestige description goes into the title slot, and the confirm text fills the body.
		popUpMessageWithConfirmButtons.title = prestigeDescription;
		popUpMessageWithConfirmButtons.description = confirmText;
		popUpMessageWithConfirmButtons.onPositiveButtonPressed = onPositiveButtonPressed;
		popUpMessageWithConfirmButtons.onNegativeButtonPressed = onNegativeButtonPressed;
		popUpMessageWithConfirmButtons.popUpWindow = window;
		popUpMessageWithConfirmButtons.soundAppear = sound;
		messageList.Add(popUpMessageWithConfirmButtons);
	}
	
	/// <summary>
	/// The window and the showing flag are recorded first, so the queue and other systems see this
	/// system as busy. message.Show fills the window before input is blocked and play is frozen.
	/// </summary>
	private void ShowMessageInternal(PopUpMessage message)
	{
		WindowCurrentlyShowing = message.popUpWindow;
		ShowingMessage = true;
		
		if (message.showFairy)
		{
			tutorialGranny.SetActiveRecursively(true);	
		}
		message.Show();
		BlockButtons = true;
		// Pause play only when the pause menu isn't open.
		if (!GamePlayController.Instance.InPauseMenu)
		{
			Time.timeScale = 0f;
			GamePlayController.Instance.playerController.controllable = false;
		}
		backgroundGrey.gameObject.SetActiveRecursively(true);
		// Starting from zero scale makes the window grow to the size captured in its Awake. The
		// tween calls OnCompleteScaleIn on this object when it ends.
		message.popUpWindow.transform.localScale = Vector3.zero;
		iTween.ScaleTo(message.popUpWindow.gameObject, message.popUpWindow.InitScale, fadeTime, true, gameObject, "OnCompleteScaleIn");
	}
	
	public void AddTutorialMessageWithImage(string message, EventHandler onBackGroundButtonPressed, PopUpWindow window, int imageIndex, AudioClip soundOnAppear)
    {
        PopUpMessageWithImage popUpMessageWithImage = new PopUpMessageWithImage();
        popUpMessageWithImage.description = message;
        popUpMessageWithImage.onBackgroundButtonPressed = onBackGroundButtonPressed;
        popUpMessageWithImage.imageToShow = imageIndex;
        popUpMessageWithImage.popUpWindow = window;
        popUpMessageWithImage.soundAppear = soundOnAppear;
        // Tutorial image messages always bring up the granny object.
        popUpMessageWithImage.showFairy = true;
        messageList.Add(popUpMessageWithImage);
    }
	
	/// <summary>
	/// Goes into the separate achievement queue and always uses popupAchievement. Nothing shows
	/// until ShowAllAchievementMessages runs.
	/// </summary>
	public void AddAchivementMessage(string message)
	{
		PopUpMessage popUpMessage = new PopUpMessage();
		popUpMessage.description = message;
		popUpMessage.popUpWindow = popupAchievement;
		messageAchievementsList.Add(popUpMessage);
	}
	
	/// <summary>
	/// Independent of the queue: showingMessage is not set, so a queued message can still pop over
	/// the status window.
	/// </summary>
	public void ShowStatusMessage(string message)
	{
		popupStatusMessage.SetMessage(message);
		// The force-disconnect handler is rebound on every show.
		popupStatusMessage.SetForceDisconnectButtonAction(new EventHandler(GamePlayController.Handler.OnButtonForceDisconnectPressed));
		popupStatusMessage.SetActive(true);
		BlockButtons = true;
        if (!GamePlayController.Instance.InPauseMenu)
        {
            Time.timeScale = 0f;
            GamePlayController.Instance.playerController.controllable = false;
        }
		backgroundGrey.gameObject.SetActiveRecursively(true);
	}
	
	public void HideStatusMessage(bool restoreTimeScale)
	{
		popupStatusMessage.SetActive(false);
		// The grey background and the block stay while a queued popup is still open.
		if (!ShowingMessage)
		{
			backgroundGrey.gameObject.SetActiveRecursively(false);
			BlockButtons = false;
		}
		// With restoreTimeScale false, the window and grey background go away but time stays at 0.
		if (!ShowingMessage && restoreTimeScale)
		{
			Time.timeScale = 1f;
			// Time resumes even inside the pause menu; only the player's control waits for the
			// menu to close.
			if (!GamePlayController.Instance.InPauseMenu)
			{
				GamePlayController.Instance.playerController.controllable = true;
			}
		}
	}
	
	public void ShowAllAchievementMessages()
	{
		base.StartCoroutine("ShowAllAchievementMessagesCR");
	}
	
	/// <summary>
	/// WaitForSeconds here follows the time scale, so the waits stall while a queued message keeps
	/// time at 0.
	/// </summary>
	private IEnumerator ShowAllAchievementMessagesCR()
	{
		// A call made while another pass runs waits here. The running pass already drains messages
		// added meanwhile, so the waiting call often finds the list empty and only toggles the
		// window.
		while(showingAchievementsMessage)
		{
			yield return new WaitForSeconds(0.5f);
		}
		
		popupAchievement.gameObject.SetActiveRecursively(true);
		while(messageAchievementsList.Count > 0)
		{
			// The foreach runs over a copy, so removing from the real list doesn't disturb it.
			// Messages added during the slides are picked up by the outer loop on its next round.
			List<PopUpMessage> tempAchievementsList = new List<PopUpMessage>(messageAchievementsList);
			showingAchievementsMessage = true;
			foreach(PopUpMessage message in tempAchievementsList)
			{
				messageAchievementsList.Remove(message);
				popupAchievement.SetMessage(message.description);
				// The scale is reset to InitScale before each slide.
				popupAchievement.transform.localScale = popupAchievement.InitScale;
				// The sequence is slide on, sound, wait slideTime, slide off, then wait 0.5 +
				// slideTime so the window is fully off before the next text.
				iTween.MoveTo(popupAchievement.gameObject, achivementOnSceenPos.position, slideTime, 0f, false, true);
				AudioUtils.PlayClipAtPoint(soundAchivement, popupAchievement.transform.position);
				yield return new WaitForSeconds(slideTime);
				iTween.MoveTo(popupAchievement.gameObject, achivementOffSceenPos.position, slideTime, 0f, false, true);
				yield return new WaitForSeconds(0.5f + slideTime);
			}
			yield return null;
		}
		
		popupAchievement.gameObject.SetActiveRecursively(false);
		showingAchievementsMessage = false;
	}
	
	public void ShowAllMessages()
	{
		base.StartCoroutine("ShowAllMessagesCR");
	}

	/// <summary>
	/// Each message waits until nothing is open here or in an excluded system, then pops. The loop
	/// ends once messageIndex reaches the count, so messages added later need another
	/// ShowAllMessages call. PopAMessage sets showingMessage at once, so a second copy of this
	/// coroutine resuming in the same frame sees it and waits.
	/// </summary>
	private IEnumerator ShowAllMessagesCR()
	{
		while(messageIndex<messageList.Count)
		{
			while(showingMessage || ExcludedPopUpsActive())
			{
				yield return new WaitForSeconds(0.5f);
			}
			PopAMessage();
		}
	}
	
	private bool ExcludedPopUpsActive()
	{
		foreach(PopUpSystem popup in this.excludedPopUps)
		{
			if (popup.IsShowingMessage)
			{
				// Logs which system is holding this one back, then stops at the first busy one.
				DebugMuffin.LogBari(base.gameObject.name + "Waiting for" + popup.gameObject.name);
				return true;
			}
		}

		return false;
	}
	
	private void PopAMessage()
	{
		if (messageIndex<messageList.Count)
		{
			PopUpMessage message = messageList[messageIndex];
			// The index is recorded before it is advanced, so AllMessagesShown counts the message
			// as shown from the moment it starts.
			shownMessageIndexes.Add(messageIndex);
			messageIndex = messageIndex + 1;
			ShowMessageInternal(message);
		}
	}
	
	/// <summary>
	/// Only buttons that are both active and enabled are disabled and recorded. A button that was
	/// already disabled stays disabled after the popup hides. Selected is read before the disable
	/// and written back after it, so the highlight state carries over.
	/// </summary>
	private void DisableAndEnableOnHidePopUp(Button aButton)
	{
		if ( aButton.gameObject.active && aButton.enabled)
		{
			bool tempSelected = aButton.Selected;
			aButton.enabled = false;
			aButton.Selected = tempSelected;
			buttonsThatNeedToBeEnabledBack.Add(aButton);
		}
	}
	
	/// <summary>
	/// Runs when the scale-in tween ends. Clear starts this popup's list fresh before the
	/// pause-menu and card buttons are collected.
	/// </summary>
	private void OnCompleteScaleIn()
	{
		buttonsThatNeedToBeEnabledBack.Clear();

		foreach(CharacterCard card in GamePlayController.Instance.pauseMenuController.characterUpgradeMenus.Items)
		{
			DisableAndEnableOnHidePopUp(card.buttonUpgrade);
			DisableAndEnableOnHidePopUp(card.buttonSlot);
		}
		
		DisableAndEnableOnHidePopUp(GamePlayController.Instance.pauseMenuController.buttonBackFromLvlUpCharacters);
		DisableAndEnableOnHidePopUp(GamePlayController.Instance.pauseMenuController.buttonLevelSelect);
		DisableAndEnableOnHidePopUp(GamePlayController.Instance.pauseMenuController.buttonLevelUpCharacters);
		DisableAndEnableOnHidePopUp(GamePlayController.Instance.pauseMenuController.buttonRestart);
		// The window recomputes its button rectangles now that it has reached full scale.
		windowCurrentlyShowing.OnScaleChangeFinished(this, EventArgs.Empty);
	}
	
	/// <summary>
	/// Re-enables only the buttons recorded at scale-in. The list is kept until the next scale-in
	/// clears it.
	/// </summary>
	public void HidePopUpMessage()
	{
		foreach(Button aButton in buttonsThatNeedToBeEnabledBack)
		{
			aButton.enabled = true;
		}
		GamePlayController.Handler.OnHidePopUpMessage(this);
	}

	/// <summary>
	/// Outside the pause menu, which manages time scale itself, resets time scale to 1 without
	/// checking the status window, so it resumes play even if a status message is still up.
	/// </summary>
	private void OnCompleteFadeOut()
	{
		// Rectangles are recomputed before the window is deactivated.
		windowCurrentlyShowing.OnScaleChangeFinished(this, EventArgs.Empty);
		windowCurrentlyShowing.gameObject.SetActiveRecursively(false);
		showingMessage = false;
		BlockButtons = false;
		if (!GamePlayController.Instance.InPauseMenu)
		{
			Time.timeScale = 1f;
			GamePlayController.Instance.playerController.controllable = true;
		}
		// Between queued messages the grey background and granny stay up. They go only once every
		// message in the list has been popped.
		windowCurrentlyShowing = null;
		if (AllMessagesShown())
		{
			tutorialGranny.gameObject.SetActiveRecursively(false);
			backgroundGrey.gameObject.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// Returns true when every index from 0 to Count − 1 is in shownMessageIndexes, and true for an
	/// empty list. Example: with 3 messages and indexes {0, 1} recorded, index 2 is missing, so the
	/// result is false.
	/// </summary>
	public bool AllMessagesShown()
	{
		bool result = true;
		for (int i = 0; i < messageList.Count; i++)
		{
			if (!shownMessageIndexes.Contains(i))
			{
				result = false;
				break;
			}
		}
		
		return result;
	}
}
