// The scenes joined: what one scene's objects hand on to another's through the game's own code.
using System.Linq;
using UnityEngine;
using Xunit;

public class ScenesTests : GameTest
{
	[Fact]
	public void Job7_AControlDraggedInTheMenusLayoutEditorShowsThereInPlay()
	{
		Program.Boot(null);
		Engine.LoadLevelNow(0, false);
		Engine.Step(2);
		MainMenuView view = Object.FindObjectOfType<MainMenuView>();
		Program.Click(view.buttonOptions.name);
		Program.Click(view.buttonCustomizeButtonPositions.name);
		Camera cam = view.buttonPostionCamera;
		Transform jump = cam.GetComponentsInChildren<DraggButton>().Single(b => b.name == "Jump").transform;
		Input.mousePosition = cam.WorldToScreenPoint(jump.position);
		Input.SetKey(KeyCode.Mouse0, true);
		Engine.Step(1);
		Input.mousePosition += new Vector3(-100, 50, 0);
		Engine.Step(1);
		Input.SetKey(KeyCode.Mouse0, false);
		Engine.Step(1);
		Vector3 dragged = cam.WorldToViewportPoint(jump.position);
		Program.Click(view.buttonBackButtonPositions.name);

		Engine.LoadLevelNow("GamePlay", false);
		GamePlayController gpc = GamePlayController.Instance;
		for (int i = 0; i < 500 && !(gpc.playerController.Alive && Time.timeScale > 0); i++) Engine.Step(1);
		Vector3 shown = Camera.main.WorldToViewportPoint(gpc.inputController.buttonJump.position);
		Assert.Equal(dragged.x, shown.x, 3);
		Assert.Equal(dragged.y, shown.y, 3);
		Assert.Empty(Engine.Exceptions);
	}
}
