// Scene 0, the main menu, built in code: the object holding MainMenuView (with its LanBroadcastService and
// NetworkView), one group per screen holding that screen's buttons (objects named as MainMenuView's fields,
// so the start can click them by name) and texts, the sliding menus, the three level lists with their items,
// the pools, PopUpSystem with the popups, the LoadingScreen (tagged as GamePlayController looks for it), the
// layout editor and the camera. Blank placeholders, no art; every other inspector reference is filled by
// SceneKit. Buttons click by their screen rect, so the buttons shown together never overlap: a screen lays
// its own out on a grid, the sliding menus take the rows below the main menu's, and the popups' buttons
// take a column on the right.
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
		new[] { "CharacterSlots", "buttonBackCharacterSlots", "textNumberPlayerSlot", "characterSlotsPool" },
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
		new[] { "Lobby", "buttonBackLobby", "textMeshSearchingForServers", "hostButtonsPool" },
		new[] { "ManualConnect", "buttonManualConnect", "buttonManualConnectEstablishConnection", "textFieldIp", "textManualConnectMessage" },
		new[] { "BuyPoints", "buttonBuyPoints5", "buttonBuyPoints15", "buttonBuyPoints25", "buttonBuyPoints50", "buttonBuyPoints100",
			"buttonBackFromBuyPointsMenu", "buyPointsMenuCurrentPoints" },
		new[] { "PurchaseStatus", "purchaseStatusMessage", "buttonPurchaseFinish" },
	};

	// The languages Language's table holds.
	static readonly SystemLanguage[] Languages = { SystemLanguage.English, SystemLanguage.German };
	// The level lists hold the nine levels and the coming-soon entry.
	const int Levels = 10;

	static int slot;

	public static void Build()
	{
		Camera camera = Cam("MainCamera");
		camera.tag = "MainCamera";
		MainMenuView view = SceneKit.Make("MainMenuView", null, typeof(MainMenuView), typeof(LanBroadcastService), typeof(NetworkView), typeof(AudioSource)).GetComponent<MainMenuView>();
		Transform menus = SceneKit.Make("Menus", null).transform;
		Transform shown = SceneKit.Make("Messages", menus).transform;
		Transform unused = SceneKit.Make("Unused", null).transform;
		Transform prefabs = SceneKit.Make("Prefabs", null).transform;

		foreach (string[] screen in Screens)
		{
			Transform group = SceneKit.Make(screen[0], screen[0] == "ManualConnect" ? view.buttonBackLobby.transform.parent : menus).transform;
			if (group.parent == menus) slot = 0;
			foreach (string field in screen.Skip(1))
			{
				Put(view, field, group);
				int n = field == "characterSlotsPool" ? 3 : field == "playerModesPool" ? 5 : field == "hostButtonsPool" ? 4 : 0;
				Transform pool = n > 0 ? (Transform)typeof(MainMenuView).GetField(field).GetValue(view) : null;
				for (int i = 0; i < n; i++)
				{
					Button b = Btn((n == 4 ? "host" : "") + i, pool, n == 4 ? typeof(HostButton) : typeof(Button));
					if (n == 4) ((HostButton)b).buttonTextMesh = b.transform.Find("Text").GetComponent<TextMesh>();
				}
			}
		}
		view.groupBuyPointsMenu = view.buttonBuyPoints5.transform.parent.gameObject;
		view.languageButtons = Languages.Select(l => (LanguageButton)Btn(l.ToString(), view.buttonBackLanguages.transform.parent, typeof(LanguageButton))).ToArray();
		for (int i = 0; i < Languages.Length; i++) view.languageButtons[i].language = Languages[i];
		view.textFieldIp.menuCamera = camera;
		view.levelMaterials = Enumerable.Range(0, Levels).Select(i => new Material { name = "Level" + i }).ToArray();
		// The levels that unlock by muffins; the last ones only by points.
		view.levelsUnlockAMuffin = Enumerable.Range(0, Levels).Select(i => i < GConst.LEVELS_UNLOCK_AT_PLAYERLEVEL.Length ? DifficultyManager.MuffinsRequierdToUnlockLevel(i) : 0).ToArray();
		foreach (string field in new[] { "textMeshNetworkRelatedMessages", "inGameMessageTextCentered" }) Put(view, field, shown);
		Put(view, "textAwesomeGames", menus);
		Put(view, "UnauthorizedUserMsg", menus);
		view.UnauthorizedUserMsg.transform.position = new Vector3(5, -4, 0);

		slot = 9;
		Button extras = Btn("buttonExtras", view.buttonSinglePlayer.transform.parent, typeof(Button));
		slot = 24;
		view.slidingMenuMultiplayer = Slider("slidingMenuMultiplayer", menus, view.buttonMultiplayer, view, "buttonMultiplayerLocal", "buttonMultiplayerOnline");
		slot = 28;
		view.slidingMenuGameCenter = Slider("slidingMenuGameCenter", menus, view.buttonGameCenter, view, "buttonAchievements", "buttonLeaderboards");
		slot = 32;
		view.slidingMenuExtras = Slider("slidingMenuExtras", menus, extras, view, "buttonOptionsLowerRight", "buttonYouTube", "buttonFacebook", "buttonTwitter");

		view.buttonPostionCamera = Cam("buttonPostionCamera");
		GUILayoutCreator layout = SceneKit.Add<GUILayoutCreator>("GUILayoutCreator", view.buttonPostionCamera.transform);
		layout.layoutCamera = view.buttonPostionCamera;
		// the controls the editor moves, named and placed in front of its camera as the gameplay scene's controls
		for (int i = 0; i < GamePlayScene.Controls.Length; i++)
			SceneKit.Make(GamePlayScene.Controls[i], layout.transform, typeof(DraggButton), typeof(BoxCollider)).transform.localPosition = GamePlayScene.Places[i];

		PopUpSystem popUps = SceneKit.Add<PopUpSystem>("PopUpSystem");
		popUps.popupSimple = view.popUpWindow = SceneKit.Add<PopUpWindow>("popUpWindow", popUps.transform);
		popUps.popupStatusMessage = view.popupStatusMessage = SceneKit.Add<PopUpStatusWindow>("popupStatusMessage", popUps.transform);
		popUps.popupWithDescriptionAndConfirmButtons = view.popupWithDescriptionAndConfirmButtons = SceneKit.Add<PopUpWithConfirmButtons>("popupWithDescriptionAndConfirmButtons", popUps.transform);
		view.popupSignIntoFacebook = SceneKit.Add<PopUpWithConfirmButtons>("popupSignIntoFacebook", popUps.transform);
		view.popupBuyAllLevelsPrefab = SceneKit.Add<PopUpScreenshotsLevels>("popupBuyAllLevels", prefabs);
		view.assetLoader = SceneKit.Add<LoadAssetBundles>("assetLoader", prefabs);
		view.mouseCursorPrefab = SceneKit.Add<GUITexture>("mouseCursor", prefabs);
		view.loadingScreen = LoadingScreen();
		// the screen a level with friends' scores loads behind, with the scores panel
		view.loadingScreenFriends = LoadingScreen();
		view.loadingScreenFriends.friendsHighScores = SceneKit.Add<FriendsHighscores>("FriendsHighscores", view.loadingScreenFriends.transform);

		// Buttons of other builds exist, hidden; the popups' buttons go in the right column. Then the
		// other references get blanks.
		Transform[] roots = { view.transform, menus, popUps.transform, view.loadingScreen.transform, view.buttonPostionCamera.transform, prefabs, view.loadingScreenFriends.transform };
		foreach (Transform root in roots)
			foreach (MonoBehaviour b in root.GetComponentsInChildren<MonoBehaviour>(true))
			{
				int k = 0;
				foreach (FieldInfo f in b.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
					if (typeof(Button).IsAssignableFrom(f.FieldType) && !(Object)f.GetValue(b))
					{
						Button button = Btn(f.Name, b is MainMenuView ? unused : b.transform, f.FieldType);
						button.transform.position = new Vector3(5, 4 - k++, 0);
						f.SetValue(b, button);
					}
			}
		foreach (Transform root in roots) SceneKit.FillAll(root.gameObject);
		view.loadingScreen.friendsHighScores = null;
		// what the menu copies are prefab assets, out of the scene
		foreach (Transform t in prefabs) Engine.MakePrefab(t.gameObject);

		// Keys and the controller walk each screen's buttons in order (a sliding menu's after the button that
		// opens it), the hidden ones skipped; a screen's first button, or its level list, is selected when shown.
		SliderMenu[] sliders = menus.GetComponentsInChildren<SliderMenu>(true);
		foreach (Transform group in menus)
		{
			if (group.GetComponent<SliderMenu>()) continue;
			Button[] buttons = group.GetComponentsInChildren<Button>(true)
				.SelectMany(b => new[] { b }.Concat(sliders.Where(m => m.activationButton == b).SelectMany(m => m.buttons))).ToArray();
			SceneKit.Walk(buttons);
			ScrollListNavElement list = buttons.OfType<ScrollListNavElement>().FirstOrDefault();
			if (Screens.Any(screen => screen[0] == group.name)) (list ?? buttons[0]).setSelectedOnEnable = true;
		}
		// the popups likewise
		foreach (Component popup in new Component[] { view.popUpWindow, view.popupStatusMessage, view.popupWithDescriptionAndConfirmButtons, view.popupSignIntoFacebook, view.popupBuyAllLevelsPrefab })
			SceneKit.WalkPopUp(popup);

		// The messages, the popup system and the main menu start shown, so the main menu's first button has the
		// keys as the scene loads (Start hides it again on the way back from a level).
		Transform mainMenu = view.buttonSinglePlayer.transform.parent;
		foreach (Transform t in menus.Cast<Transform>().Concat(popUps.transform.Cast<Transform>()).Concat(new[] { unused, prefabs, roots[3], roots[4], roots[6] }))
			t.gameObject.SetActiveRecursively(t == shown || t == mainMenu);

		// the menu's theme, which LoadWWWAudioClip loads from the game's data folder and plays
		SceneKit.Make("MenuTheme", null, typeof(AudioSource), typeof(LoadWWWAudioClip));
	}

	/// <summary>The screens shown (the groups under Menus), with the popups and the loading screen over them.</summary>
	public static string Screen(MainMenuView menu)
	{
		Transform menus = menu.buttonBackOptions.transform.parent.parent;
		Component[] over = { menu.popUpWindow, menu.popupStatusMessage, menu.popupWithDescriptionAndConfirmButtons, menu.popupSignIntoFacebook, menu.loadingScreen };
		string s = string.Join(" ", menus.Cast<Transform>().Where(t => t.gameObject.active && t.name != "Messages" && !t.GetComponent<SliderMenu>()).Select(t => t.name)
			.Concat(over.Where(c => c && c.gameObject.active).Select(c => c.name)));
		return s == "" ? "none" : s;
	}

	static Camera Cam(string name)
	{
		Camera camera = SceneKit.Add<Camera>(name);
		camera.transform.position = new Vector3(0, 0, -10);
		return camera;
	}

	/// <summary>A collider in the next free place of the grid (four columns, rows one unit apart from the top).</summary>
	static GameObject Box(GameObject go)
	{
		go.transform.position = new Vector3(-5.5f + 2.4f * (slot % 4), 4 - slot / 4, 0);
		slot++;
		if (!go.GetComponent<Collider>()) go.AddComponent<BoxCollider>().size = new Vector3(2, 0.8f, 1);
		return go;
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
		else value = Box(SceneKit.Make(field, parent, t)).GetComponent(t);
		f.SetValue(owner, value);
	}

	/// <summary>A button with a collider, an image and a label; a toggle's first child is its check mark (with its shadow).</summary>
	static Button Btn(string name, Transform parent, Type type)
	{
		GameObject go = Box(SceneKit.Make(name, parent, type, typeof(MeshRenderer)));
		if (name.Contains("Toggle")) SceneKit.Make("Shadow", SceneKit.Make("Checkmark", go.transform, typeof(MeshRenderer)).transform, typeof(MeshRenderer));
		else SceneKit.Make("Image", go.transform, typeof(MeshRenderer));
		SceneKit.Make("Text", go.transform, typeof(TextMesh), typeof(MeshRenderer));
		return (Button)go.GetComponent(type);
	}

	/// <summary>A level list, in a row of its own, with one item per level; arrows and the controller walk it through its ScrollListNavElement, whose action is the list's Play.</summary>
	static UIScrollList List(string name, Transform parent, MainMenuView view)
	{
		GameObject go = Box(SceneKit.Make(name, parent, typeof(UIScrollList), typeof(ScrollListNavElement)));
		go.transform.position = new Vector3(0, -1, 0);
		ScrollListNavElement nav = go.GetComponent<ScrollListNavElement>();
		nav.doTheActionOfThisButtonWhenPressed = (Button)typeof(MainMenuView).GetField(name.Replace("levelSelectScrollList", "buttonPlayLevelSelect")).GetValue(view);
		// the confirm key (read as the controller's first button) plays the level shown
		nav.pollForKeys.Add(KeyCode.Return);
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

	/// <summary>
	/// A root that survives the level load it covers, tapped anywhere; its panels are the parents the screen switches.
	/// It lies in front of the menu and of a level's camera (z -20 to -8), clear of the level's plane (z -2 to 2).
	/// </summary>
	static LoadingScreen LoadingScreen()
	{
		GameObject go = SceneKit.Make("LoadingScreen", null, typeof(Button), typeof(MeshRenderer));
		go.transform.position = new Vector3(0, 0, -5);
		go.tag = "LoadingScreen";
		go.GetComponent<BoxCollider>().size = new Vector3(14, 10, 1);
		LoadingScreen screen = go.AddComponent<LoadingScreen>();
		screen.forceDisconnectButton = Btn("forceDisconnectButton", go.transform, typeof(Button));
		screen.forceDisconnectButton.transform.localPosition = new Vector3(5, 4, 0);
		Transform stats = SceneKit.Make("Stats", go.transform).transform;
		Put(screen, "textLoading", SceneKit.Make("Loading", go.transform).transform);
		Put(screen, "textTip", go.transform);
		foreach (string f in new[] { "textStats", "textStatsCounts", "textCharacterName" }) Put(screen, f, stats);
		Put(screen, "textTapToStart", SceneKit.Make("TapPanel", SceneKit.Make("TapBackdrop", go.transform).transform).transform);
		return screen;
	}
}
