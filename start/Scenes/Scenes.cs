// The build's scenes: 0 is the main menu, 1 the gameplay scene, and level index i is scene i+2, loaded
// additively by GamePlayController.
using System.Linq;

public static class Scenes
{
	public static string[] Names
	{
		get { return new[] { "MainMenu", "GamePlay" }.Concat(Enumerable.Range(2, GConst.LEVEL_NAMES.Length).Select(i => GConst.LevelByNumber(i))).ToArray(); }
	}

	public static void Build(int index, string name)
	{
		if (index == 0) MainMenuScene.Build();
		else GamePlayScene.Build(index, name);
	}
}
