// The menu, popup and input widgets (jobs 7, 26, 27, 28, 29), on objects built by hand.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the menu, popup and input widgets through simulated clicks, drags, key presses, touches
/// and controller commands, then checks the state and events they produce. Widgets are either built
/// by hand inside Engine.Load with a camera and box-collider buttons at world positions, or taken
/// from the real main menu or gameplay scene. Handlers are subscribed after the load and before the
/// first step, so no event raised during play is missed. Popups, the status window and the upsell
/// are advanced by counted frames, so each step count brackets a moment in the widget's timing.
/// </summary>
public class WidgetTests : GameTest
{
	static T MakeButton<T>(string name, Vector3 position, Transform parent = null) where T : Component
	{
		// The collider is added together with T, so the widget and the box it is pressed through
		// exist from the first frame.
		GameObject go = SceneKit.Make(name, parent, typeof(BoxCollider), typeof(T));
		go.transform.position = position;
		return go.GetComponent<T>();
	}

	/// <summary>The start's drag: the mouse is pressed at from, moved to to in one frame, and released there.</summary>
	static void Drag(Vector3 from, Vector3 to)
	{
		// World points go through Camera.main, so a camera must exist first; every hand-built test
		// that drags makes one in its load.
		Program.Drag(Camera.main.WorldToScreenPoint(from), Camera.main.WorldToScreenPoint(to), 1);
	}

	static void Press(KeyCode key)
	{
		Input.PressKey(key);
		// Two frames pass after the key goes down, so its effect is visible to the next assertion.
		Engine.Step(2);
	}

	/// <summary>The start's gameplay scene, stepped until the level runs and the player lives.</summary>
	static GamePlayController OpenGamePlay()
	{
		Program.Boot();
		Engine.LoadLevelNow(1, false);
		GamePlayController gpc = UntilPlaying();
		// Ten extra frames let the level run before the tests read the player or the popups.
		Engine.Step(10);
		return gpc;
	}

	[Fact]
	public void Job27_ClickOnAButtonRaisesClickedWithTheButton()
	{
		Button play = null, popup = null;
		Engine.Load(() =>
		{
			MakeCamera();
			play = MakeButton<Button>("Play", Vector3.zero);
			popup = MakeButton<Button>("Dismiss", new Vector3(3, 0, 0));
		});
		List<object> senders = new List<object>();
		play.clicked += (s, e) => senders.Add(s);
		// One frame lets the new buttons set up before any click.
		Engine.Step(1);

		Program.Click("Play");
		Assert.Equal(new object[] { play }, senders);

		// A press that began off the button is no click, nor is one over an excluded button on top.
		Drag(new Vector3(3, 0, 0), Vector3.zero);
		play.excludeButtons.Add(popup);
		popup.transform.position = Vector3.zero;
		// The rectangle is recomputed after the move, so the exclusion check uses the button's new
		// place on top of Play.
		popup.ComputeRectangleBoundaries();
		Program.Click("Play");
		Assert.Single(senders);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Job27_ScrollListTapScrollsToTheItem_ADragSnapsToTheNearest()
	{
		UIScrollList list = null;
		Engine.Load(() =>
		{
			MakeCamera();
			list = SceneKit.Add<UIScrollList>("Levels");
			SceneKit.Children(list.transform, "Level", 3, typeof(BoxCollider), typeof(ScrollListItem));
		});
		List<int> shown = new List<int>();
		// The sender is the newly selected item, so the list records which item each tap or drag
		// reported, in order.
		list.selectedItemChanged += (s, e) => shown.Add(((ScrollListItem)s).Index);
		Engine.Step(1);

		// A drag that starts and ends at one point is a tap; it lands on the third item, so the
		// list scrolls fully to it.
		Drag(new Vector3(4, 0, 0), new Vector3(4, 0, 0));
		Assert.Equal(1f, list.ScrollPosition);
		Assert.Same(list.Items[2], list.SelectedItem);
		// Dragging 1.2 items to the right leaves the list at 0.4, which snaps to the middle item.
		Drag(Vector3.zero, new Vector3(2.4f, 0, 0));
		Assert.Equal(0.5f, list.ScrollPosition);
		Assert.Equal(new[] { 2, 1 }, shown);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Job7_ADraggedControlIsSavedAndReadBackByTheCustomLayout()
	{
		GUILayoutCreator editor = null;
		CustomGUILayout layout = null;
		InputController input = null;
		string[] controls = { "ArrowLeft", "ArrowRight", "Attack", "Jump", "Perk", "Pause" };
		Engine.Load(() =>
		{
			MakeCamera();
			editor = SceneKit.Add<GUILayoutCreator>("ButtonPositions");
			editor.layoutCamera = Camera.main;
			MakeButton<DraggButton>("ArrowLeft", new Vector3(-3, -2, 0), editor.transform);

			layout = SceneKit.Add<CustomGUILayout>("LayoutCustom");
			layout.tempGUIParent = SceneKit.Make("Template", layout.transform);
			// Eight slots: the six controls by name, then the two UI anchors, in the order the
			// fields below take them.
			Transform[] t = new Transform[8];
			// Template controls sit one unit apart at x = i - 3, so ArrowRight's default is (-2,
			// -2, 0); the editor holds only ArrowLeft, so ArrowRight must read back at this
			// default.
			for (int i = 0; i < 6; i++) t[i] = MakeButton<BoxCollider>(controls[i], new Vector3(i - 3, -2, 0), layout.tempGUIParent.transform).transform;
			t[6] = SceneKit.Make("TopLeftUI", layout.tempGUIParent.transform).transform;
			t[7] = SceneKit.Make("RageMeter", layout.tempGUIParent.transform).transform;
			layout.arrowLeft = t[0]; layout.arrowRight = t[1]; layout.attackButton = t[2]; layout.jumpButton = t[3];
			layout.perkButton = t[4]; layout.pauseButton = t[5]; layout.topLeftUI = t[6]; layout.rageMeter = t[7];

			input = SceneKit.Add<InputController>("Controls");
			Transform[] b = new Transform[8];
			for (int i = 0; i < 6; i++) b[i] = MakeButton<BoxCollider>(controls[i], Vector3.zero, input.transform).transform;
			b[6] = SceneKit.Make("TopLeftUI", input.transform).transform;
			b[7] = SceneKit.Make("RageMeter", input.transform).transform;
			input.buttonLeft = b[0]; input.buttonRight = b[1]; input.buttonAttack = b[2]; input.buttonJump = b[3];
			input.buttonPerk = b[4]; input.buttonPause = b[5]; input.topLeftUI = b[6]; input.rageMeter = b[7];
			// The same layout fills all three entries, so whichever one InitUI uses, it reads the
			// saved positions.
			input.mainGUILayouts = new MainGUILayout[] { layout, layout, layout };
		});
		Engine.Step(1);

		// Init comes before the drag; the save then writes the moved positions to prefs, which
		// ReadPostionFromPrefs reads back.
		editor.Init();
		Drag(new Vector3(-3, -2, 0), new Vector3(2, 1, 0));
		editor.CalculateColidersAndSaveButtonsPositions();
		layout.ReadPostionFromPrefs();
		// Positions pass through screen points and prefs as floats, so they are compared within
		// 0.01.
		Assert.True((layout.ArrowLeftLocalPosition - new Vector3(2, 1, 0)).magnitude < 0.01f);
		Assert.True((layout.ArrowRightLocalPosition - new Vector3(-2, -2, 0)).magnitude < 0.01f);

		// The saved layout is the one the game picks for its controls.
		input.InitUI();
		Assert.True((input.buttonLeft.localPosition - new Vector3(2, 1, 0)).magnitude < 0.01f);

		// Reset puts the editor's button back; Init shows the saved place again.
		Transform dragged = editor.transform.GetChild(0);
		editor.LoadDefaultButtonPosFromPref();
		// The reset restores the exact local position the button was made with, while Init's saved
		// world position is compared within tolerance.
		Assert.Equal(new Vector3(-3, -2, 0), dragged.localPosition);
		editor.Init();
		Assert.True((dragged.position - new Vector3(2, 1, 0)).magnitude < 0.01f);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Job26_17_KeysDriveRunJumpShotAndPause_RightWinsAndJumpIsAnEdge()
	{
		GamePlayController gpc = OpenGamePlay();
		PlayerController player = gpc.playerController;
		int pauses = 0;
		gpc.inputController.onPauseButtonPressed += (s, e) => pauses++;

		float x = player.transform.position.x;
		// Both arrows are held: right must win with +1, and only after it is released does the
		// still-held left arrow give -1.
		Input.SetKey(KeyCode.RightArrow, true);
		Input.SetKey(KeyCode.LeftArrow, true);
		Engine.Step(10);
		Assert.Equal(1f, player.movementVector.x);
		Assert.True(player.transform.position.x > x);
		Input.SetKey(KeyCode.RightArrow, false);
		Engine.Step(2);
		Assert.Equal(-1f, player.movementVector.x);
		Input.SetKey(KeyCode.LeftArrow, false);
		Engine.Step(2);
		Assert.Equal(0f, player.movementVector.x);

		// The shot goes the way the player faces: left, where he last ran.
		Input.SetKey(KeyCode.Z, true);
		Engine.Step(2);
		Assert.True(player.CurrentPlayerType.IsShooting);
		Assert.True(player.CurrentPlayerType.LookingLeft());
		Assert.Contains(player.CurrentPlayerType.weaponProjectilesPool.GetComponentsInChildren<BaseWeapon>(), w => w.transform.position.x < player.transform.position.x);
		Input.SetKey(KeyCode.Z, false);

		// Holding the jump key jumps once; only a new press jumps again.
		float ground = player.transform.position.y;
		Input.SetKey(KeyCode.UpArrow, true);
		Engine.Step(10);
		Assert.Equal(1f, player.movementVector.y);
		Assert.True(player.transform.position.y > ground + 0.5f);
		// Ninety more frames with the key still held bring him back within 0.05 of the ground
		// without a second jump.
		Engine.Step(90);
		Assert.InRange(player.transform.position.y, ground - 0.05f, ground + 0.05f);
		Input.SetKey(KeyCode.UpArrow, false);
		Engine.Step(2);
		Assert.Equal(0f, player.movementVector.y);
		// The release frames above make this a new press, so he jumps again.
		Press(KeyCode.UpArrow);
		Engine.Step(8);
		Assert.True(player.transform.position.y > ground + 0.5f);

		Press(KeyCode.Escape);
		// One Escape press must raise onPauseButtonPressed exactly once.
		Assert.Equal(1, pauses);
	}

	[Fact]
	public void Job26_TheStartsTouchesOnTheControls_MogaAndICadeStatesDriveThePlayer()
	{
		GamePlayController gpc = OpenGamePlay();
		PlayerController player = gpc.playerController;
		InputController input = gpc.inputController;
		int pauses = 0;
		input.onPauseButtonPressed += (s, e) => pauses++;
		float x = player.transform.position.x, ground = player.transform.position.y;

		// A finger held on the left arrow runs left (a touch build, as the start's --touch).
		GConst.IsTouch = true;
		try
		{
			Vector2 left = Camera.main.WorldToScreenPoint(input.buttonLeft.position);
			// A drag that stays on the arrow for ten frames acts as a held finger.
			Program.Drag(left, left, 10);
			Assert.True(player.transform.position.x < x - 0.5f);
		}
		finally { GConst.IsTouch = false; }

		x = player.transform.position.x;
		Program.Run("moga rightJoystick 10".Split(' '));
		Assert.True(player.transform.position.x > x + 0.5f);
		Program.Run("moga buttonA 2".Split(' '));
		// Moga's A button fires to the right, the way he now faces after the joystick run.
		Assert.Contains(player.CurrentPlayerType.weaponProjectilesPool.GetComponentsInChildren<BaseWeapon>(), w => w.transform.position.x > player.transform.position.x);
		Program.Run("icade ButtonH 8".Split(' '));
		Assert.True(player.transform.position.y > ground + 0.5f);
		Program.Run("icade ButtonA".Split(' '));
		// The iCade A button is the one that raises pause here.
		Assert.Equal(1, pauses);
	}

	[Fact]
	public void Job27_TheKeyboardsReturnConfirmsTheSelectedButtonAndPlaysTheLevelList()
	{
		MainMenuView view = OpenMainMenu();
		Assert.True(view.buttonSinglePlayer.Selected);
		// The first Return confirms Single Player and moves selection to the level list; the
		// second confirms the list's level.
		Press(KeyCode.Return);
		Assert.True(view.levelSelectScrollList.GetComponent<ScrollListNavElement>().Selected);
		Press(KeyCode.Return);
		// Extra frames give the level load time to finish before its name is read.
		Engine.Step(5);
		Assert.Equal("GamePlay", Application.loadedLevelName);
	}

	[Fact]
	public void Job27_ArrowsLeaveAListWithoutItemsForItsNeighbours()
	{
		ScrollListNavElement list = null;
		Button back = null, play = null;
		Engine.Load(() =>
		{
			MakeCamera();
			// The list has no item children, so an arrow can only move selection to a neighbour.
			list = SceneKit.Make("Perks", null, typeof(BoxCollider), typeof(UIScrollList), typeof(ScrollListNavElement)).GetComponent<ScrollListNavElement>();
			back = MakeButton<Button>("Back", new Vector3(-3, 0, 0));
			play = MakeButton<Button>("Play", new Vector3(3, 0, 0));
			list.leftNeighbours.Add(back);
			list.rightNeighbours.Add(play);
		});
		Engine.Step(1);
		// Selection is set directly and given a frame, so the list is the element that handles the
		// arrow.
		list.Selected = true;
		Engine.Step(1);
		Press(KeyCode.LeftArrow);
		Assert.True(back.Selected);
		list.Selected = true;
		Engine.Step(1);
		Press(KeyCode.RightArrow);
		Assert.True(play.Selected);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Job26_FourFingersOnCollidersAreAllFound()
	{
		List<Collider> boxes = new List<Collider>();
		Engine.Load(() =>
		{
			MakeCamera();
			for (int i = 0; i < 4; i++) boxes.Add(MakeButton<BoxCollider>("Box" + i, new Vector3(i * 2 - 3, 0, 0)));
		});
		// Every finger begins on its own box in one frame, so both queries must return all four
		// boxes in finger order.
		for (int i = 0; i < 4; i++)
			Input.AddTouch(new Touch { fingerId = i, position = Camera.main.WorldToScreenPoint(boxes[i].transform.position), phase = TouchPhase.Began });
		Engine.Step(1);
		Assert.Equal(boxes, InputManager.GetMultiTouchColliders(Camera.main));
		Assert.Equal(boxes, InputManager.GetMultiTouchCollidersBegin(Camera.main));
	}

	[Fact]
	public void Job28_PopUpQueueShowsOneMessageAfterTheOtherAndAConfirmButtonRunsItsAction()
	{
		PopUpSystem popups = OpenGamePlay().popUpSystem;
		PopUpWithConfirmButtons confirm = popups.popupWithThumbAndConfirmButtons;
		List<string> actions = new List<string>();
		// Each action hides its popup itself; the queue shows the next message only after that.
		popups.AddSimpleMessage("FIRST", (s, e) => { actions.Add("first"); popups.HidePopUpMessage(); }, popups.popupSimple, false);
		// The negative action is never triggered here; only the positive button is clicked.
		popups.AddLevelUnlockWithButtonsMessage(null, 3, "SECOND", "TITLE", (s, e) => { actions.Add("yes"); popups.HidePopUpMessage(); }, (s, e) => actions.Add("no"), confirm, null);
		popups.ShowAllMessages();
		Engine.Step(1);
		Assert.True(popups.popupSimple.gameObject.active);
		Assert.False(confirm.gameObject.active);
		// Time stops while a popup is shown and stays stopped between the two popups.
		Assert.Equal(0f, Time.timeScale);

		// Clicks reach the window once it has scaled in; the next message waits for this one to close.
		Engine.Step(30);
		// Thirty frames let the window reach its initial scale, after which the background click
		// is taken.
		Assert.Equal(popups.popupSimple.InitScale, popups.popupSimple.transform.localScale);
		Program.Click(popups.popupSimple.backgroundButton.name);
		Engine.Step(60);
		Assert.False(popups.popupSimple.gameObject.active);
		Assert.True(confirm.gameObject.active);
		Assert.Equal(0f, Time.timeScale);

		Engine.Step(30);
		Program.Click(confirm.positiveButton.name);
		Engine.Step(30);
		Assert.Equal(new[] { "first", "yes" }, actions);
		Assert.False(confirm.gameObject.active);
		Assert.False(popups.backgroundGrey.gameObject.active);
		// Only once the queue is empty do the grey background go and time run again.
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void Job28_APopUpClosedInThePauseMenuLeavesTheGamePausedUntilResume()
	{
		GamePlayController gpc = OpenGamePlay();
		PopUpSystem popups = gpc.popUpSystem;
		Press(KeyCode.Escape);
		Assert.True(gpc.InPauseMenu);
		popups.AddSimpleMessage("POINTS", gpc.eventsHandler.OnPopUpHideOnClickClicked, popups.popupSimple, false);
		popups.ShowAllMessages();
		Engine.Step(30);
		Program.Click(popups.popupSimple.backgroundButton.name);
		Engine.Step(60);
		Assert.False(popups.popupSimple.gameObject.active);
		// Closing the popup must not restart time while the pause menu is open.
		Assert.Equal(0f, Time.timeScale);

		// Resume counts down and then lets time run again.
		Press(KeyCode.Escape);
		Assert.False(gpc.InPauseMenu);
		// Two hundred frames give the resume countdown time to end before timeScale is read.
		Engine.Step(200);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void Job28_StatusWindowCountsDownInRealTimeThenOffersTheForceDisconnect()
	{
		PopUpStatusWindow status = null;
		Button disconnect = null;
		Engine.Load(() =>
		{
			MakeCamera();
			status = SceneKit.Add<PopUpStatusWindow>("StatusWindow");
			disconnect = MakeButton<Button>("ForceDisconnect", Vector3.zero, status.transform);
			status.forceDisconnectButton = disconnect;
			SceneKit.Fill(status);
		});
		int pressed = 0;
		status.SetForceDisconnectButtonAction((s, e) => pressed++);
		// With timeScale at zero, the countdown can only advance if it runs on real time.
		Time.timeScale = 0;
		status.SetActive(true);

		Engine.Step(240);
		Assert.False(status.hideTimerText.gameObject.active);
		Engine.Step(30);
		// At 240 frames the countdown text is still hidden; by 270 it shows ten left, and the
		// disconnect button is not yet offered.
		Assert.Equal(Language.Instance.GetText("HIDING_IN") + " 10", status.hideTimerText.text);
		Assert.False(disconnect.gameObject.active);

		// Showing it again starts the wait over.
		status.SetActive(true);
		Assert.False(status.hideTimerText.gameObject.active);
		Engine.Step(740);
		Assert.False(disconnect.gameObject.active);
		Engine.Step(60);
		// By 800 frames after the second show the wait is over: the button appears and the timer
		// text is hidden.
		Assert.True(disconnect.gameObject.active);
		Assert.False(status.hideTimerText.gameObject.active);

		Program.Click("ForceDisconnect");
		Assert.Equal(1, pressed);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Job29_DemoUpsellLoopsThroughTheFourLevelScreenshots()
	{
		PopUpScreenshotsLevels upsell = null;
		Engine.Load(() =>
		{
			MakeCamera();
			upsell = SceneKit.Add<PopUpScreenshotsLevels>("BuyAllLevels");
			upsell.buttonGetFullVersion = MakeButton<Button>("GetFullVersion", new Vector3(-2, -3, 0), upsell.transform);
			upsell.buttonUnlockAllLevels = MakeButton<Button>("UnlockAll", new Vector3(0, -3, 0), upsell.transform);
			upsell.buttonDismissPopup = MakeButton<Button>("Dismiss", new Vector3(2, -3, 0), upsell.transform);
			SceneKit.Fill(upsell);
		});
		// The frame counts bracket each switch: windmill with no thumbnail at 5, first thumbnail
		// at 15, castle by 130, lava with its second thumbnail by 420, and the windmill again by
		// 500 with the lava parts hidden.
		Engine.Step(5);
		Assert.True(upsell.screenShotWindmill.active);
		Assert.False(upsell.thumbWindmillMonster1.active);
		Engine.Step(10);
		Assert.True(upsell.thumbWindmillMonster1.active);
		Assert.False(upsell.thumbWindmillMonster2.active);
		Engine.Step(115);
		Assert.False(upsell.screenShotWindmill.active);
		Assert.True(upsell.screenShotCastle.active);
		Engine.Step(290);
		Assert.True(upsell.screenShotLava.active);
		Assert.True(upsell.thumbLavaMonster2.active);

		// After the lava level the loop starts over with the windmill.
		Engine.Step(80);
		Assert.True(upsell.screenShotWindmill.active);
		Assert.False(upsell.screenShotLava.active);
		Assert.False(upsell.thumbLavaMonster2.active);
		Assert.Empty(Engine.Exceptions);
	}
}
