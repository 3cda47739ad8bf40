// The gameplay scene (1, "GamePlay") and the level scenes GamePlayController loads additively into it
// (level index i is scene i+2), built in code: the game's scripts on blank objects, the layers and tags
// the code tests, solid platforms on layer 8, no art. Every inspector reference a script reads is filled;
// the ones a level leaves empty on purpose (lava boss, Santa, module controller) stay empty.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public static class GamePlayScene
{
	const int LEVEL = 8, ENEMY = 9, PLAYER = 10, MUFFIN = 13, PUMPKIN = 23, ICE = 25, PAUSE_MENU = 30;

	/// <summary>
	/// Each character's weapon with the parts it works with, the weapon last (the Bull charges, the stat cards
	/// shoot nothing; the Gnome and the Ninja Kitty, whose weapons no script names, shoot arrows).
	/// </summary>
	static readonly Dictionary<PlayerType.CharacterType, Type[]> Weapons = new Dictionary<PlayerType.CharacterType, Type[]>
	{
		{ PlayerType.CharacterType.Knight, new[] { typeof(BoxCollider), typeof(ArrowScript) } },
		{ PlayerType.CharacterType.Gnome, new[] { typeof(BoxCollider), typeof(ArrowScript) } },
		{ PlayerType.CharacterType.Mage, new[] { typeof(ParticleEmitter), typeof(ElectricityEmitter) } },
		{ PlayerType.CharacterType.Archer, new[] { typeof(BoxCollider), typeof(ArrowScript) } },
		{ PlayerType.CharacterType.Cyclops, new[] { typeof(SphereCollider), typeof(MeshRenderer), typeof(BlackHoleScript) } },
		{ PlayerType.CharacterType.NinjaKitty, new[] { typeof(BoxCollider), typeof(ArrowScript) } },
		{ PlayerType.CharacterType.Dragon, new[] { typeof(FlamethrowerEmitter) } },
		{ PlayerType.CharacterType.Monkey, new[] { typeof(BoxCollider), typeof(AudioSource), typeof(BoomerangScript) } },
		{ PlayerType.CharacterType.Unicorn, new[] { typeof(SphereCollider), typeof(ObjectDrop), typeof(MineScript) } },
		{ PlayerType.CharacterType.Zombie, new[] { typeof(ParticleEmitter), typeof(PukeEmitter) } },
		{ PlayerType.CharacterType.Grizzly, new[] { typeof(SphereCollider), typeof(GrizzlyClawTrigger) } },
		{ PlayerType.CharacterType.Bird, new[] { typeof(SphereCollider), typeof(Rigidbody), typeof(EggScript) } },
		{ PlayerType.CharacterType.Frog, new[] { typeof(LineRenderer), typeof(LineRendererDummyAnimation), typeof(Animation), typeof(LaserScript) } },
		{ PlayerType.CharacterType.RainbowMan, new[] { typeof(NukeScript) } },
		{ PlayerType.CharacterType.PumpKing, new[] { typeof(SphereCollider), typeof(Rigidbody), typeof(Pumpkin) } },
		{ PlayerType.CharacterType.Panda, new[] { typeof(PandaSlamTrigger) } },
		{ PlayerType.CharacterType.Yeti, new[] { typeof(FrostBreath) } },
		{ PlayerType.CharacterType.Bear, new[] { typeof(BoxCollider), typeof(HeavyArrow) } },
	};

	/// <summary>The pause menu's screens: each group is the parent the code shows and hides, with its buttons.</summary>
	static readonly string[][] PauseGroups =
	{
		new[] { "PauseButtons", "buttonResumeGame", "buttonQuitToMenu", "buttonOptions", "buttonHelp", "buttonMoreGames" },
		new[] { "QuitConfirm", "buttonQuitYes", "buttonQuitNo" },
		new[] { "Options", "buttonOptionsBack", "buttonSoundToggle", "buttonMusicToggle", "buttonVoiceFXToggle", "buttonSetGameplayButtonPositions", "buttonBluetoothToggle", "buttonBluetoothHelp" },
		new[] { "Help", "buttonHelpBack" },
		new[] { "ButtonPositions", "buttonBackButtonPositions", "buttonResetButtonPositions" },
		new[] { "MogaHelp", "buttonBackMoga" },
		new[] { "MogaProHelp", "buttonBackMogaPro" },
		new[] { "BluetoothHelp", "buttonBluetoothHelpBack" },
		new[] { "CharacterUpgrade", "buttonBackFromLvlUpCharacters", "buttonBuyPoints" },
		new[] { "BuyPoints", "buttonBuyPoints5", "buttonBuyPoints15", "buttonBuyPoints25", "buttonBuyPoints50", "buttonBuyPoints100", "buttonGetPointsFree", "buttonBuyPointsBack", "buttonBuyPointsConnectionBack", "buttonFinishTransaction" },
		new[] { "AfterDeath", "buttonRestart", "buttonLevelSelect", "buttonLevelUpCharacters", "buttonBackToMainMenuFromMultiplayerGC" },
	};

	public static void Build(int sceneIndex, string name)
	{
		if (sceneIndex == 1)
		{
			BuildGamePlay(-1);
		}
		else if (!Object.FindObjectOfType(typeof(GamePlayController)))
		{
			// a level loaded on its own (the start's --scene) comes in the gameplay scene, which loads it as its debug level
			BuildGamePlay(sceneIndex - 1);
		}
		else if (sceneIndex == 10)
		{
			BuildBeanstalk();
		}
		else
		{
			BuildLevel(sceneIndex);
		}
	}

	// ------------------------------------------------------------------ scene 1

	static void BuildGamePlay(int debugLevel)
	{
		Physics.IgnoreLayerCollision(ENEMY, ENEMY);
		// an ice cube rides with its frozen enemy
		Physics.IgnoreLayerCollision(ENEMY, ICE);
		// the camera rig moves (Camera2D), the camera it carries is the main one
		GameObject rig = SceneKit.Make("CameraRig", null, typeof(Camera2D));
		rig.transform.position = new Vector3(0, 4, -20);
		GameObject camera = SceneKit.Make("Main Camera", rig.transform, typeof(Camera), typeof(AudioListener));
		camera.tag = "MainCamera";
		camera.GetComponent<Camera>().cullingMask = ~(1 << PAUSE_MENU);

		GamePlayController gpc = SceneKit.Make("GamePlayController", null, typeof(GamePlayController), typeof(TutorialGUI), typeof(AudioSource)).GetComponent<GamePlayController>();
		gpc.DebugLoadLevel = debugLevel;
		gpc.playersColors = new[] { Color.red, Color.blue };
		gpc.currCamera = rig.GetComponent<Camera2D>();
		gpc.cameraShowingOnlyPlayer = SceneKit.Add<Camera>("PlayerOnlyCamera", camera.transform);
		gpc.cameraShowingOnlyPlayer.enabled = false;
		gpc.musicManager = SceneKit.Add<MusicManager>("MusicManager");
		gpc.inputController = BuildInput(gpc);
		gpc.pauseMenuController = BuildPauseMenu();
		gpc.popUpSystem = BuildPopUps();
		gpc.playerController = BuildPlayer();
		gpc.cameraShowingOnlyPlayer.cullingMask = 1 << gpc.playerController.playerOnlyLayer;
		BuildInstantiator();
		// level i's unlock shows thumbnail i-1: the list starts with the second level (the first is open from the start)
		gpc.levelThumbsMaterials = GConst.LEVEL_NAMES.Skip(1).Select(level => new Material(Shader.Find("Diffuse")) { name = level, mainTexture = new Texture2D { name = level } }).ToList();
		TutorialGUI tutorial = gpc.GetComponent<TutorialGUI>();
		Transform prefabs = SceneKit.Make("Prefabs", null).transform;
		tutorial.psButtonsPrefab = Prompt("PSButtons", prefabs);
		tutorial.keyboardButtonsPrefab = Prompt("KeyboardButtons", prefabs, typeof(TutorialKeyboardGUI));
		SceneKit.Fill(tutorial);
		foreach (GameObject prompt in new[] { tutorial.tutorialMove, tutorial.tutorialShoot, tutorial.tutorialJump, tutorial.tutorialMuffins })
		{
			Hidden.Add(prompt);
		}
		GameObject[] roots = Engine.Objects.Where(o => o.transform.parent == null).ToArray();
		foreach (MonoBehaviour b in roots.SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>(true)).ToArray())
		{
			Own(b, b.transform);
		}
		foreach (GameObject root in roots)
		{
			SceneKit.FillAll(root);
		}
		PauseMenuController pmc = gpc.pauseMenuController;
		foreach (Transform t in pmc.GetComponentsInChildren<Transform>(true))
		{
			t.gameObject.layer = PAUSE_MENU;
		}
		// the popups are walked by keys as a menu screen is
		foreach (Transform window in gpc.popUpSystem.transform)
		{
			SceneKit.WalkPopUp(window);
		}
		Templates.AddRange(new[] { pmc.scrollListItemPrefab, pmc.popupBuyAllCharactersPrefab.gameObject, pmc.mouseCursorPrefab.gameObject });
		// the game mode is GamePlayController's to add, not the scene's
		Object.DestroyImmediate(gpc.eventsHandler.gameObject);
		HideAll();
	}

	/// <summary>The prompt groups: each parent a PSButtonsGUI (and TutorialKeyboardGUI) hides, with its text and buttons.</summary>
	static readonly string[][] PromptGroups =
	{
		new[] { "Move", "textMove", "buttonRight", "buttonLeft", "buttonRightOff", "buttonLeftOff" },
		new[] { "Jump", "textJump", "buttonX", "buttonXOff" },
		new[] { "Shoot", "textShoot", "buttonSquare", "buttonSquareOff" },
	};

	/// <summary>
	/// A tutorial prompt the TutorialGUI copies: move, jump and shoot each under a parent of its own (a Hide method
	/// hides its button's parent), texts and buttons hidden until the copy shows them. Its scripts share the parts.
	/// </summary>
	static PSButtonsGUI Prompt(string name, Transform parent, params Type[] more)
	{
		GameObject prompt = SceneKit.Make(name, parent, new[] { typeof(PSButtonsGUI) }.Concat(more).ToArray());
		foreach (string[] group in PromptGroups)
		{
			Transform g = SceneKit.Make(group[0], prompt.transform).transform;
			foreach (string part in group.Skip(1))
			{
				Component made = part.StartsWith("text") ? (Component)Text(part, g) : SceneKit.Make(part, g, typeof(MeshRenderer)).transform;
				Hidden.Add(made.gameObject);
				foreach (MonoBehaviour script in prompt.GetComponents<MonoBehaviour>())
				{
					Set(script, part, made is TextMesh ? (object)made : made.gameObject);
				}
			}
		}
		return prompt.GetComponent<PSButtonsGUI>();
	}

	/// <summary>Objects the scene holds inactive (menus, popups, pool items), with all they hold: an object's active is its own.</summary>
	static readonly List<GameObject> Hidden = new List<GameObject>();
	/// <summary>Objects built for the scripts to copy: prefab assets, out of the scene.</summary>
	static readonly List<GameObject> Templates = new List<GameObject>();

	static void HideAll()
	{
		foreach (GameObject go in Templates)
		{
			Engine.MakePrefab(go);
		}
		Templates.Clear();
		foreach (GameObject go in Hidden)
		{
			go.SetActiveRecursively(false);
		}
		Hidden.Clear();
	}

	/// <summary>
	/// The on-screen controls by the names the layouts' templates and the layout editors' DraggButtons carry (a
	/// control's place is saved in prefs under its name), with their places in front of the camera.
	/// </summary>
	public static readonly string[] Controls = { "ArrowLeft", "ArrowRight", "Attack", "Jump", "Perk", "Pause" };
	public static readonly Vector3[] Places = { new Vector3(-6, -4, 4), new Vector3(-4, -4, 4), new Vector3(4, -4, 4), new Vector3(6, -4, 4), new Vector3(6, -2, 4), new Vector3(6, 4, 4) };

	/// <summary>
	/// The GUI hangs in front of the main camera (its scripts measure and raycast with Camera.main), less than 6
	/// ahead: the level's plane (z -2 to 2) stays farther even when the camera zooms in to z -8, so the GUI never
	/// touches the level's physics nor lies behind it. Popups nearest, then the layout editor, the HUD. The pause
	/// menu stays apart, far from the level, on its own layer, seen through its own camera PAUSE ahead of it.
	/// </summary>
	const float POPUPS = 1, PAUSE = 2;

	/// <summary>
	/// The HUD: the on-screen controls (all under one parent the game shows and hides), lives, counters and bars;
	/// the sudden-death icon beside it (shown only by the round), the radar dot's corner and its template.
	/// The InputController's layouts are under the camera too, so their templates are in the controls' frame.
	/// </summary>
	static InputController BuildInput(GamePlayController gpc)
	{
		Transform hud = SceneKit.Make("HUD", Camera.main.transform).transform;
		Transform controls = SceneKit.Make("Controls", hud).transform;
		InputController input = SceneKit.Add<InputController>("InputController", Camera.main.transform);
		Transform[] b = ControlBoxes(controls);
		input.buttonLeft = b[0];
		input.buttonRight = b[1];
		input.buttonAttack = b[2];
		input.buttonJump = b[3];
		input.buttonPerk = b[4];
		input.buttonPause = b[5];
		input.rageMeter = SceneKit.Make("RageMeter", hud).transform;
		input.topLeftUI = SceneKit.Make("TopLeftUI", hud).transform;
		input.mainGUILayouts = new[] { Layout<MainGUILayout>("LayoutPhone", input), Layout<MainGUILayout>("LayoutTablet", input), Layout<CustomGUILayout>("LayoutCustom", input) };

		Transform lives = SceneKit.Make("Lives", input.topLeftUI).transform;
		gpc.playerLivesUI = SceneKit.Children(lives, "Life", 3, typeof(MeshRenderer)).Select(t => t.gameObject).ToArray();
		gpc.RageProgressBar = SceneKit.Add<ProgressBar>("RageProgressBar", input.rageMeter);
		gpc.BossHealthBar = SceneKit.Add<ProgressBar>("BossHealthBar", SceneKit.Make("BossBar", hud).transform);
		gpc.inGameMuffinCount = Text("MuffinCount", input.topLeftUI);
		gpc.inGameMessageTextCentered = Text("CenteredMessage", hud);
		gpc.textMultiplayerNotifications = Text("MultiplayerNotifications", hud);
		gpc.suppedDeathIcon = SceneKit.Make("SuddenDeathIcon", Camera.main.transform, typeof(MeshRenderer)).transform;
		gpc.suppedDeathIcon.localPosition = new Vector3(0, 3, 4);
		Hidden.Add(gpc.suppedDeathIcon.gameObject);
		// a dot goes to the border by its corner's reach: the bottom left corner of the view, a little inside
		gpc.muffinRadarDotTransform = SceneKit.Make("MuffinRadarDotPosition", hud).transform;
		gpc.muffinRadarDotTransform.localPosition = new Vector3(-6, -4.5f, 4);
		gpc.muffinRadarDot = SceneKit.Make("MuffinRadarDot", null, typeof(MeshRenderer), typeof(RadarDot)).GetComponent<RadarDot>();
		Engine.MakePrefab(gpc.muffinRadarDot.gameObject);
		return input;
	}

	static T Layout<T>(string name, InputController input) where T : MainGUILayout
	{
		T layout = SceneKit.Add<T>(name, input.transform);
		layout.tempGUIParent = SceneKit.Make("Template", layout.transform);
		Transform parent = layout.tempGUIParent.transform;
		Transform[] t = ControlBoxes(parent);
		layout.arrowLeft = t[0];
		layout.arrowRight = t[1];
		layout.attackButton = t[2];
		layout.jumpButton = t[3];
		layout.perkButton = t[4];
		layout.pauseButton = t[5];
		layout.topLeftUI = SceneKit.Make("TopLeftUI", parent).transform;
		layout.rageMeter = SceneKit.Make("RageMeter", parent).transform;
		return layout;
	}

	/// <summary>The six controls under parent at their places, each a trigger box with the parts.</summary>
	static Transform[] ControlBoxes(Transform parent, params Type[] parts)
	{
		return Enumerable.Range(0, Controls.Length).Select(i =>
		{
			Transform control = Box(Controls[i], parent, Places[i], Vector3.one, 0, true).transform;
			foreach (Type part in parts) control.gameObject.AddComponent(part);
			return control;
		}).ToArray();
	}

	/// <summary>The pause menu with its screens (inactive until shown) and one upgrade card per character, in CharacterType order.</summary>
	static PauseMenuController BuildPauseMenu()
	{
		PauseMenuController pmc = SceneKit.Make("PauseMenu", null, typeof(PauseMenuController), typeof(AudioSource)).GetComponent<PauseMenuController>();
		pmc.transform.position = new Vector3(1000, 0, 0);
		Dictionary<string, Transform> groups = new Dictionary<string, Transform>();
		foreach (string[] group in PauseGroups)
		{
			Transform parent = groups[group[0]] = SceneKit.Make(group[0], pmc.transform).transform;
			for (int i = 0; i < group.Length - 1; i++)
			{
				// side by side, five a row, so a click hits one
				Button button = MakeButton(group[i + 1], parent);
				button.transform.localPosition = new Vector3(-5 + 2.5f * (i % 5), i < 5 ? 2 : 0, 0);
				Set(pmc, group[i + 1], button);
			}
		}
		pmc.groupAfterDeathMenu = groups["AfterDeath"].gameObject;
		pmc.groupBuyPointsMenu = groups["BuyPoints"].gameObject;
		pmc.pauseCamera = SceneKit.Add<Camera>("PauseCamera", pmc.transform);
		pmc.pauseCamera.transform.localPosition = new Vector3(0, 0, -PAUSE);
		pmc.pauseCamera.cullingMask = 1 << PAUSE_MENU;
		// its layout editor, seen through the main camera like the controls, a little nearer than they
		GUILayoutCreator editor = SceneKit.Add<GUILayoutCreator>("GUILayoutCreator", Camera.main.transform);
		editor.layoutCamera = Camera.main;
		foreach (Transform control in ControlBoxes(editor.transform, typeof(DraggButton))) control.localPosition -= Vector3.forward;
		pmc.draggButtonsParent = editor.transform;
		Hidden.Add(editor.gameObject);
		pmc.scrollListCamera = SceneKit.Add<Camera>("ScrollListCamera", pmc.transform);
		pmc.scrollListCamera.transform.localPosition = pmc.pauseCamera.transform.localPosition;
		pmc.scrollListCamera.cullingMask = pmc.pauseCamera.cullingMask;

		Transform pause = groups["PauseButtons"];
		pmc.pauseNextCharacterUnlockMuffinCount = Text("Count", SceneKit.Make("NextCharacterUnlock", pause).transform);
		pmc.pauseNextLevelUnlockMuffinCount = Text("Count", SceneKit.Make("Panel", SceneKit.Make("NextLevelUnlock", pause).transform).transform);

		Transform afterDeath = groups["AfterDeath"];
		// the perk lists below the buttons, side by side (with one perk slot the first moves to the middle)
		pmc.perkScrollList1 = SceneKit.Make("PerkList1", afterDeath, typeof(BoxCollider), typeof(UIScrollList), typeof(ScrollListNavElement)).GetComponent<UIScrollList>();
		pmc.perkScrollList2 = SceneKit.Make("PerkList2", afterDeath, typeof(BoxCollider), typeof(UIScrollList), typeof(ScrollListNavElement)).GetComponent<UIScrollList>();
		pmc.perkScrollList1.transform.localPosition = new Vector3(-3, -2, 0);
		pmc.perkScrollList2.transform.localPosition = new Vector3(3, -2, 0);
		pmc.XpProgressBar = SceneKit.Add<ProgressBarXP>("XpProgressBar", afterDeath);
		pmc.nextUnlockText = new[] { Text("Text", SceneKit.Make("NextUnlockSmall", afterDeath).transform), Text("Text", SceneKit.Make("NextUnlockLarge", afterDeath).transform) };
		pmc.nextUnlockThumb = new Renderer[] { SceneKit.Add<MeshRenderer>("Thumb", pmc.nextUnlockText[0].transform.parent), SceneKit.Add<MeshRenderer>("Thumb", pmc.nextUnlockText[1].transform.parent) };
		foreach (string text in new[] { "textBelowXPBar", "multiplierText", "playerLevelText", "notificationBadgeText", "textMeshRequiredSmall", "textMeshRequiredLarge", "currentScore", "scorePlayerRed", "scorePlayerBlue" })
		{
			Set(pmc, text, Text(text, afterDeath));
		}
		pmc.scrollListItemPrefab = SceneKit.Make("PerkItem", pmc.transform, typeof(BoxCollider), typeof(ScrollListItem));
		pmc.thumbsPerks = Enumerable.Range(0, 7).Select(i => new Material(Shader.Find("Diffuse")) { name = "Perk" + i }).ToArray();

		pmc.buttonsCharactersPool = SceneKit.Make("Characters", groups["CharacterUpgrade"]).transform;
		BuildCharacterCards(pmc.buttonsCharactersPool);
		pmc.pointsText = Text("Points", groups["CharacterUpgrade"]);
		foreach (Transform group in groups.Values)
		{
			Hidden.Add(group.gameObject);
		}
		// Keys and the controller walk each screen's buttons in order (its perk lists after them; a card's upgrade
		// button is the card's to select), the hidden ones skipped; a screen's first button is selected when shown,
		// then its first perk list if that is shown, as the main menu's level lists.
		foreach (Transform group in groups.Values)
		{
			Button[] buttons = group.GetComponentsInChildren<Button>(true).Where(b => b.name != "Upgrade").ToArray();
			SceneKit.Walk(buttons);
			buttons[0].setSelectedOnEnable = true;
			ScrollListNavElement list = buttons.OfType<ScrollListNavElement>().FirstOrDefault();
			if (list) list.setSelectedOnEnable = true;
		}
		// Pause and Escape go back from the pause menu and the upgrade menu, as CharacterCard hands them on
		pmc.buttonResumeGame.pollForKeys.AddRange(new[] { KeyCode.Pause, KeyCode.Escape });
		pmc.buttonBackFromLvlUpCharacters.pollForKeys.AddRange(new[] { KeyCode.Pause, KeyCode.Escape });
		return pmc;
	}

	/// <summary>
	/// The upgrade cards. Stats go damage, fire rate (shots per 10 s), range, speed, emission over three
	/// levels; the Bull's first is its rage length, the Unicorn's its rate and mine range, Health's level
	/// the extra lives and PerkSlots' the perk slots. Characters unlock every 15 muffins along UNLOCK_ORDER.
	/// </summary>
	static void BuildCharacterCards(Transform pool)
	{
		foreach (PlayerType.CharacterType type in Enum.GetValues(typeof(PlayerType.CharacterType)))
		{
			bool perks = type == PlayerType.CharacterType.PerkSlots;
			CharacterCard card = (CharacterCard)SceneKit.Make(type.ToString(), pool, perks ? typeof(PerksCharacterCard) : typeof(CharacterCard)).GetComponent(perks ? typeof(PerksCharacterCard) : typeof(CharacterCard));
			card.playerType = type;
			card.transform.localPosition = new Vector3(-6 + 1.2f * ((int)type % 11), 0.8f - 1.2f * ((int)type / 11), 0);
			int order = Array.IndexOf(GConst.UNLOCK_ORDER, type);
			card.muffinsRequiredToUnlock = order >= 0 ? order * 15 : type == PlayerType.CharacterType.Bull ? 200 : 0;
			int levels = perks ? 7 : 3;
			float[][] minMax = type == PlayerType.CharacterType.Bull ? new[] { new[] { 9f, 12f } }
				: type == PlayerType.CharacterType.Unicorn ? new[] { new[] { 5f, 10f }, new[] { 1f, 1.5f } }
				: new[] { new[] { 100f, 200f }, new[] { 20f, 40f }, new[] { 4f, 8f }, new[] { 15f, 25f }, new[] { 20f, 40f } };
			card.minMaxValuesPerProperty = minMax.Select(v => new CharacterCard.MinMaxValuePair { minValue = v[0], maxValue = v[1] }).ToArray();
			card.propertyValues = minMax.Select(v => new CharacterCard.ValueWRTLevelArray { percentActiveByLevel = Enumerable.Range(0, levels).Select(l => l * 100 / (levels - 1)).ToArray() }).ToArray();
			card.pointsRequiredPerLevelUpgrade = Enumerable.Range(1, levels).ToArray();
			card.textLevelZoomedIn = Text("Level", SceneKit.Make("Panel", SceneKit.Make("ZoomedIn", card.transform).transform).transform);
			card.buttonUpgrade = MakeButton("Upgrade", SceneKit.Make("UpgradePanel", card.transform).transform);
			card.buttonSlot = MakeButton(type + "Slot", card.transform);
			if (perks)
			{
				((PerksCharacterCard)card).perkThumbsRenderers = SceneKit.Children(card.transform, "PerkThumb", 6, typeof(MeshRenderer)).Select(t => t.GetComponent<Renderer>()).ToArray();
			}
		}
	}

	static PopUpSystem BuildPopUps()
	{
		PopUpSystem popUps = SceneKit.Add<PopUpSystem>("PopUpSystem", Camera.main.transform);
		popUps.transform.localPosition = new Vector3(0, 0, POPUPS);
		popUps.fadeTime = 0.3f;
		popUps.backgroundGrey = SceneKit.Make("BackgroundGrey", popUps.transform, typeof(MeshRenderer)).transform;
		popUps.tutorialGranny = SceneKit.Make("TutorialGranny", popUps.transform, typeof(MeshRenderer));
		Hidden.Add(popUps.backgroundGrey.gameObject);
		Hidden.Add(popUps.tutorialGranny);
		// each window of its own, hidden; the level-unlocked one shows a thumbnail (its message casts it so); a
		// window's buttons (the rate-the-game row holds the two its message sets) side by side, the background's
		// in the middle, so a click hits one
		foreach (FieldInfo f in typeof(PopUpSystem).GetFields().Where(f => typeof(MonoBehaviour).IsAssignableFrom(f.FieldType) && f.GetValue(popUps) == null))
		{
			Type type = f.Name == "popupLevelUnlocked" ? typeof(PopUpWithThumbMaterial) : f.FieldType;
			MonoBehaviour window = (MonoBehaviour)SceneKit.Make(f.Name, popUps.transform, type).GetComponent(type);
			Own(window, window.transform);
			if (window is PopUpWithManyButtons)
			{
				((PopUpWithManyButtons)window).buttons = Enumerable.Range(0, f.Name == "popupRateGame" ? 2 : 3).Select(i => MakeButton("Button" + i, window.transform)).ToArray();
			}
			int k = 0;
			foreach (Button button in window.GetComponentsInChildren<Button>(true).Where(b => b.name != "backgroundButton"))
			{
				button.transform.localPosition = new Vector3((k % 2 == 0 ? -3 : 3) * (k / 2 + 1), 0, 0);
				k++;
			}
			(f.Name.EndsWith("Prefab") ? Templates : Hidden).Add(window.gameObject);
			f.SetValue(popUps, window);
		}
		LevelStars stars = popUps.popupHighScore.levelStars;
		stars.stars = SceneKit.Children(stars.transform, "Star", 5, typeof(MeshRenderer)).Select(t => t.GetComponent<Renderer>()).ToArray();
		return popUps;
	}

	/// <summary>The player (layer 10) with one character per CharacterType, each with its mesh and its weapon pool.</summary>
	static PlayerController BuildPlayer()
	{
		GameObject go = SceneKit.Make("Player", null, typeof(CharacterController), typeof(AudioSource), typeof(PlayerController));
		go.layer = PLAYER;
		PlayerController pc = go.GetComponent<PlayerController>();
		pc.jumpSpeed = 16; // high enough to reach the level's ledges
		pc.ammoSpawnPosition = SceneKit.Make("AmmoSpawnPosition", go.transform).transform;
		pc.ammoSpawnPosition.localPosition = new Vector3(0.8f, 0, 0);
		pc.speedTrail = SceneKit.Add<TrailRenderer>("SpeedTrail", go.transform);
		List<PlayerType> characters = new List<PlayerType>();
		foreach (PlayerType.CharacterType type in Enum.GetValues(typeof(PlayerType.CharacterType)))
		{
			Type characterScript = type == PlayerType.CharacterType.Bull ? typeof(Bull) : type == PlayerType.CharacterType.PumpKing ? typeof(PumpKing)
				: type == PlayerType.CharacterType.Yeti ? typeof(SnowMan) : type == PlayerType.CharacterType.Unicorn ? typeof(Unicorn) : typeof(PlayerType);
			PlayerType character = (PlayerType)SceneKit.Make(type.ToString(), go.transform, characterScript).GetComponent(characterScript);
			character.playerMesh = SceneKit.Make("Mesh", character.transform, typeof(MeshRenderer)).transform;
			Animation anim = character.gameObject.AddComponent<Animation>();
			foreach (string clip in new[] { "Shoot", "BuildWall" })
			{
				anim.AddClip(new AnimationClip { name = clip, length = 0.5f }, clip);
			}
			Type[] weapon;
			if (Weapons.TryGetValue(type, out weapon))
			{
				// emitters are carried by the character, projectiles fly from a pool of their own
				Type script = weapon[weapon.Length - 1];
				bool carried = typeof(BaseWeaponEmitter).IsAssignableFrom(script);
				character.weaponProjectilesPool = Pool(type + "Weapons", carried ? character.transform : null, carried ? 1 : 3, type == PlayerType.CharacterType.PumpKing ? PUMPKIN : 0, weapon);
				foreach (Transform w in character.weaponProjectilesPool)
				{
					// a mesh first (an arrow's sticky copy takes its material); colliders small enough to leave the player's at the muzzle
					GameObject mesh = SceneKit.Make(type == PlayerType.CharacterType.Monkey ? "Banana" : "Mesh", w, typeof(MeshRenderer));
					foreach (Collider col in w.GetComponents<Collider>()) col.isTrigger = !w.rigidbody;
					// a trigger its script moves has a kinematic rigidbody, or it would meet no wall (Unity's trigger rule)
					if (w.collider && w.collider.isTrigger) w.gameObject.AddComponent<Rigidbody>().isKinematic = true;
					if (w.GetComponent<BoxCollider>()) w.GetComponent<BoxCollider>().size = Vector3.one * 0.4f;
					if (w.GetComponent<SphereCollider>()) w.GetComponent<SphereCollider>().radius = 0.2f;
					if (type == PlayerType.CharacterType.Archer || type == PlayerType.CharacterType.NinjaKitty) w.GetComponent<ArrowScript>().arrowType = ArrowScript.ArrowType.ArcherArrow;
					if (type == PlayerType.CharacterType.Monkey)
					{
						// the banana spins; its shine keeps its own turn
						w.GetComponent<BoomerangScript>().rotatorr = mesh.AddComponent<ObjectRotator>();
						SceneKit.Make("Shine", mesh.transform, typeof(MeshRenderer), typeof(ConstantWorldRotation));
					}
					if (carried) Aim(type, w);
				}
			}
			if (character is PumpKing)
			{
				((PumpKing)character).headTransform = SceneKit.Make("Head", character.transform, typeof(MeshRenderer)).transform;
				((PumpKing)character).inflatingHead = SceneKit.Make("InflatingHead", character.transform, typeof(MeshRenderer)).transform;
			}
			if (character is SnowMan)
			{
				SnowMan yeti = (SnowMan)character;
				// a cube for every enemy the level lets on screen
				int cubes = GConst.MAX_ENEMIES_ON_SCREEN_PER_DIFFICULTY.Max();
				yeti.smallIceCubesPool = Pool("SmallIceCubes", null, cubes, ICE, typeof(BoxCollider), typeof(IceCube));
				yeti.largeIceCubesPool = Pool("LargeIceCubes", null, cubes, ICE, typeof(BoxCollider), typeof(IceCube));
				foreach (IceCube cube in yeti.largeIceCubesPool.GetComponentsInChildren<IceCube>(true)) cube.large = true;
				yeti.iceWallsPool = Pool("IceWalls", null, 2, LEVEL, typeof(BoxCollider), typeof(IceWall));
			}
			characters.Add(character);
		}
		pc.characters = characters.ToArray();
		return pc;
	}

	/// <summary>
	/// Points a carried emitter ahead of the player as he starts, facing right: a character looks left at a positive
	/// x scale and the player turns it by its scale, so ahead is its local -x, and the emitters sit there. A
	/// particle's velocity turns and mirrors with the character, so the lightning and the flames fly along local
	/// -x, and the puke and the frost, which their scripts send along local y, are turned to it. Each particle
	/// flies a few units; the flames hit and light the ground within their attack distance, the frost freezes
	/// within its own. Nothing emits until the weapon does.
	/// </summary>
	static void Aim(PlayerType.CharacterType type, Transform weapon)
	{
		weapon.localPosition = new Vector3(-0.8f, 0, 0);
		if (type == PlayerType.CharacterType.Mage)
		{
			weapon.particleEmitter.localVelocity = new Vector3(-12, 0, 0);
			weapon.GetComponent<ElectricityEmitter>().energySparks = SceneKit.Add<ParticleEmitter>("EnergySparks", weapon);
		}
		else if (type == PlayerType.CharacterType.Zombie)
		{
			weapon.localRotation = Quaternion.Euler(0, 0, 90);
		}
		else if (type == PlayerType.CharacterType.Dragon)
		{
			// low, so that the flames lick the ground
			weapon.localPosition = new Vector3(-1, -0.5f, 0);
			FlamethrowerEmitter flames = weapon.GetComponent<FlamethrowerEmitter>();
			flames.fireAttackDistance = 0.6f;
			flames.roundFlamesEmitter = SceneKit.Add<ParticleEmitter>("RoundFlames", weapon);
			flames.burningFlamesEmitter = SceneKit.Add<ParticleEmitter>("BurningFlames", weapon);
			flames.glowBackgroundEmitter = SceneKit.Add<ParticleEmitter>("GlowBackground", weapon);
			flames.jetStartFlamesEmitter = SceneKit.Add<ParticleEmitter>("JetStartFlames", weapon);
			flames.roundFlamesEmitter.localVelocity = flames.burningFlamesEmitter.localVelocity = new Vector3(-8, 0, 0);
			flames.jetStartFlamesEmitter.localVelocity = new Vector3(-4, 0, 0);
		}
		else if (type == PlayerType.CharacterType.Yeti)
		{
			weapon.localRotation = Quaternion.Euler(0, 0, 90);
			FrostBreath frost = weapon.GetComponent<FrostBreath>();
			frost.frostAttackDistance = 0.5f;
			frost.mainEmitter = SceneKit.Add<ParticleEmitter>("MainEmitter", weapon);
		}
		foreach (ParticleEmitter emitter in weapon.GetComponentsInChildren<ParticleEmitter>(true))
		{
			emitter.emit = false;
			emitter.minEnergy = emitter.maxEnergy = 0.6f;
		}
	}

	/// <summary>The Instantiator with its muffin and effect pools and the enemy formations, one tier per difficulty.</summary>
	static void BuildInstantiator()
	{
		Instantiator ins = SceneKit.Add<Instantiator>("Instantiator");
		ins.gameObject.AddComponent<NetworkView>();
		Transform t = ins.transform;
		ins.normalMuffinsPool = Pool("NormalMuffins", t, 1, MUFFIN, typeof(SphereCollider), typeof(ObjectDrop), typeof(MuffinScript));
		ins.silverMuffinsPool = Pool("SilverMuffins", t, 1, MUFFIN, typeof(SphereCollider), typeof(ObjectDrop), typeof(MuffinScript));
		ins.goldMuffinsPool = Pool("GoldMuffins", t, 1, MUFFIN, typeof(SphereCollider), typeof(ObjectDrop), typeof(MuffinScript));
		foreach (Transform pool in new[] { ins.normalMuffinsPool, ins.silverMuffinsPool, ins.goldMuffinsPool })
		{
			foreach (Transform muffin in pool) muffin.GetComponent<SphereCollider>().isTrigger = true;
		}
		// a flame lasts 2.5 s and the Dragon's breath lights one every 0.2 s
		ins.groundFlamesPool = Pool("GroundFlames", t, 13, 0, typeof(GroundFlames), typeof(ParticleSystemActivator));
		ins.pandaSlamSmokePool = Pool("PandaSlamSmokes", t, 2, 0, typeof(ParticleEmitter), typeof(MeshRenderer));
		ins.pumpkinExplosionsPool = Pool("PumpkinExplosions", t, 2, 0, typeof(ParticleSystemActivator));
		ins.eggExplosionsPool = Pool("EggExplosions", t, 2, 0, typeof(ParticleSystemActivator));
		ins.enemyImpactsSmallPool = Pool("EnemyImpactsSmall", t, 3, 0, typeof(ParticleSystemActivator));
		ins.enemyImpactsLargePool = Pool("EnemyImpactsLarge", t, 3, 0, typeof(ParticleSystemActivator));
		ins.starsSparksLargePool = Pool("StarsSparksLarge", t, 2, 0, typeof(ParticleSystemActivator));
		ins.electricitySparksLargePool = Pool("ElectricitySparks", t, 2, 0, typeof(ParticleSystemActivator));
		ins.unicornPoopExplosionsPool = Pool("UnicornPoopExplosions", t, 2, 0, typeof(ParticleSystemActivator));
		ins.CrackingIce4SmallEnemiesPool = Pool("CrackingIceSmall", t, 2, 0, typeof(Animation));
		ins.CrackingIce4LargeEnemiesPool = Pool("CrackingIceLarge", t, 2, 0, typeof(Animation));
		ins.CrackingIceWallPool = Pool("CrackingIceWalls", t, 2, 0, typeof(Animation));
		foreach (Animation crack in new[] { ins.CrackingIce4SmallEnemiesPool, ins.CrackingIce4LargeEnemiesPool, ins.CrackingIceWallPool }.SelectMany(p => p.GetComponentsInChildren<Animation>(true)))
		{
			crack.clip = new AnimationClip { name = "CubeCracking" };
			crack.AddClip(crack.clip, "CubeCracking");
		}
		ins.rainbowTrailsPool = Pool("RainbowTrails", t, 3, 0);
		ins.stickyArrowsPool = Pool("StickyArrows", t, 3, 0, typeof(StickyArrow));
		ins.stickyShurikensPool = Pool("StickyShurikens", t, 3, 0, typeof(StickyArrow));
		// the implosion grows then shrinks, then hides, as a hit's stars
		ins.blackHolesPool = Pool("BlackHoles", t, 2, 0, typeof(BlackHole), typeof(Animation), typeof(AutoAnimationPlayer));
		foreach (Animation implosion in ins.blackHolesPool.GetComponentsInChildren<Animation>(true)) implosion.clip = Clip(implosion, "BlackHole", 0.5f);
		ins.stickyFireTrailsPool = Pool("StickyFireTrails", t, 3, 0, typeof(ParticleEmitter), typeof(StickyFireTrails));
		ins.scoreTextsPool = Pool("ScoreTexts", t, 3, 0, typeof(TextMesh), typeof(MeshRenderer), typeof(Score3DText));
		ins.floatingTextsPool = Pool("FloatingTexts", t, 3, 0, typeof(TextMesh), typeof(MeshRenderer), typeof(Score3DText));
		ins.starsHitL = Stars("StarsHitLeft", t);
		ins.starsHitR = Stars("StarsHitRight", t);
		ins.activeEnemies = new List<EnemyModel>();
		// the debug cap (1 in the code) no tighter than the per-difficulty caps, so those and the level's apply
		ins.debugMaxEnemiesOnScreen = GConst.MAX_ENEMIES_ON_SCREEN_PER_DIFFICULTY.Max();

		// A formation is triples (enemy type, spawn point: -1 left, 0 either, 1 right, seconds to the next; -1 ends it).
		// One enemy each: the spawner checks the caps before a formation, so the enemies on screen stay within them.
		float[][] easy = { new float[] { 0, -1, -1 }, new float[] { 0, 1, -1 } };
		float[][] hard = { new float[] { 0, 0, -1 }, new float[] { 1, 0, -1 }, new float[] { 2, 0, -1 } };
		ins.formationsTree = Enumerable.Range(0, GConst.MAX_ENEMIES_ON_SCREEN_PER_DIFFICULTY.Length).Select(d => new Instantiator.FormationPool
		{
			difficulty = d,
			timeBetweenFormations = 3,
			formations = (d == 0 ? easy : hard).Select(f => new Instantiator.Formation(f)).ToList(),
		}).ToArray();
	}

	/// <summary>A hit's stars (emitted by the code): they play their clip each time they are shown, then hide.</summary>
	static ParticleEmitter Stars(string name, Transform parent)
	{
		ParticleEmitter stars = SceneKit.Make(name, parent, typeof(ParticleEmitter), typeof(Animation), typeof(AutoAnimationPlayer)).GetComponent<ParticleEmitter>();
		stars.emit = false;
		stars.animation.clip = Clip(stars.animation, "StarsHit", 0.5f);
		return stars;
	}

	// ------------------------------------------------------------------ level scenes

	/// <summary>
	/// A level: ground with a pit in the middle (the fall-off trigger below it), ledges, side walls, two
	/// enemy spawn points at the top, muffin and player spawn points on the platforms, a pair of portals
	/// at the ends of the top floor, and the enemy pools. The lava pit (9) has its boss and rock pool, and no walls;
	/// the graveyard (4) its Dracula; Christmas (8) its gifts and chimney; the castle (6) a drawbridge over the
	/// hole, mud on the right ground and torches.
	/// </summary>
	static void BuildLevel(int scene)
	{
		Transform level = SceneKit.Make("Level" + scene, null).transform;
		Box("GroundLeft", level, new Vector3(-8, 0, 0), new Vector3(12, 1, 2), LEVEL, false);
		Box("GroundRight", level, new Vector3(8, 0, 0), new Vector3(12, 1, 2), LEVEL, false);
		Box("LedgeLeft", level, new Vector3(-9, 4, 0), new Vector3(6, 0.5f, 2), LEVEL, false);
		Box("LedgeRight", level, new Vector3(9, 4, 0), new Vector3(6, 0.5f, 2), LEVEL, false);
		Box("Top", level, new Vector3(0, 8, 0), new Vector3(12, 0.5f, 2), LEVEL, false);
		if (scene != 9)
		{
			Box("WallLeft", level, new Vector3(-14.5f, 6, 0), new Vector3(1, 16, 2), LEVEL, false);
			Box("WallRight", level, new Vector3(14.5f, 6, 0), new Vector3(1, 16, 2), LEVEL, false);
		}
		Pit(level, new Vector3(0, -4, 0), new Vector3(0, 12, 0));
		Portal(level, new Vector3(-5.5f, 9.5f, 0));
		Portal(level, new Vector3(5.5f, 9.5f, 0));

		LevelSetUp setUp = LevelSetUpFor(level, scene);
		setUp.enemySpawnPositionsPool = Points("EnemySpawnPositions", level, typeof(Transform), new Vector3(-4, 12, 0), new Vector3(4, 12, 0));
		setUp.muffinSpawnPointsPool = Points("MuffinSpawnPoints", level, typeof(MuffinSpawnPoint), new Vector3(-9, 5.5f, 0), new Vector3(9, 5.5f, 0), new Vector3(0, 9.5f, 0), new Vector3(-10, 1.5f, 0), new Vector3(10, 1.5f, 0));
		setUp.playerSpawnPointsPool = Points("PlayerSpawnPoints", level, typeof(Transform), new Vector3(-6, 1.6f, 0), new Vector3(6, 1.6f, 0));
		if (scene == 9)
		{
			// no walls: the lava runs off both ends, so a rock no one beats walks into the pit within some
			// 15 s (a body in its way turns it back), and one comes every 4 s
			setUp.lavaBallsPool = Pool("LavaRocks", level, 5, ENEMY, Enemy(typeof(EnemyLavaBall)));
			setUp.lavaBoss = SceneKit.Add<LavaBoss>("LavaBoss", level);
			SceneKit.Fill(setUp.lavaBoss);
			foreach (EnemyModel rock in setUp.lavaBallsPool.GetComponentsInChildren<EnemyModel>(true)) rock.enemyType = 3;
		}
		if (scene == 8)
		{
			setUp.XmasGiftPool = Pool("XmasGifts", level, 1, MUFFIN, typeof(SphereCollider), typeof(ObjectDrop), typeof(SantaGiftScript));
			setUp.SilverXmasGiftPool = Pool("SilverXmasGifts", level, 1, MUFFIN, typeof(SphereCollider), typeof(ObjectDrop), typeof(SantaGiftScript));
			setUp.GoldXmasGiftPool = Pool("GoldXmasGifts", level, 1, MUFFIN, typeof(SphereCollider), typeof(ObjectDrop), typeof(SantaGiftScript));
			// a gift is picked up as a muffin is, by walking into it
			foreach (Transform pool in new[] { setUp.XmasGiftPool, setUp.SilverXmasGiftPool, setUp.GoldXmasGiftPool })
			{
				foreach (Transform gift in pool) gift.GetComponent<SphereCollider>().isTrigger = true;
			}
			setUp.ChimneyON = SceneKit.Make("ChimneyOn", level);
			setUp.ChimneyOFF = SceneKit.Make("ChimneyOff", level);
			Box("Chimney", level, new Vector3(12, 6, 0), new Vector3(1, 2, 2), 0, true).tag = "Finish";
		}
		if (scene == 4)
		{
			// Dracula, shown by the mode every fifth muffin: his clip sends the bats as it plays, his
			// thunderstrike's clip its flash
			Dracula dracula = SceneKit.Make("Dracula", level, typeof(Animation), typeof(Dracula)).GetComponent<Dracula>();
			Clip(dracula.animation, "Dracula_spawn_bats", 2, (0.8f, "SpawnBats"), (1.6f, "SpawnBats"));
			dracula.thunderStrike = SceneKit.Make("Thunderstrike", level, typeof(Animation), typeof(Thunderstrike)).GetComponent<Thunderstrike>();
			Clip(dracula.thunderStrike.animation, "Lightning", 1, (0.1f, "ShowLightningEffect"));
			dracula.thunderStrike.materials2Darken = new[] { new Material(Shader.Find("Diffuse")) { name = "Sky" } };
			dracula.thunderStrike.materials2Lighten = new[] { new Material(Shader.Find("Diffuse")) { name = "Graves" } };
			dracula.thunderStrike.targetDarkColor = new Color(0.2f, 0.2f, 0.3f);
			dracula.thunderStrike.targetLightColor = Color.white;
		}
		if (scene == 6)
		{
			// the drawbridge closes the hole, then slides under the left ground and opens it (10 s a round trip)
			PlatformMover bridge = Box("Drawbridge", level, Vector3.zero, new Vector3(4, 1, 2), LEVEL, false).gameObject.AddComponent<PlatformMover>();
			bridge.targetA = SceneKit.Make("DrawbridgeClosed", level).transform;
			bridge.targetB = SceneKit.Make("DrawbridgeOpen", level).transform;
			bridge.targetB.position = new Vector3(-4, 0, 0);
			// an enemy walking into the mud slows down to a halt and dies
			SphereCollider mud = SceneKit.Make("Mud", level, typeof(SphereCollider), typeof(SlowDownTrigger)).GetComponent<SphereCollider>();
			mud.transform.position = new Vector3(11, 1.5f, 0);
			mud.isTrigger = true;
			// eye candy, dropped on low and mid devices
			SceneKit.Make("Torches", level, typeof(ParticleEmitter), typeof(DestroyOnLowEndDevice)).transform.position = new Vector3(0, 10, 1);
		}
		Finish(level);
	}

	/// <summary>
	/// The Beanstalk: three stackable modules, every module compatible with every other, each a floor on the
	/// left and a ledge on the right 3.75 above it; LevelModuleController stacks the next module its height
	/// and 3 above, so the next floor is 3.75 above the ledge: each a jump (about 4.3) from the last, the gap
	/// between them open down to the pit. The module controller moves the level's spawn points, camera
	/// limits, side and upper colliders and the pit along as it stacks them.
	/// </summary>
	static void BuildBeanstalk()
	{
		Transform level = SceneKit.Make("Level10", null).transform;
		LevelModuleController lmc = SceneKit.Add<LevelModuleController>("ModuleController", level);
		lmc.modules = new List<LevelModule>();
		for (int m = 0; m < 3; m++)
		{
			LevelModule module = SceneKit.Add<LevelModule>("Module" + m, level);
			module.height = 4.5f;
			module.transform.position = new Vector3(0, m * 7.5f, 0);
			Box("Floor", module.transform, new Vector3(-7.5f, 0, 0), new Vector3(13, 0.5f, 2), LEVEL, false);
			Box("Ledge", module.transform, new Vector3(7.5f, 3.75f, 0), new Vector3(13, 0.5f, 2), LEVEL, false);
			module.muffinSpawnPoints = new[] { SceneKit.Add<MuffinSpawnPoint>("MuffinSpawnPoint", module.transform), SceneKit.Add<MuffinSpawnPoint>("MuffinSpawnPoint", module.transform) };
			// the muffins lead the climb (a module is stacked only while one is above the player), where a jump lands
			module.muffinSpawnPoints[0].transform.localPosition = new Vector3(-2, 1.5f, 0);
			module.muffinSpawnPoints[1].transform.localPosition = new Vector3(2, 5.25f, 0);
			module.playerSpawnPoints = new[] { SceneKit.Make("PlayerSpawnPoint", module.transform).transform };
			module.playerSpawnPoints[0].localPosition = new Vector3(-7, 1.6f, 0);
			module.enemySpawnPoint = SceneKit.Make("EnemySpawnPoint", module.transform).transform;
			module.enemySpawnPoint.localPosition = new Vector3(-7, 4, 0);
			module.CameraLeftLimit = SceneKit.Make("CameraLeftLimit", module.transform).transform;
			lmc.modules.Add(module);
		}
		lmc.compatibilities = Enumerable.Range(0, 3).Select(i => new LevelModuleController.Compatible { compatible = new List<bool> { true, true, true } }).ToList();
		lmc.propGroups = new List<GameObject> { SceneKit.Make("Props0", level), SceneKit.Make("Props1", level) };
		lmc.changePropsAtHeights = 30;
		lmc.falloffTriggerHeight = 2;
		Box("WallLeft", lmc.sideColliderParent = SceneKit.Make("SideColliders", level).transform, new Vector3(-14.5f, 0, 0), new Vector3(1, 40, 2), LEVEL, false);
		Box("WallRight", lmc.sideColliderParent, new Vector3(14.5f, 0, 0), new Vector3(1, 40, 2), LEVEL, false);
		lmc.upperCollider = Box("UpperCollider", level, new Vector3(0, 16, 0), new Vector3(30, 1, 2), LEVEL, false).transform;
		lmc.playerHoldBackCollider = SceneKit.Make("PlayerHoldBack", level).transform;
		FallOffTrigger pit = Pit(level, new Vector3(0, -2.5f, 0), new Vector3(-7, 2, 0));
		lmc.fallOffTrigger = pit.transform;
		lmc.highScoreMesh = Text("HighScore", level);

		LevelSetUp setUp = LevelSetUpFor(level, 10);
		setUp.moduleController = lmc;
		lmc.cameraUpperLimitTransfrom = setUp.cameraLimitUp;
		lmc.cameraLowerLimitTransform = setUp.cameraLimitDown;
		lmc.cameraLeftLimitTransform = setUp.cameraLimitLeft;
		lmc.cameraZoomOutPoint = setUp.cameraZoomOutPoint;
		setUp.enemySpawnPositionsPool = Points("EnemySpawnPositions", level, typeof(Transform), new Vector3(-7, 4, 0));
		lmc.enemySpawnPoint = setUp.enemySpawnPositionsPool.GetChild(0);
		setUp.muffinSpawnPointsPool = Points("MuffinSpawnPoints", level, typeof(MuffinSpawnPoint), new Vector3(-2, 1.5f, 0), new Vector3(2, 5.25f, 0));
		lmc.muffinSpawnPoints = setUp.muffinSpawnPointsPool.GetComponentsInChildren<MuffinSpawnPoint>(true);
		setUp.playerSpawnPointsPool = Points("PlayerSpawnPoints", level, typeof(Transform), new Vector3(-7, 1.6f, 0));
		lmc.playerSpawnPoints = new[] { setUp.playerSpawnPointsPool.GetChild(0) };
		// the background scrolls its texture while seen, and sinks a tenth of the height climbed, down to -10
		lmc.scrollingBackground = SceneKit.Make("ScrollingBackground", level, typeof(MeshRenderer), typeof(UVoffset)).transform;
		lmc.scrollingBackground.GetComponent<UVoffset>().verticalOffset = true;
		lmc.scrollingBackgroundMoveScale = 0.1f;
		lmc.scrollingBackgroundMinLocalYPos = -10;
		lmc.doubleRainbows = SceneKit.Make("DoubleRainbows", level).transform;
		setUp.doubleRainbow.transform.parent = lmc.doubleRainbows;
		Finish(level);
	}

	/// <summary>The level's LevelSetUp with its enemy pools (small, big, flying: type is the pool's index), spawner emitters and camera limits.</summary>
	static LevelSetUp LevelSetUpFor(Transform level, int scene)
	{
		LevelSetUp setUp = SceneKit.Add<LevelSetUp>("LevelSetUp", level);
		// as many of each as the level lets on screen (the Graveyard's bats are flying ones)
		setUp.maxEnemiesAtATime = 6;
		setUp.smallEnemiesPool = Pool("SmallEnemies", level, setUp.maxEnemiesAtATime, ENEMY, Enemy(typeof(EnemyModel)));
		setUp.bigEnemiesPool = Pool("BigEnemies", level, setUp.maxEnemiesAtATime, ENEMY, Enemy(typeof(EnemyModel)));
		setUp.flyingEnemiesPool = Pool("FlyingEnemies", level, setUp.maxEnemiesAtATime, ENEMY, Enemy(typeof(EnemyFlying)));
		foreach (EnemyModel big in setUp.bigEnemiesPool.GetComponentsInChildren<EnemyModel>(true)) { big.enemyType = 1; big.maxHealth = 300; }
		foreach (EnemyModel bird in setUp.flyingEnemiesPool.GetComponentsInChildren<EnemyModel>(true)) bird.enemyType = 2;
		// the spawners' particles thin out on weaker devices and while many enemies are about
		setUp.spawnerParticleEmitter1 = SceneKit.Make("Spawner1", level, typeof(ParticleEmitter), typeof(ParticlesLOD)).GetComponent<ParticleEmitter>();
		setUp.spawnerParticleEmitter2 = SceneKit.Make("Spawner2", level, typeof(ParticleEmitter), typeof(ParticlesLOD)).GetComponent<ParticleEmitter>();
		setUp.spawnerParticleEmitter1.emit = setUp.spawnerParticleEmitter2.emit = false;
		setUp.doubleRainbow = Rainbow(level);
		setUp.cameraLimitDown = SceneKit.Make("CameraLimitDown", level).transform;
		setUp.cameraLimitUp = SceneKit.Make("CameraLimitUp", level).transform;
		setUp.cameraLimitLeft = SceneKit.Make("CameraLimitLeft", level).transform;
		setUp.cameraZoomOutPoint = SceneKit.Make("CameraZoomOutPoint", level).transform;
		setUp.cameraLimitDown.position = new Vector3(0, 0, 0);
		setUp.cameraLimitUp.position = new Vector3(0, 12, 0);
		setUp.cameraLimitLeft.position = new Vector3(-14, 0, 0);
		setUp.cameraZoomOutPoint.position = new Vector3(0, 6, -20);
		return setUp;
	}

	/// <summary>The nuke's double rainbow, hidden until shown: two clouds, each with its rainbow, which it shows in turn.</summary>
	static DoubleRainbow Rainbow(Transform level)
	{
		DoubleRainbow rainbow = SceneKit.Add<DoubleRainbow>("DoubleRainbow", level);
		rainbow.CloudAnimation = SceneKit.Children(rainbow.transform, "Cloud", 2, typeof(Animation)).Select(cloud => cloud.animation).ToArray();
		rainbow.RainbowRenderer = rainbow.CloudAnimation.Select(cloud => (Renderer)SceneKit.Add<MeshRenderer>("Rainbow", cloud.transform)).ToArray();
		foreach (Animation cloud in rainbow.CloudAnimation)
		{
			cloud.clip = Clip(cloud, "CloudPuff", 1);
		}
		Hidden.Add(rainbow.gameObject);
		return rainbow;
	}

	/// <summary>A clip of anim, with its events: each a time and the function it sends to the object.</summary>
	static AnimationClip Clip(Animation anim, string name, float length, params (float time, string function)[] events)
	{
		AnimationClip clip = new AnimationClip { name = name, length = length };
		foreach (var e in events)
		{
			clip.AddEvent(new AnimationEvent { time = e.time, functionName = e.function });
		}
		anim.AddClip(clip, name);
		return clip;
	}

	/// <summary>An enemy's parts: its script, its controller and what keeps it in step over the network (wifi and GameCenter).</summary>
	static Type[] Enemy(Type script)
	{
		return new[] { typeof(CharacterController), script, typeof(NetworkView), typeof(NetworkEnemySync), typeof(NetworkEnemySyncGC) };
	}

	/// <summary>Fills what the level's scripts read except the LevelSetUp, whose empty references mean "not on this level".</summary>
	static void Finish(Transform level)
	{
		foreach (MonoBehaviour b in level.GetComponentsInChildren<MonoBehaviour>(true).Where(b => !(b is LevelSetUp)))
		{
			SceneKit.Fill(b, 1);
		}
		HideAll();
	}

	static FallOffTrigger Pit(Transform level, Vector3 position, Vector3 respawn)
	{
		BoxCollider box = Box("Pit", level, position, new Vector3(40, 2, 4), 0, true);
		box.tag = "FallOffTrigger";
		FallOffTrigger pit = box.gameObject.AddComponent<FallOffTrigger>();
		pit.playerRespawnPoint = SceneKit.Make("RespawnPoint", level).transform;
		pit.playerRespawnPoint.position = respawn;
		return pit;
	}

	static void Portal(Transform level, Vector3 position)
	{
		BoxCollider box = Box("Portal", level, position, new Vector3(1, 2, 2), 0, true);
		Portal portal = box.gameObject.AddComponent<Portal>();
		portal.portalAnimation = SceneKit.Add<Animation>("PortalAnimation", box.transform);
		foreach (string clip in new[] { "appear", "disappear", "spin" })
		{
			portal.portalAnimation.AddClip(new AnimationClip { name = clip, length = 0.5f }, clip);
		}
	}

	// ------------------------------------------------------------------ helpers

	static BoxCollider Box(string name, Transform parent, Vector3 localPosition, Vector3 size, int layer, bool trigger)
	{
		BoxCollider box = SceneKit.Add<BoxCollider>(name, parent);
		box.transform.localPosition = localPosition;
		box.size = size;
		box.isTrigger = trigger;
		box.gameObject.layer = layer;
		return box;
	}

	static TextMesh Text(string name, Transform parent)
	{
		return SceneKit.Make(name, parent, typeof(TextMesh), typeof(MeshRenderer)).GetComponent<TextMesh>();
	}

	static Button MakeButton(string name, Transform parent, Type type = null)
	{
		Button button = (Button)SceneKit.Make(name, parent, typeof(BoxCollider), typeof(MeshRenderer), type ?? typeof(Button)).GetComponent(type ?? typeof(Button));
		Text("Text", button.transform);
		return button;
	}

	/// <summary>
	/// n inactive children of a new parent, each with the components, on layer (a pool the code builds an ObjectPool
	/// from). Muffins, gifts and ice cubes, moved by their scripts, have a kinematic rigidbody to meet the pit's and
	/// the chimney's triggers.
	/// </summary>
	static Transform Pool(string name, Transform parent, int n, int layer, params Type[] components)
	{
		Transform pool = SceneKit.Make(name, parent).transform;
		foreach (Transform item in SceneKit.Children(pool, name, n, components))
		{
			item.gameObject.layer = layer;
			if (layer == MUFFIN || layer == ICE) item.gameObject.AddComponent<Rigidbody>().isKinematic = true;
			Hidden.Add(item.gameObject);
		}
		return pool;
	}

	/// <summary>Children of a new parent at the positions, with component (Transform: none).</summary>
	static Transform Points(string name, Transform parent, Type component, params Vector3[] positions)
	{
		Transform points = SceneKit.Make(name, parent).transform;
		for (int i = 0; i < positions.Length; i++)
		{
			SceneKit.Make(name + i, points, component == typeof(Transform) ? new Type[0] : new[] { component }).transform.position = positions[i];
		}
		return points;
	}

	static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field).SetValue(target, value);
	}

	/// <summary>
	/// Gives every empty script reference of c its own new object under parent (SceneKit's fill would share one
	/// object among all fields of a type: all the buttons would be one button), down to the objects' own.
	/// The scene's one-of-a-kind scripts are left to the fill, which finds them.
	/// </summary>
	static readonly Type[] Singletons = { typeof(GamePlayController), typeof(BaseGameMode), typeof(PauseMenuController), typeof(PopUpSystem), typeof(PlayerController), typeof(Camera2D), typeof(InputController), typeof(Instantiator), typeof(MusicManager), typeof(LevelModuleController), typeof(LoadingScreen), typeof(TutorialGUI) };

	static void Own(MonoBehaviour c, Transform parent, int depth = 2)
	{
		if (depth == 0) return;
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			if (!typeof(MonoBehaviour).IsAssignableFrom(f.FieldType) || f.FieldType.IsAbstract || (Object)f.GetValue(c) != null) continue;
			if (Singletons.Contains(f.FieldType)) continue;
			MonoBehaviour made = typeof(Button).IsAssignableFrom(f.FieldType) ? MakeButton(f.Name, parent, f.FieldType) : (MonoBehaviour)SceneKit.Make(f.Name, parent, f.FieldType).GetComponent(f.FieldType);
			f.SetValue(c, made);
			Own(made, made.transform, depth - 1);
		}
	}
}
