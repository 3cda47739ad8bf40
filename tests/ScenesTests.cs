// The scenes joined: what one scene's objects hand on to another's through the game's own code.
using System.Linq;
using UnityEngine;
using Xunit;

public class ScenesTests : GameTest
{
	[Fact]
	public void Job7_AControlDraggedInTheMenusLayoutEditorShowsThereInPlay()
	{
		MainMenuView view = OpenMainMenu();
		Program.Click(view.buttonOptions.name);
		Program.Click(view.buttonCustomizeButtonPositions.name);
		Assert.True(view.buttonBackButtonPositions.transform.parent.gameObject.active);
		Camera cam = view.buttonPostionCamera;
		Assert.True(cam.gameObject.active);
		// The jump control is dragged 100 pixels left and 50 up through the editor's camera, then saved.
		Transform jump = cam.GetComponentsInChildren<DraggButton>().Single(b => b.name == "Jump").transform;
		float x = cam.WorldToViewportPoint(jump.position).x;
		Vector3 from = cam.WorldToScreenPoint(jump.position);
		Program.Drag(from, from + new Vector3(-100, 50, 0), 5);
		Vector3 dragged = cam.WorldToViewportPoint(jump.position);
		Program.Click(view.buttonBackButtonPositions.name);
		Assert.False(cam.gameObject.active);
		Assert.True(view.buttonBackOptions.transform.parent.gameObject.active);
		Assert.True(PrefsWriter.GetValue("rebel at device", false));
		Assert.Equal(x - 100f / Screen.width, PrefsWriter.GetValue("Jump_X", 0f), 3);

		Engine.LoadLevelNow("GamePlay", false);
		GamePlayController gpc = UntilPlaying();
		Vector3 shown = Camera.main.WorldToViewportPoint(gpc.inputController.buttonJump.position);
		Assert.Equal(dragged.x, shown.x, 3);
		Assert.Equal(dragged.y, shown.y, 3);
		Assert.Empty(Engine.Exceptions);
	}
}
