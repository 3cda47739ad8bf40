// Scene 0, the main menu, built in code: the object holding MainMenuView (with its LanBroadcastService and
// NetworkView), one group per screen holding that screen's buttons (objects named as MainMenuView's fields,
// so the start can click them by name) and texts, the sliding menus, the three level lists with their items,
// the pools, PopUpSystem with the popups, the LoadingScreen (tagged as GamePlayController looks for it) and
// the camera. Blank placeholders, no art; every other inspector reference is filled by SceneKit.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public static class MainMenuScene
{
	// Each screen is the parent of its Back button (the menu shows and hides it through that parent).
	static readonly string[][] Screens =
	{
		new[] { "MainMenu", "buttonSinglePlayer", "buttonMultiplayer", "buttonGameCenter", "buttonOptions", "buttonOptionsTopRight",
			"buttonOptionsTopLeft", "buttonQuit", "logoMuffinKnight", "mainMenuLowerBar" },
		new[] { "Options", "buttonBackOptions", "buttonCredits", "buttonSoundToggle", "buttonMusicToggle", "buttonGameFeedToggle",
			"buttonVfxToggle", "buttonJoystickUpToggle", "buttonJoystickUpToggleMac", "buttonBluetoothToggle", "buttonBluetoothHelp",
			"buttonRestorePurchases", "buttonPurchaseFullVersionKorean", "buttonLanguage", "buttonCustomizeButtonPositions",
			"buttonCharacterSlots", "buttonAwesomeGames", "textCurrentLanguage" },
		new[] { "Languages", "buttonBackLanguages" },
		new[] { "CharacterSlots", "buttonBackCharacterSlots", "characterSlotsPool", "textNumberPlayerSlot" },
		new[] { "PlayerModes", "buttonBackPlayerModes", "playerModesPool" },
		new[] { "BluetoothHelp", "buttonBluetoothHelpBack" },
		new[] { "Credits", "buttonBackCredits", "textRennetixCredits" },
		new[] { "AwesomeGames", "buttonBackAwesomeGames", "buttonPredators", "buttonSuperCrateBox", "buttonGB", "buttonPocketRPG", "buttonMoreGames" },
		new[] { "Moga", "buttonBackMoga" },
		new[] { "MogaPro", "buttonBackMogaPro" },
		new[] { "ButtonPositions", "buttonBackButtonPositions", "buttonResetButtonPositions" },
		new[] { "LevelSelect", "buttonBackLevelSelect", "buttonPlayLevelSelect", "buttonForceUnlockLevel", "buttonBuyMorePoints",
			"buttonGCFindMatch", "checkmarkAcceptMultiplayerMatches", "textAcceptMultiplayerMatches", "checkmarkLoadingAnimation",
			"textMeshLevelName", "textMeshLevelInfo", "textLevelXpMultiplier", "availablePoints", "levelSelectScrollList" },
		new[] { "LevelSelectWL", "buttonBackLevelSelectWL", "buttonPlayLevelSelectWL", "textMeshLevelInfoWL", "textServerIP",
			"textMeshMultiplayerStatus", "levelSelectScrollListWL" },
		new[] { "LevelSelectGC", "buttonBackLevelSelectGC", "buttonPlayLevelSelectGC", "buttonOtherPlayerLevel", "textMeshLevelInfoGC",
			"textMeshPlayerInfoGC", "textMeshServerInfoGC", "levelSelectScrollListGC" },
		new[] { "LocalModes", "buttonBackLocalModeMenu", "buttonLocalVersus", "buttonLocalCoop" },
		new[] { "OnlineModes", "buttonBackOnlineModeMenu", "buttonOnlineVersus", "buttonOnlineCoop" },
		new[] { "LocalMultiplayer", "buttonBackLocalMultiplayer", "buttonJoin", "buttonCreateWifiServer", "butonAboutMultiplyer" },
		new[] { "MultiplayerHelp", "buttonBackMultiplayerHelp" },
		new[] { "Lobby", "buttonBackLobby", "hostButtonsPool", "textMeshSearchingForServers" },
		new[] { "ManualConnect", "buttonManualConnect", "buttonManualConnectEstablishConnection", "textFieldIp", "textManualConnectMessage" },
		new[] { "BuyPoints", "buttonBuyPoints5", "buttonBuyPoints15", "buttonBuyPoints25", "buttonBuyPoints50", "buttonBuyPoints100",
			"buttonBackFromBuyPointsMenu", "buyPointsMenuCurrentPoints" },
		new[] { "PurchaseStatus", "purchaseStatusMessage", "buttonPurchaseFinish" },
	};

	static readonly SystemLanguage[] Languages = { SystemLanguage.English, SystemLanguage.French, SystemLanguage.German, SystemLanguage.Spanish };
	const int Levels = 10; // nine levels and the coming-soon entry

	public static void Build()
	{
		Camera camera = SceneKit.Add<Camera>("MainCamera");
		camera.tag = "MainCamera";
		MainMenuView view = SceneKit.Make("MainMenuView", null, typeof(MainMenuView), typeof(LanBroadcastService), typeof(NetworkView), typeof(AudioSource)).GetComponent<MainMenuView>();
		Transform menus = SceneKit.Make("Menus", null).transform;
		Transform shown = SceneKit.Make("Messages", menus).transform;
		Transform unused = SceneKit.Make("Unused", null).transform;
		Transform prefabs = SceneKit.Make("Prefabs", null).transform;

		foreach (string[] screen in Screens)
		{
			Transform group = SceneKit.Make(screen[0], screen[0] == "ManualConnect" ? view.buttonBackLobby.transform.parent : menus).transform;
			foreach (string field in screen.Skip(1)) Put(view, field, group);
		}
		view.groupBuyPointsMenu = view.buttonBuyPoints5.transform.parent.gameObject;
		Put(view, "textMeshNetworkRelatedMessages", shown);
		Put(view, "inGameMessageTextCentered", shown);
		Put(view, "textAwesomeGames", menus);
		Put(view, "UnauthorizedUserMsg", menus);
		view.textFieldIp.menuCamera = camera;
		view.languageButtons = Languages.Select(l => (LanguageButton)Btn(l.ToString(), view.buttonBackLanguages.transform.parent, typeof(LanguageButton))).ToArray();
		for (int i = 0; i < view.languageButtons.Length; i++) view.languageButtons[i].language = Languages[i];
		Pool(view.characterSlotsPool, typeof(Button), 3, "");
		Pool(view.playerModesPool, typeof(Button), 5, "");
		Pool(view.hostButtonsPool, typeof(HostButton), 4, "host");
		view.levelMaterials = Enumerable.Range(0, Levels).Select(i => new Material { name = "Level" + i }).ToArray();
		view.levelsUnlockAMuffin = Enumerable.Range(0, Levels).Select(DifficultyManager.MuffinsRequierdToUnlockLevel).ToArray();

		view.slidingMenuMultiplayer = Slider("slidingMenuMultiplayer", menus, view.buttonMultiplayer, view, "buttonMultiplayerLocal", "buttonMultiplayerOnline");
		view.slidingMenuGameCenter = Slider("slidingMenuGameCenter", menus, view.buttonGameCenter, view, "buttonAchievements", "buttonLeaderboards");
		view.slidingMenuExtras = Slider("slidingMenuExtras", menus, Btn("buttonExtras", view.buttonSinglePlayer.transform.parent, typeof(Button)), view,
			"buttonOptionsLowerRight", "buttonYouTube", "buttonFacebook", "buttonTwitter");

		view.buttonPostionCamera = SceneKit.Add<Camera>("buttonPostionCamera");
		SceneKit.Make("GUILayoutCreator", view.buttonPostionCamera.transform, typeof(GUILayoutCreator));

		PopUpSystem popUps = SceneKit.Add<PopUpSystem>("PopUpSystem");
		popUps.popupSimple = view.popUpWindow = SceneKit.Add<PopUpWindow>("popUpWindow", popUps.transform);
		popUps.popupStatusMessage = view.popupStatusMessage = SceneKit.Add<PopUpStatusWindow>("popupStatusMessage", popUps.transform);
		popUps.popupWithDescriptionAndConfirmButtons = view.popupWithDescriptionAndConfirmButtons = SceneKit.Add<PopUpWithConfirmButtons>("popupWithDescriptionAndConfirmButtons", popUps.transform);
		view.popupSignIntoFacebook = SceneKit.Add<PopUpWithConfirmButtons>("popupSignIntoFacebook", popUps.transform);
		view.popupBuyAllLevelsPrefab = SceneKit.Add<PopUpScreenshotsLevels>("popupBuyAllLevels", prefabs);
		view.assetLoader = SceneKit.Add<LoadAssetBundles>("assetLoader", prefabs);
		view.mouseCursorPrefab = SceneKit.Add<GUITexture>("mouseCursor", prefabs);

		view.loadingScreen = LoadingScreen();

		// Buttons of builds other than this one exist, hidden; then the other references get blanks.
		Transform[] roots = { view.transform, menus, popUps.transform, view.loadingScreen.transform, view.buttonPostionCamera.transform, prefabs };
		foreach (Transform root in roots) Buttons(root.gameObject, unused);
		foreach (Transform root in roots) SceneKit.FillAll(root.gameObject);
		view.loadingScreen.friendsHighScores = null;

		// Only the messages and the popup system start shown; Start opens the main menu.
		foreach (Transform t in menus.Cast<Transform>().Concat(popUps.transform.Cast<Transform>()).Concat(new[] { unused, prefabs, roots[3], roots[4] }))
			t.gameObject.SetActiveRecursively(t == shown);
	}

	/// <summary>An object for the field named so, of the field's type, under parent, set in the field.</summary>
	static void Put(Component owner, string field, Transform parent)
	{
		FieldInfo f = owner.GetType().GetField(field);
		Type t = f.FieldType;
		object value;
		if (typeof(Button).IsAssignableFrom(t)) value = Btn(field, parent, t);
		else if (t == typeof(GameObject)) value = SceneKit.Make(field, parent);
		else if (t == typeof(Transform)) value = SceneKit.Make(field, parent).transform;
		else if (t == typeof(TextMesh)) value = SceneKit.Make(field, parent, typeof(TextMesh), typeof(MeshRenderer)).GetComponent<TextMesh>();
		else if (t == typeof(UIScrollList)) value = List(field, parent, (MainMenuView)owner);
		else value = SceneKit.Make(field, parent, t, typeof(BoxCollider)).GetComponent(t);
		f.SetValue(owner, value);
	}

	/// <summary>A button with a collider and a label; a toggle's first child is its check mark (with its shadow).</summary>
	static Button Btn(string name, Transform parent, Type type)
	{
		GameObject go = SceneKit.Make(name, parent, type, typeof(BoxCollider), typeof(MeshRenderer));
		if (name.Contains("Toggle")) SceneKit.Make("Shadow", SceneKit.Make("Checkmark", go.transform, typeof(MeshRenderer)).transform, typeof(MeshRenderer));
		else SceneKit.Make("Image", go.transform, typeof(MeshRenderer));
		SceneKit.Make("Text", go.transform, typeof(TextMesh), typeof(MeshRenderer));
		return (Button)go.GetComponent(type);
	}

	/// <summary>Pool items named by their number (the menu parses slot and mode names), with a label each.</summary>
	static void Pool(Transform pool, Type type, int n, string prefix)
	{
		for (int i = 0; i < n; i++)
		{
			Button b = Btn(prefix + i, pool, type);
			if (b is HostButton) ((HostButton)b).buttonTextMesh = b.transform.Find("Text").GetComponent<TextMesh>();
		}
	}

	/// <summary>A level list with one item per level; arrows and the controller walk it through its ScrollListNavElement.</summary>
	static UIScrollList List(string name, Transform parent, MainMenuView view)
	{
		GameObject go = SceneKit.Make(name, parent, typeof(UIScrollList), typeof(ScrollListNavElement), typeof(BoxCollider));
		go.GetComponent<ScrollListNavElement>().doTheActionOfThisButtonWhenPressed = (Button)typeof(MainMenuView).GetField(name.Replace("levelSelectScrollList", "buttonPlayLevelSelect")).GetValue(view);
		for (int i = 0; i < Levels; i++) SceneKit.Make("level" + i, go.transform, typeof(LevelScrollListitem), typeof(BoxCollider), typeof(MeshRenderer));
		return go.GetComponent<UIScrollList>();
	}

	static SliderMenu Slider(string name, Transform parent, Button activation, MainMenuView view, params string[] buttons)
	{
		SliderMenu slider = SceneKit.Add<SliderMenu>(name, parent);
		slider.activationButton = activation;
		slider.slidingBackground = SceneKit.Make("slidingBackground", slider.transform, typeof(Animation));
		foreach (string b in buttons) Put(view, b, slider.transform);
		slider.buttons = buttons.Select(b => (Button)typeof(MainMenuView).GetField(b).GetValue(view)).ToList();
		return slider;
	}

	/// <summary>A root that survives the level load it covers; its panels are the parents the screen switches.</summary>
	static LoadingScreen LoadingScreen()
	{
		GameObject go = SceneKit.Make("LoadingScreen", null, typeof(Button), typeof(BoxCollider), typeof(MeshRenderer));
		go.tag = "LoadingScreen";
		LoadingScreen screen = go.AddComponent<LoadingScreen>();
		Transform loading = SceneKit.Make("Loading", go.transform).transform;
		Transform stats = SceneKit.Make("Stats", go.transform).transform;
		Put(screen, "textLoading", loading);
		Put(screen, "textTip", go.transform);
		foreach (string f in new[] { "textStats", "textStatsCounts", "textCharacterName" }) Put(screen, f, stats);
		Put(screen, "textTapToStart", SceneKit.Make("TapPanel", SceneKit.Make("TapBackdrop", go.transform).transform).transform);
		return screen;
	}

	/// <summary>Every button a script under root still lacks gets its own object (not a shared one).</summary>
	static void Buttons(GameObject root, Transform unused)
	{
		foreach (MonoBehaviour b in root.GetComponentsInChildren<MonoBehaviour>(true))
			foreach (FieldInfo f in b.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
				if (typeof(Button).IsAssignableFrom(f.FieldType) && !(Object)f.GetValue(b))
					f.SetValue(b, Btn(f.Name, b is MainMenuView ? unused : b.transform, f.FieldType));
	}
}
