/*
 * Drives the level-select screens for single player, local Wi-Fi (the WL members) and online (the
 * GC members) multiplayer, plus several option submenus, quit and outbound link buttons. Opening a
 * level-select panel calls RefreshSliderElements, which sets each thumbnail from IsLevelUnlocked
 * and re-runs that list's selected-item handler. Each handler passes its own buttons and text
 * meshes into LvlScrollListItemChanged. Unlock flags come from PrefsWriter, and the multiplayer
 * paths also accept a peer's unlock through RemotePrefs. Every play handler stores LevelToLoad as
 * the list index plus two before a level loads, and the buy-levels popup is created once and then
 * reused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

public partial class MainMenuView : MonoBehaviour
{
	#region private methods

	/// <summary>
	/// Picks one of three layouts for the chosen item: the last list entry is a "coming soon"
	/// placeholder, a locked level shows its unlock requirement and price, and an unlocked level
	/// shows the play and match buttons and the scene name. Callers pass null buttons when the
	/// local player may not start a match. The WL and GC callers pass one mesh for both aLevelInfo
	/// and aLevelName. In each branch the later SetActiveRecursively call decides, so that mesh
	/// ends up visible in both the locked and unlocked cases.
	/// </summary>
	private void LvlScrollListItemChanged(LevelScrollListitem aItem, Button aPlayButton, Button matchButton, TextMesh aLevelInfo, TextMesh aLevelName, UIScrollList aScrollList, bool useLocalPrefs)
	{
		// Moves focus to this list's nav element. The highlight is cleared on the list's current
		// SelectedItem before aItem gets it, so only one item stays lit.
		if (ConditionalCompile.UseButtonNavigation) {
			ScrollListNavElement scrollListNavElement = aScrollList.GetComponent<ScrollListNavElement>();
			if (Button.focusedButton != scrollListNavElement) {
				Button.focusedButton.Selected = false;
			}
			scrollListNavElement.Selected = true;
			scrollListNavElement.UpdateAppearanceBasedOnSelected();

			if(aScrollList.SelectedItem != null) {
				aScrollList.SelectedItem.SetHighlightEnabled(false);
			}
			aItem.SetHighlightEnabled(true);

		}
		
		
		// Re-read on every selection change, so the shown point balance follows spends made
		// elsewhere.
		if (availablePoints) {
			availablePoints.text = PrefsWriter.GetValueCS<int>("L.U.P.", 0).ToString();
					}
		// Placeholder entry, for example index 9 when the list has 10 items. It has no play
		// button, name or XP multiplier.
		if (aItem.Index == (aScrollList.Count - 1)) {
			if (aPlayButton) {
				aPlayButton.gameObject.SetActiveRecursively(false);
			}
			aLevelInfo.gameObject.SetActiveRecursively(true);
			aLevelInfo.SetText("COMING_SOON", true);
			aLevelName.gameObject.SetActiveRecursively(false);
			ShowLevelXpMultiplier(false, aItem.Index);
		}

		else if (!IsLevelUnlocked(aItem.Index, useLocalPrefs)) {
			if (aPlayButton) {
				aPlayButton.gameObject.SetActiveRecursively(false);
			}
			if(matchButton){
				ShowAcceptMultiplayerMatchMakingButton(false, true);
								}
			aLevelName.gameObject.SetActiveRecursively(false);
			ShowLevelXpMultiplier(false, 0);
			
			// With GConst.UseChineseLmMob set, the requirement text stays hidden while the rest of
			// the locked layout applies.
			if(!GConst.UseChineseLmMob){
				aLevelInfo.gameObject.SetActiveRecursively(true);
			}else{
				aLevelInfo.gameObject.SetActiveRecursively(false);
			}

			
			// Builds the price label, for example index 2 gives the localized UNLOCK, a newline,
			// then "10" and the localized POINTS.
			if (buttonForceUnlockLevel) {
				buttonForceUnlockLevel.buttonText.SetText(Language.Instance.GetText("UNLOCK") +
				                      "\n" + GetPointsForLevel(aItem.Index) + " " + Language.Instance.GetText("POINTS"), true);

			}

				
			// The second-to-last entry is unlocked only by unlocking everything, so it gets that
			// message instead of the muffin and player-level requirements.
			if(aItem.Index == (aScrollList.Count - 2))
			{
				aLevelInfo.SetText(Language.Instance.GetText("UNLOCK_ALL_AND_YOU_CAN_PLAY_IT"), true);
			}
			else 
			{
				// The format string receives the muffin count as argument 0 and the player level
				// as argument 1, both computed by DifficultyManager for this index.
				aLevelInfo.SetText(string.Format(Language.Instance.GetText("GATHER_MUFFINS_OR_REACH_CHARACTER_LEVEL_TO_UNLOCK"),
				                                DifficultyManager.MuffinsRequierdToUnlockLevel(aItem.Index), 
				                                DifficultyManager.PlayerLevelRequierdToUnlockLevel(aItem.Index)), true);
			}
		}

		else {

			if (aPlayButton) {
				aPlayButton.gameObject.SetActiveRecursively(true);
			}
			if (matchButton) {
				ShowAcceptMultiplayerMatchMakingButton(true, true);
			}
			
			aLevelInfo.gameObject.SetActiveRecursively(false);
			aLevelName.gameObject.SetActiveRecursively(true);
			
			// The XP multiplier shows only on the single-player list. The multiplayer lists leave
			// its current visibility as it was.
			if (aScrollList == levelSelectScrollList) {
				ShowLevelXpMultiplier(true, aItem.Index);
			}
			
			// Joins the localized scene word with the per-level key, for example index 3 reads key
			// "LEVEL_NAME_3".
			aLevelName.SetText(Language.Instance.GetText("SCENE")+" "+Language.Instance.GetText("LEVEL_NAME_" + (aItem.Index)), true);
		}
	}

	/// <summary>
	/// Returns the force-unlock cost for a list index. Indices 3 and 5 take their costs from
	/// product2Points and product3Points. Every index outside 0 to 8 returns 0.
	/// </summary>
	private int GetPointsForLevel(int index)
	{
		if(index == 0)
			return 5;
		if(index == 1)
			return 5;
		if(index == 2)
			return 10;
		if(index == 3)
			return product2Points;
		if(index == 4)
			return 20;
		if(index == 5)
			return product3Points;
		if(index == 6)
			return 30;
		if(index == 7)
			return 35;
		if(index == 8)
			return 40;
		else return 0;
	}

	/// <summary>
	/// The unlock flag of this slot and player mode; away from the local prefs a level the peer
	/// has unlocked counts as well.
	/// </summary>
	private bool IsLevelUnlocked(int index, bool useLocalPrefs)
	{
		// The local flag is read first. RemotePrefs is consulted only when useLocalPrefs is false,
		// thanks to short-circuit evaluation.
		return PrefsWriter.GetValueCSPM<bool>("LevelUnlocked" + index, false)
			|| (!useLocalPrefs && RemotePrefs.GetLevelStatus("LevelUnlocked" + index) == 1);
	}

	/// <summary>
	/// Each level item shows its own picture when unlocked and the lock otherwise.
	/// </summary>
	private void EnableDisableSliderElements(UIScrollList aScrollList, bool useLocalPrefs)
	{
		foreach (ScrollListItem item in aScrollList.Items) {
			// An unlocked item whose index has no entry in levelMaterials still gets the lock
			// material. This also keeps the array access within bounds.
			item.thumbImage.material = IsLevelUnlocked(item.Index, useLocalPrefs) && item.Index < levelMaterials.Length ? levelMaterials[item.Index] : levelLockMaterial;
		}
	}

	/// <summary>
	/// Updates the items, then the texts and buttons of the selected level.
	/// </summary>
	private void RefreshSliderElements(UIScrollList aScrollList, bool useLocalPrefs)
	{
		EnableDisableSliderElements(aScrollList, useLocalPrefs);
		// With no selection only the thumbnails change, because each selection handler needs an
		// item to cast.
		if (!aScrollList.SelectedItem) {
			return;
		}
		// The list is matched by reference. Any list that is neither the single-player nor the WL
		// list gets the GC handler. The handlers use only the sender, so null EventArgs is enough.
		if (aScrollList == levelSelectScrollList) {
			OnLevelScrollListSelectedItemChanged(aScrollList.SelectedItem, null);
		}
		else if (aScrollList == levelSelectScrollListWL) {
			OnLevelScrollListSelectedItemChangedWL(aScrollList.SelectedItem, null);
		}
		else {
			OnLevelScrollListSelectedItemChangedGC(aScrollList.SelectedItem, null);
		}
	}

	/// <summary>
	/// When value is true, index must be inside GConst.LEVEL_DIFFICULTY_XP_MULTIPLIER. When value
	/// is false, the index is ignored, which is why callers pass 0 there.
	/// </summary>
	private void ShowLevelXpMultiplier(bool value, int index)
	{
		textLevelXpMultiplier.gameObject.SetActiveRecursively(value);
		if (value) {
			textLevelXpMultiplier.SetText("XP x" + GConst.LEVEL_DIFFICULTY_XP_MULTIPLIER[index], true);
		}
	}

	/// <summary>
	/// The loading animation is always hidden here. The checkmark appears only when the button is
	/// shown and checkmark is requested.
	/// </summary>
	private void ShowAcceptMultiplayerMatchMakingButton(bool value, bool checkmark)
	{
		buttonGCFindMatch.gameObject.SetActiveRecursively(value);
		checkmarkLoadingAnimation.SetActiveRecursively(false);
		checkmarkAcceptMultiplayerMatches.SetActiveRecursively(value && checkmark);
	}

	private void ShowLevelSelectMenu(bool value)
	{
		// The back button's parent object is the whole panel, so toggling it shows or hides the
		// menu.
		buttonBackLevelSelect.transform.parent.gameObject.SetActiveRecursively(value);
		if (value) {
			// Runs before the refresh, so a level unlocked by SetBeanstalkStatus already shows as
			// unlocked on this open.
			SetBeanstalkStatus();
			RefreshSliderElements(levelSelectScrollList, true);
		}
		ShowGameFeed(false);
	}

	/// <summary>
	/// The host shows its IP for a manual connection and waits for a client.
	/// </summary>
	private void ShowLevelSelectMenuWL(bool value, bool useLocalPrefs = false)
	{
		buttonBackLevelSelectWL.transform.parent.gameObject.SetActiveRecursively(value);
		if (value) {
			// The IP label is visible only on the server, though its text is written on both
			// sides.
			textServerIP.gameObject.SetActiveRecursively(Network.isServer);
			textServerIP.SetText(Network.player.ipAddress, true);
			if (Network.isServer) {
				textMeshMultiplayerStatus.SetText("WAITING_FOR_CLIENT", true);
			}
			RefreshSliderElements(levelSelectScrollListWL, useLocalPrefs);
		}
		ShowGameFeed(false);
	}

	private void ShowLevelSelectMenuGC(bool value, bool useLocalPrefs = false)
	{
		buttonBackLevelSelectGC.transform.parent.gameObject.SetActiveRecursively(value);
		if (value) {
			textMeshServerInfoGC.SetText(string.Empty);
			// Non-hosts lose the play button. For the host, LvlScrollListItemChanged decides its
			// visibility by the level's unlock state.
			if (!IsOnlineMultiPlayerServer) {
				buttonPlayLevelSelectGC.gameObject.SetActiveRecursively(false);
			}
			RefreshSliderElements(levelSelectScrollListGC, useLocalPrefs);
		}
		ShowGameFeed(false);
	}

	/// <summary>
	/// The server sends its scroll position to the other players, then passes its own play button.
	/// A client passes null, so it never gets a play button. Both sides pass useLocalPrefs false,
	/// so a level the peer unlocked counts.
	/// </summary>
	private void OnLevelScrollListSelectedItemChangedWL(object sender, EventArgs ea)
	{
		if (Network.isServer) {
			netView.RPC("ScrollListIndexChangedRPC", RPCMode.Others, new object[] { levelSelectScrollListWL.ScrollPosition});
			LvlScrollListItemChanged((LevelScrollListitem)sender, buttonPlayLevelSelectWL, null,textMeshLevelInfoWL,textMeshLevelInfoWL, levelSelectScrollListWL, false);
		}
		else { LvlScrollListItemChanged((LevelScrollListitem)sender, null,null,textMeshLevelInfoWL,textMeshLevelInfoWL, levelSelectScrollListWL, false);
			}
	}

	private void OnLevelScrollListSelectedItemChangedGC(object sender, EventArgs ea)
	{
		// Sends "scrollPos,index" to every peer when the list has a selection. The sender must be
		// a LevelScrollListitem, because it is cast directly.
		if(levelSelectScrollListGC.SelectedItem != null)
			TestGCWithRPC.Instance.SendMessageToAllPeersWithString("ScrollListIndexChangedGC" ,StringUtils.GetCommaSeparatedParams(new object[] { levelSelectScrollListGC.ScrollPosition, ((LevelScrollListitem)sender).Index }), false);



		if(IsOnlineMultiPlayerServer){

			LvlScrollListItemChanged( (LevelScrollListitem)sender, buttonPlayLevelSelectGC, null,textMeshLevelInfoGC,textMeshLevelInfoGC, levelSelectScrollListGC,false);
				}

		else { LvlScrollListItemChanged((LevelScrollListitem)sender, null, null,textMeshLevelInfoGC,textMeshLevelInfoGC, levelSelectScrollListGC, false); 
			}
		
					// The opponent's name and connected status are shown only while the chosen
					// level counts as unlocked.
					if(!IsLevelUnlocked(((LevelScrollListitem)sender).Index,false))
			{
				if(textMeshPlayerInfoGC)
					textMeshPlayerInfoGC.gameObject.SetActiveRecursively(false);

			}
		else
		{
			if(textMeshPlayerInfoGC)
			{
				textMeshPlayerInfoGC.gameObject.SetActiveRecursively(true);
				textMeshPlayerInfoGC.SetText(GeneralPurposeVariables.GCOpponentName + "\n" +
				                             Language.Instance.GetText("CONNECTED"), true);
			}

		}
	}
	
	/// <summary>
	/// Receives "scrollPos,index" as sent by OnLevelScrollListSelectedItemChangedGC. The receiver
	/// trusts both fields; a missing or non-numeric field throws from Parse.
	/// </summary>
	public void ScrollListIndexChangedGC(string data)
	{

		// Field 0 is the sender's scroll position and field 1 its item index. The position is kept
		// in receivedScrollPos for use outside this method.
		string[] parameters = StringUtils.GetStringParamsFromString(data);
		receivedScrollPos = float.Parse(parameters[0]);
		int index = int.Parse(parameters[1]);

		// The renderer of the first child of buttonOtherPlayerLevel is looked up once and then
		// cached.
		if(otherPlayerLevelRenderer == null)
			otherPlayerLevelRenderer = buttonOtherPlayerLevel.transform.GetChild(0).renderer;

		// Steps an index past the material table back by one, for example 9 becomes 8 when
		// levelMaterials has 9 entries.
		if(index>= levelMaterials.Length)
			index --;

		if(IsLevelUnlocked(index, false))
			otherPlayerLevelRenderer.material = levelMaterials[index];
		else
			otherPlayerLevelRenderer.material = levelLockMaterial;

		}

	/// <summary>
	/// Only a client shows the shutdown message. The server's own disconnect changes nothing here.
	/// </summary>
	private void OnDisconnectedFromServer(NetworkDisconnection info)
	{
		if (!Network.isServer) {
			textMeshMultiplayerStatus.gameObject.SetActiveRecursively(true);
			textMeshMultiplayerStatus.SetText("SERVER_HAS_SHUT_DOWN", true);
		}
	}
	
	/// <summary>
	/// Slot buttons are named by their integer index, and int.Parse throws for any other name. The
	/// chosen slot turns gray and the rest turn dark gray.
	/// </summary>
	private void SetSelectedCharacterSlot(int aIndex)
	{
		foreach (Button lSlotChoice in characterSlots.Items) {
			if (int.Parse(lSlotChoice.name) == aIndex) {
				lSlotChoice.renderer.material.SetColor("_Color", Color.gray);
			}
			else {
				lSlotChoice.renderer.material.SetColor("_Color", new Color(50f / 255f, 50f / 255f, 50f / 255f));
			}
		}
	}
	
	/// <summary>
	/// Same naming rule as the slot buttons. The chosen mode's shader multiplier is 5.3 and every
	/// other mode's is 2.
	/// </summary>
	private void SetSelectedPlayerMode(int aIndex)
	{
		foreach (Button lModeChoice in playerModes.Items) {
			if (int.Parse(lModeChoice.name) == aIndex) {
				lModeChoice.renderer.material.SetFloat("_ColorMultiplier", 5.3f);
			}
			else {
				lModeChoice.renderer.material.SetFloat("_ColorMultiplier", 2f);
			}
		}
	}
	#endregion
	#region signal handlers

	private void OnButtonCharacterSlotsPressed(object sender, System.EventArgs eventArgs)
	{
		ShowOptionsMenu(false);
		// Highlights the stored slot, 0 when the "CharacterSlot" key is unset, before the panel
		// becomes visible.
		SetSelectedCharacterSlot(PrefsWriter.GetValue("CharacterSlot", 0));
		buttonBackCharacterSlots.transform.parent.gameObject.SetActiveRecursively(true);
		foreach (Button lBtn in characterSlots.Items) {
			SetCharacterSlotText(lBtn);
		}
		ShowGameFeed(false);
	}

	/// <summary>
	/// Reads the slot's prestige mode, then that mode's keys, for example slot 2 in mode 1 reads
	/// "TOTAL_COUNTSlot_2_Mode_1". An untouched slot (mode 0, count 0, level 1) shows only "SLOT"
	/// and its number, for example "SLOT 3" for index 2. Slot 0 always shows its stats.
	/// </summary>
	private void SetCharacterSlotText(Button btn)
	{
		int lSlotIndex = int.Parse(btn.name);
		int lPrestigeMode = PrefsWriter.GetValue("PrestigeModeSlot_" + lSlotIndex, 0);
		int totalCount = PrefsWriter.GetValue("TOTAL_COUNTSlot_" + lSlotIndex + "_Mode_" + lPrestigeMode, 0);
		int lPlayerLevel = PrefsWriter.GetValue("PLAYER_LEVELSlot_" + lSlotIndex + "_Mode_" + lPrestigeMode, 1);
		if (lPrestigeMode == 0 && totalCount == 0 && lPlayerLevel == 1 &&
			lSlotIndex != 0)
			btn.buttonText.SetText(Language.Instance.GetText("SLOT") + " " + (lSlotIndex + 1), true);
		else
			btn.buttonText.SetText(GetPlayerMode(lPrestigeMode) + "\n\n" +
			                       Language.Instance.GetText("PLAYER_LEVEL") + "\n" + lPlayerLevel + "\n"
			                       + "\n" + Language.Instance.GetText("MUFFINS") + "\n" + totalCount, true);
	}

	private void OnButtonLanguagePickerPressed(object sender, System.EventArgs eventArgs)
	{
		ShowOptionsMenu(false);
		// Null entries in languageButtons are skipped. The active language's button turns gray and
		// the others turn dark gray.
		foreach(LanguageButton languageButton in languageButtons)
		{
			if(languageButton)
			{
				if(languageButton.language == Language.Instance.CurrentLanguage)
					languageButton.renderer.material.SetColor("_Color", Color.gray);
				else
					languageButton.renderer.material.SetColor("_Color", new Color(50f/255f, 50f/255f,50f/255f));
			}
		}
		if (buttonBackLanguages) {
			buttonBackLanguages.transform.parent.gameObject.SetActiveRecursively(true);		
		}
		
		ShowGameFeed(false);
	}
	
	/// <summary>
	/// Fades the shader's _Amount from 1 to 0 over two seconds, for example 0.5 after one second.
	/// The final assignment makes sure it ends at exactly 0, since the last frame's value can stay
	/// above 0.
	/// </summary>
	private IEnumerator ShowBurningFlag(Material flagMaterial)
	{
		AudioUtils.PlaySoundClip(audio, soundFairydust);
		flagMaterial.SetFloat("_Amount", 1);
		float timer = 2;
		while (timer > 0) {
			flagMaterial.SetFloat("_Amount", timer / 2);
			timer -= Time.deltaTime;
			yield return null;
		}	
		flagMaterial.SetFloat("_Amount", 0);
		yield break;
	}
	
	/// <summary>
	/// Buttons for modes above the stored PrestigeMode are hidden. The others show their label and
	/// progress percent, and a mode at 0 percent plays the burning-flag effect. The game feed is
	/// hidden only when the panel opens.
	/// </summary>
	private void ShowPlayerModes(bool value)
	{
		buttonBackPlayerModes.transform.parent.gameObject.SetActiveRecursively(value);
		if (value) {
			SetSelectedPlayerMode(PrefsWriter.GetValueCS("PlayerMode", 0));
			foreach(Button lBtn in playerModes.Items)
			{
				int lPlayerMode = int.Parse(lBtn.name);
				if (lPlayerMode > PrefsWriter.GetValueCS("PrestigeMode", 0)) {
					lBtn.gameObject.SetActiveRecursively(false);
				}
				else {
					int lGameModeProgress = PlayerModeTools.GetGameModeProgress(lPlayerMode);
					switch (lPlayerMode) {
						case 0:
							lBtn.buttonText.SetText(Language.Instance.GetText("CHARACTER_NAME_0") + "\n" + lGameModeProgress + "%", true);
							break;
						case 1:
							lBtn.buttonText.SetText(Language.Instance.GetText("PRINCE") + "\n" + lGameModeProgress + "%", true);
							break;
						case 2:
							lBtn.buttonText.SetText(Language.Instance.GetText("KING") + "\n" + lGameModeProgress + "%", true);
							break;
						case 3:
							lBtn.buttonText.SetText(Language.Instance.GetText("DARK_LORD") + "\n" + lGameModeProgress + "%", true);
							break;
						case 4:
							lBtn.buttonText.SetText(Language.Instance.GetText("EMPEROR") + "\n" + lGameModeProgress + "%", true);
							break;
					}
					if (lGameModeProgress == 0) {
						StartCoroutine(ShowBurningFlag(lBtn.renderer.material));
					}
				}
			}
			ShowGameFeed(false);
		}
	}
	
	private void OnCharacterSlotPressed(object sender, EventArgs ea)
	{
		// The slot is persisted right away, without any confirm step.
		int lSlotIndex = int.Parse(((Button)sender).name);
		SetSelectedCharacterSlot(lSlotIndex);
		PrefsWriter.SetValue("CharacterSlot", lSlotIndex);
    }
	
	private void OnButtonBackCharacterSlotsPressed(object sender, System.EventArgs eventArgs)
	{
		buttonBackCharacterSlots.transform.parent.gameObject.SetActiveRecursively(false);
		ShowOptionsMenu(true);
	}
	
	private void OnPlayerModePressed(object sender, EventArgs ea)
	{
		int lPlayerMode = int.Parse(((Button)sender).name);
		// Repeats the PrestigeMode check from ShowPlayerModes, so a mode that is not yet reached
		// cannot be chosen.
		if (lPlayerMode <= PrefsWriter.GetValueCS<int>("PrestigeMode", 0)) {
			PrefsWriter.SetValueCS<int>("PlayerMode", lPlayerMode);
			
			PrefsWriter.PlayMode = PlayMode.SinglePlayer;
			
			buttonBackPlayerModes.transform.parent.gameObject.SetActiveRecursively(false);
			// Each named tween is stopped before it is restarted, so repeated presses do not stack
			// moves on the same object. Both the knight and the muffin slide to their outside
			// positions over half a second.
			iTween.StopByName(knightRed, "knightRedTween");
			knightRed.MoveTo(knightRedPosOutside.position, .5f, 0f, EaseType.easeOutExpo, "knightRedTween");
			iTween.StopByName(knightRed, "knightRedScaleTween");
			knightRed.ScaleTo(knightRedPosOutside.lossyScale, .5f, 0f, EaseType.easeOutExpo, "knightRedScaleTween");
			iTween.StopByName(muffinLarge, "muffinLargeTween");
			muffinLarge.MoveTo(muffinPosOutside.position, .5f, 0f, EaseType.easeOutExpo, "muffinLargeTween");
			ShowLevelSelectMenu(true);
		}
	}
	
	/// <summary>
	/// When game-mode progress equals product5Points, the unlock flag for index 8 is set. It is
	/// written only when not already set.
	/// </summary>
	private void SetBeanstalkStatus()
	{
		if (PlayerModeTools.GetGameModeProgress() == product5Points) {
			string key = "LevelUnlocked" + 8;
			if (!PrefsWriter.GetValueCSPM<bool>(key, false)) {
				PrefsWriter.SetValueCSPM<bool>(key, true);
			}
		}
	}
	
	private void OnButtonBackPlayerModesPressed(object sender, System.EventArgs eventArgs)
	{
		// Leaving mode selection returns to the main menu and clears PlayMode, which
		// OnPlayerModePressed had set to single player.
		buttonBackPlayerModes.transform.parent.gameObject.SetActiveRecursively(false);
		ShowMainMenu(true, false);
		PrefsWriter.PlayMode = PlayMode.NotSet;
	}
	
	private void OnButtonAwesomeGamesClicked(object sender, System.EventArgs eventArgs)
	{
		StartCoroutine(ShowAwesomeGames());
		ShowOptionsMenu(false);
	}
	
	/// <summary>
	/// Reveals the credit text in stages with a pop sound each time. The waits are 0.5, 1 and 1.5
	/// seconds before the final 0.5-second wait and the back panel, about 3.5 seconds in total.
	/// </summary>
	private IEnumerator ShowAwesomeGames()
	{
		ShowGameFeed(false);
		yield return new WaitForSeconds(.5f);
		textAwesomeGames.gameObject.SetActiveRecursively(true);
		AudioUtils.PlaySoundClip(audio, soundPop);
		textAwesomeGames.SetText(Language.Instance.GetText("ZENVAVO"), true);
		yield return new WaitForSeconds(1f);
		AudioUtils.PlaySoundClip(audio, soundPop);
		textAwesomeGames.SetText(Language.Instance.GetText("ZENVAVO") + "\n" + 
		                         Language.Instance.GetText("PRESENTS"), true);
		yield return new WaitForSeconds(1.5f);

		AudioUtils.PlaySoundClip(audio, soundPop);
		textAwesomeGames.SetText(Language.Instance.GetText("ZENVAVO") + "\n" + 
		                         Language.Instance.GetText("PRESENTS") + "\n" + 
		                         Language.Instance.GetText("MORE_AWESOME_GAMES"), true);
		yield return new WaitForSeconds(.5f);
		AudioUtils.PlaySoundClip(audio, soundUnlock);
		buttonBackAwesomeGames.transform.parent.gameObject.SetActiveRecursively(true);
		buttonPredators.gameObject.SetActiveRecursively(false);
	}
	
	private void OnButtonBackAwesomeGamesClicked(object sender, System.EventArgs eventArgs)
	{
		buttonBackAwesomeGames.transform.parent.gameObject.SetActiveRecursively(false);
		ShowOptionsMenu(true);
	}
	
	/// <summary>
	/// Each store-link handler logs an "AWESOME" analytics page view with its own label, then opens
	/// the link.
	/// </summary>
	private void OnButtonAwesomeGamesPredatorsClicked(object sender, System.EventArgs eventArgs)
	{
		Analytics.logPageView("AWESOME", "PREDATORS");
		Application.OpenURL("http://itunes.apple.com/us/app/predators/id373352436?mt=8");
	}
	
	private void OnButtonAwesomeGamesSuperCrateBoxClicked(object sender, System.EventArgs eventArgs)
	{
		Analytics.logPageView("AWESOME", "SUPERCRATEBOX");
		Application.OpenURL("http://itunes.apple.com/us/app/predators/id373352436?mt=8");
	}
	
	private void OnButtonAwesomeGamesGBClicked(object sender, System.EventArgs eventArgs)
	{
		Analytics.logPageView("AWESOME", "GUERILLABOB");
		Application.OpenURL(ConditionalCompile.GuerrillaBobStoreLink);
	}
	
	private void OnButtonAwesomeGamesPocketRPGClicked(object sender, System.EventArgs eventArgs)
	{
		Analytics.logPageView("AWESOME", "SOUNDTRACK");
		Application.OpenURL("http://itunes.apple.com/us/album/muffin-knight-original-game/id474772848");
	}
	
	private void OnButtonMoreGamesClicked(object sender, System.EventArgs eventArgs)
	{
		// Only the analytics event is logged here.
		Analytics.logPageView("AWESOME", "MORE_GAMES");

	}
	
	private void OnButtonBackLevelSelectClickedWL(object sender, System.EventArgs eventArgs)
	{
		// The menu to return to is chosen while Network.isServer still holds. The disconnect comes
		// last, because it would change that answer.
		lanBroadcastService.StopBroadCasting();
		ShowLevelSelectMenuWL(false, false);
		if (Network.isServer) {
			ShowLocalMultiplayerMenu(true);
		}
		else {
			ShowWifiLobby(true);
		}
		MultiplayerDisconnect();
	}

	private void OnButtonBackLevelSelectClickedGC(object sender, System.EventArgs eventArgs)
	{
		
		ShowLevelSelectMenuGC(false, false);
		
		ShowMainMenu(true,false);
		// Online match state is reset only after the main menu is shown again.
		ResetOnlineMultiplayerVariables();
	}

	private void OnButtonYouTubeClicked(object sender, System.EventArgs eventArgs)
	{
		Application.OpenURL("http://www.youtube.com/watch?v=Pmo4VE00s9w");
	}
	
	private void OnButtonFacebookClicked(object sender, System.EventArgs eventArgs)
	{
		// With Facebook integration on, a logged-out user gets the read-permission login instead
		// of the page.
		if (GConst.UseFacebookIntegration){
			if (FacebookConnector.Instance.UserLoggedIn){
				Application.OpenURL("http://www.facebook.com/MuffinKnight");
			} else {
				FacebookConnector.Instance.LoginWithReadPermission();
			}
		} else {
			Application.OpenURL("http://www.facebook.com/MuffinKnight");
		}
	}

	private void OnButtonTwitterClicked(object sender, System.EventArgs eventArgs)
	{
		Application.OpenURL("http://twitter.com/#!/@zenvavo");
	}
	
	private void OnButtonQuitClicked(object sender, System.EventArgs eventArgs)
	{
		StartCoroutine(ExitCoroutine());
	}
	
	private IEnumerator ExitCoroutine()
	{
		// The screen timeout is reset before leaving. Under GConst.ChinaMobile the exit goes
		// through the billing SDK's exit UI instead of Application.Quit.
		ConditionalCompile.ResetScreenTimeout();
		
		if(GConst.ChinaMobile)
		{
			CmBillingAndroid.Instance.ExitWithUI();
			yield return null;
		}
		else
			Application.Quit();
	}
	
	private void OnButtonBackLevelSelectClicked(object sender, System.EventArgs eventArgs)
	{
		ShowLevelSelectMenu(false);
		// A player with any prestige mode came here from mode selection, so back returns there.
		// Otherwise it returns to the main menu.
		if (PrefsWriter.GetValueCS("PrestigeMode", 0) > 0) {
			ShowPlayerModes(true);
		}
		else {
			ShowMainMenu(true, false);
		}
		PrefsWriter.PlayMode = PlayMode.NotSet;
	}
	
	private void OnButtonPlayLevelSelectClickedWL(object sender, System.EventArgs eventArgs)
	{
		// With no selection an error is logged and index 0 is used.
		int lSelectedLevelIndex = 0;
		if (levelSelectScrollListWL.SelectedItem) {
			lSelectedLevelIndex = levelSelectScrollListWL.SelectedItem.Index;
		}
		else {
			DebugMuffin.LogError("there is nothing selected in the levels scroll list");
		}
		// In demo mode, levels from index 3 up require the peer's remote unlock status to be 1.
		if (GConst.DemoModeLevels && lSelectedLevelIndex >= 3
			&& RemotePrefs.GetLevelStatus("LevelUnlocked" + lSelectedLevelIndex) != 1) {
			ShowBuyMoreLevelsMessage(true);
			return;
		}
		// Stored two higher than the list index, so the default of 2 used below matches index 0.
		PrefsWriter.SetValue("LevelToLoad", lSelectedLevelIndex + 2);
		
		if(Network.isServer)
		{
			// The server starts only when the connection count equals maxNetworkPlayers.
			// Connection index 0 marks the host.
			if(Network.connections.Length == maxNetworkPlayers)
			{
				PrefsWriter.SetValue("ConnectionIndex", 0);
				LoadLevelAllPlayers("GamePlay", PrefsWriter.GetValue("LevelToLoad", 2));
			}
			else
			{
				textMeshNetworkRelatedMessages.DisplayTextMessage(this,3f,Language.Instance.GetText("CANNOT_START_SERVER_WITHOUT_OTHER_PLAYER"));
			}
		}
		else
		{
			textMeshNetworkRelatedMessages.DisplayTextMessage(this,3f,Language.Instance.GetText("ONLY_SERVER_CAN_START_GAME"));
		}
	}

	private void StartGameOnEditor(string s)
	{
		// Editor path that reports a found match with argument 1.
		OnMatchmakerFoundMatch(1);
	}
	
	private void OnButtonPlayLevelSelectClickedGC(object sender, System.EventArgs eventArgs)
	{
		int lSelectedLevelIndex = 0;
		if (levelSelectScrollListGC.SelectedItem) {
			lSelectedLevelIndex = levelSelectScrollListGC.SelectedItem.Index;
		}
		else {
			DebugMuffin.LogError("there is nothing selected in the levels scroll list");
		}
		if (GConst.DemoModeLevels && lSelectedLevelIndex >= 3
			&& RemotePrefs.GetLevelStatus("LevelUnlocked" + lSelectedLevelIndex) != 1) {
			ShowBuyMoreLevelsMessage(true);
			return;
		}
		PrefsWriter.SetValue("LevelToLoad", lSelectedLevelIndex + 2);
		
		if(IsOnlineMultiPlayerServer)
		{
			if(Network.connections.Length >= 0)
			{
				DebugConsole.LogRenrania(PrefsWriter.PlayMode.ToString());
				string dataToSend = StringUtils.GetCommaSeparatedParams(new object[]{"GamePlay", PrefsWriter.GetValue("LevelToLoad", 2)});
				// Peers receive the scene name and level number as comma-separated text. The host
				// then loads through the same RPC method locally.
				TestGCWithRPC.Instance.SendMessageToAllPeersWithString(name, "LoadLevelAllPlayersGC", dataToSend, true);
				LoadLevelAllPlayersRPC("GamePlay", PrefsWriter.GetValue("LevelToLoad", 2));
			}
			else
			{
				textMeshNetworkRelatedMessages.gameObject.SetActiveRecursively(true);
				textMeshNetworkRelatedMessages.DisplayTextMessage(this,2f,Language.Instance.GetText("CANNOT_START_SERVER_WITHOUT_OTHER_PLAYER"));
			}
		}
	}

	private void OnButtonPlayLevelSelectClicked(object sender, System.EventArgs eventArgs)
	{
		int lSelectedLevelIndex = 0;
		if (levelSelectScrollList.SelectedItem) {
			lSelectedLevelIndex = levelSelectScrollList.SelectedItem.Index;
		}
		else {
			DebugMuffin.LogError("there is nothing selected in the levels scroll list");
		}
		// Unlike the multiplayer handlers, demo mode blocks indices 3 and up here with no remote
		// check.
		if (GConst.DemoModeLevels && lSelectedLevelIndex >= 3) {
			ShowBuyMoreLevelsMessage(true);
			return;
		}
		PrefsWriter.SetValue("LevelToLoad", lSelectedLevelIndex + 2);
		PrefsWriter.SetValue("ConnectionIndex", 0);
		// Loads only when the local unlock flag is set. Otherwise a one-second message uses
		// levelsUnlockAMuffin at the same index.
		if(PrefsWriter.GetValueCSPM<bool>("LevelUnlocked" + lSelectedLevelIndex, false) == true){	
			ShowLoadingScreen(lSelectedLevelIndex);
			ApplicationTools.LoadLevelGamePlay();
			}
		else 
			textMeshNetworkRelatedMessages.DisplayTextMessage(this, 1, "Unlock with " + levelsUnlockAMuffin[lSelectedLevelIndex]
			                                                 + " at level " + lSelectedLevelIndex);

	}
	
	/// <summary>
	/// While the wait runs, showingMatchMakingLoadingAnimation is true. The checkmark comes back
	/// only if the find-match button is still active when the wait ends.
	/// </summary>
	private IEnumerator ShowCheckmarkDelayed(bool value)
	{
		showingMatchMakingLoadingAnimation = true;
		checkmarkAcceptMultiplayerMatches.SetActiveRecursively(false);
		checkmarkLoadingAnimation.SetActiveRecursively(true);
		yield return new WaitForSeconds(checkmarkHideDelay);
		showingMatchMakingLoadingAnimation = false;
		if (buttonGCFindMatch.gameObject.active) {
			checkmarkLoadingAnimation.SetActiveRecursively(false);
			checkmarkAcceptMultiplayerMatches.SetActiveRecursively(value);
		}
	}
	private void OnButtonGCFindMatchClicked(object sender, System.EventArgs eventArgs)
	{
		// The first press shows only the warning and clears the flag, so later presses go through.
		// Presses are ignored while the loading animation is active.
		if(PrefsWriter.GetValue<bool>("FIRST_TIME_PRESSING_AUTOMATCH_2", true))
		{
			PrefsWriter.SetValue<bool>("FIRST_TIME_PRESSING_AUTOMATCH_2", false);
			popUpWindow.SetTitle(Language.Instance.GetText("WARNING"));
			popUpWindow.SetMessage(Language.Instance.GetText("THIS_WILL_STOP_SINGLEPLAYER"));
			popUpWindow.SetBackGroundButtonAction(OnPopUpHideClicked);
			popUpWindow.gameObject.SetActiveRecursively(true);
		}
		else if (!checkmarkLoadingAnimation.active)
		{
			UnityEngine.NetworkReachability lReachability = Application.internetReachability;
			// Toggled on each accepted press. On a carrier data connection, FindMatch waits until
			// the Wi-Fi-recommended popup's background action fires.
			findMatchPressed = !findMatchPressed;

			if(lReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
			{
				popUpWindow.SetBackGroundButtonAction(FindMatch);
				popUpWindow.SetTitle(string.Empty);
				popUpWindow.SetMessage(Language.Instance.GetText("FOR_BEST_EXPERIENCE_WIFI_IS_RECOMMENDED"));
				popUpWindow.gameObject.SetActiveRecursively(true);
			}
			else
				FindMatch(null,null);
		}
	}

	private void FindMatch(object sender, EventArgs eventArgs)
	{

	}

	private void CancelProgrammaticRequest()
	{
		// The flag is cleared before the binding cancels the request.
		isProgrammaticRequest = false;
		GameCenterMultiplayerBinding.cancelProgrammaticMatchRequest();
	}
		
	private void ShowBuyMoreLevelsMessage(bool value)
	{
		if (value) {


			// Under GConst.ChinaMobile the billing view is opened and the level select is left,
			// and the popup is never built.
			if(GConst.ChinaMobile)
			{
				CmBillingAndroid.Instance.RunBillingView(true, false, "com.zenvavo.muffinknightfree.alllevels");
				OnButtonBackLevelSelectClicked(this, EventArgs.Empty);
				return;
			}
			if (popupBuyAllLevels) {
				popupBuyAllLevels.gameObject.SetActiveRecursively(true);
			}
			else {
				// Built once. Its handlers and the exclusions on the level-select buttons are
				// added only on this first creation, so showing it again does not register them
				// twice.
				popupBuyAllLevels = (PopUpScreenshotsLevels)Instantiate(popupBuyAllLevelsPrefab);
				popupBuyAllLevels.gameObject.AddNewTextMeshesToLanguageUpdates();
				popupBuyAllLevels.buttonGetFullVersion.clicked += OnButtonGetFullVersionClicked;
				popupBuyAllLevels.buttonDismissPopup.clicked += OnButtonDismissPopupClicked;
				popupBuyAllLevels.buttonUnlockAllLevels.clicked += OnButtonUnlockAllLevelsClicked;
				buttonBackLevelSelect.excludeButtons.Add(popupBuyAllLevels.buttonDismissPopup);
				buttonPlayLevelSelect.excludeButtons.Add(popupBuyAllLevels.buttonDismissPopup);
				if (buttonGCFindMatch) {
					buttonGCFindMatch.excludeButtons.Add(popupBuyAllLevels.buttonDismissPopup);
					buttonGCFindMatch.excludeButtons.Add(popupBuyAllLevels.buttonGetFullVersion);
					buttonGCFindMatch.excludeButtons.Add(popupBuyAllLevels.buttonUnlockAllLevels);
				}
				buttonBackLevelSelect.excludeButtons.Add(popupBuyAllLevels.buttonGetFullVersion);
				buttonPlayLevelSelect.excludeButtons.Add(popupBuyAllLevels.buttonGetFullVersion);
				buttonBackLevelSelect.excludeButtons.Add(popupBuyAllLevels.buttonUnlockAllLevels);
				buttonPlayLevelSelect.excludeButtons.Add(popupBuyAllLevels.buttonUnlockAllLevels);
				
				GConst.PrepForKorean(popupBuyAllLevels.buttonGetFullVersion.transform.parent, popupBuyAllLevels.buttonUnlockAllLevels.transform.parent.gameObject, -1.023897f);
			}
			// The price text is written each time the popup is shown, so it follows the current
			// value of textUnlockAllLevelsPrice.
			popupBuyAllLevels.buyLevelsText.SetText(textUnlockAllLevelsPrice, true);
		}
		else if (popupBuyAllLevels) {
			popupBuyAllLevels.gameObject.SetActiveRecursively(false);
		}
	}
	#endregion
}
