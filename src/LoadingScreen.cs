/*
 * Loading overlay that stays alive across scene loads once Show is called. While loading, it shows
 * a tip, monster or character stats, or friends' scores. LevelWasLoaded either hands over to the
 * game controller at once or arms a tap-to-start gate. Either path ends with ReadyToStartLevel and
 * the overlay destroying itself. In multiplayer, a force-disconnect button appears after a wait,
 * and ShowErrorMessage can reroute taps to a caller's handler.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class LoadingScreen : MonoBehaviour {
	public Button forceDisconnectButton;
	public TextMesh textTapToStart;
	public TextMesh textLoading;
	public TextMesh textTip;
	public Renderer statsImage;
	public Renderer statsTransparentImage;
	public TextMesh textStats;
	public TextMesh textStatsCounts;
	public TextMesh textCharacterName;
	public FriendsHighscores friendsHighScores;
	
	Button thisButton;
	bool itsOkToHideTheLoadingScreen;
	
	void Awake()
	{
		// A Button component on this same object is required; tapping anywhere on it is the
		// tap-to-start input.
		thisButton = GetComponent<Button>();
		thisButton.clicked += OnButtonTapToStartPressed;	
		forceDisconnectButton.clicked += OnForceDisconnectButtonPressed;
	}
	
	void OnDestroy()
	{
		// Removes the handlers added in Awake so the buttons do not call into a destroyed overlay.
		thisButton.clicked -= OnButtonTapToStartPressed;	
		forceDisconnectButton.clicked -= OnForceDisconnectButtonPressed;
	}
	
	private void OnForceDisconnectButtonPressed(object sender, EventArgs args)
	{
		// Hidden first so it cannot be pressed twice while the controller handles the disconnect.
		forceDisconnectButton.gameObject.SetActiveRecursively(false);
		GamePlayController.Handler.OnButtonForceDisconnectInLoadingScreedPressed(null, null);
	}
	
	public void ShowScores(Dictionary<string, int> friendScores)
	{
		if (friendsHighScores)
		{
			friendsHighScores.gameObject.SetActiveRecursively(true);
			friendsHighScores.ShowScores(friendScores);
		}
	}
	
	public void LevelWasLoaded(bool hideInstantly)
	{
		if (hideInstantly)
		{
			GamePlayController.Handler.ReadyToStartLevel();
			Destroy(gameObject);
		}
		else
		{	
			// The counter is read before it is incremented, so in demo builds the featured app
			// shows at counts 0, 5, 10 and so on; the counter advances on every non-instant load.
			int tapjoyFeatureInstallShowed  = PrefsWriter.GetValue(Prefs.TAPJOY_FEATURE_INSTALL_SHOWED, 0);
			if (GConst.DemoBuild && tapjoyFeatureInstallShowed % 5 == 0)
			{
                TapJoyController.Instance.ShowFeaturedApp();
				DebugMuffin.LogSelneren("Showing featured offer");
			}
			
			PrefsWriter.SetValue(Prefs.TAPJOY_FEATURE_INSTALL_SHOWED, ++tapjoyFeatureInstallShowed);
			
			textLoading.gameObject.active = false;
			
			textTapToStart.gameObject.SetActiveRecursively(true);
			
			// The tap-to-start text's grandparent container must be active too for the prompt to
			// be visible.
			textTapToStart.transform.parent.parent.gameObject.active = true;
			
			textTapToStart.SetText("TAP_TO_START");
			// Until this is set, taps on the overlay are ignored by OnButtonTapToStartPressed.
			itsOkToHideTheLoadingScreen = true;
		}
	}
	
	private void OnButtonTapToStartPressed (object sender, EventArgs ea)
	{
		if(itsOkToHideTheLoadingScreen)
		{
			if(GConst.UseOpenfeint)
			{
				OpenFeintController.Instance.ShowGameFeed();
			}
			GamePlayController.Handler.ReadyToStartLevel();
			Destroy(gameObject);
		}
	}
	
	private IEnumerator ShowForceDisconnect()
	{
		// The delay and the button apply only when the current controller is a MultiPlayerGC.
		if (GamePlayController.Handler != null && GamePlayController.Handler is MultiPlayerGC)
		{
			yield return new WaitForSeconds(10.0f);
			forceDisconnectButton.gameObject.SetActiveRecursively(true);
		}
	}
	
	public void ShowErrorMessage(string Message, EventHandler eventOnLoadingClicked)
	{
		textTip.SetText(Message);
		textTip.gameObject.active = true;
		textStats.transform.parent.gameObject.SetActiveRecursively(false);
		thisButton.clicked -= OnButtonTapToStartPressed;
		// After this, taps no longer start the level; they call the given handler instead.
		thisButton.clicked += eventOnLoadingClicked.Invoke;
		forceDisconnectButton.gameObject.SetActiveRecursively(false);
	}
	
	public void Show()
	{
		// Keeps the overlay alive through the level load so LevelWasLoaded can be called on it
		// afterwards.
		DontDestroyOnLoad(gameObject);
		gameObject.active = true;
		textLoading.transform.parent.gameObject.SetActiveRecursively(true);
	}
	
	public void ShowTip(string tipMessage)
	{
		textTip.SetText(tipMessage);
		textTip.gameObject.active = true;
		textStats.transform.parent.gameObject.SetActiveRecursively(false);
		if (friendsHighScores)
		{
			friendsHighScores.gameObject.SetActiveRecursively(false);
		}
	}
	
	public void ShowMonsterStats(MonsterType monsterType, int killCount, int angryKillCount, int deathsCount)
	{
		// When a friends' score panel exists, only the kill count is shown next to the KILLS
		// label; otherwise all three counts fill the stats rows, separated by blank lines.
		if (friendsHighScores)
		{
			textStats.SetText(Language.Instance.GetText("KILLS") + "\n\n\n\n");
			textStatsCounts.SetText(killCount.ToString() + "\n\n\n\n\n");
		}
		else
		{
			textStats.SetText("MONSTER_STATS");
			textStatsCounts.SetText(killCount + "\n\n\n\n" + angryKillCount + "\n\n\n\n\n" + deathsCount);
		}
		textStats.transform.parent.gameObject.SetActiveRecursively(true);
		textTip.gameObject.active = false;
		// The name key uses the enum's numeric value, while the paper texture path below uses its
		// name.
		textCharacterName.SetText("MONSTER_NAME_" + (int)monsterType);
		statsTransparentImage.material.mainTexture = ResourceLoader.LoadTexture("Loading_Paper_Tip/Paper_" + monsterType);
	}
	
	public void ShowCharacterStats(PlayerType.CharacterType characterType, int useCount, int killsCount, int deathsCount)
	{
		textStats.SetText("CHARACTER_STATS");
		textStatsCounts.SetText(useCount + "\n\n\n\n" + killsCount + "\n\n\n\n\n" + deathsCount);
		textStats.transform.parent.gameObject.SetActiveRecursively(true);
		statsImage.material.mainTexture = ResourceLoader.LoadTexture("Loading_Paper_Tip/Paper_Empty");
		textTip.gameObject.active = false;
		textCharacterName.SetText("CHARACTER_NAME_" + (int)characterType);
		
		statsTransparentImage.material.mainTexture = ResourceLoader.LoadCharacterTexture(characterType, false);
	}

	/// <summary>
	/// Changes the loading text and starts the delayed force-disconnect check.
	/// </summary>
	internal void ShowWaitingForOtherPlayers()
	{
		textLoading.SetText("WAITING_FOR_PLAYERS_2_ROWS");
		StartCoroutine(ShowForceDisconnect());
	}
}
