using UnityEngine;

/// <summary>
/// Scene changes: scene 0 is the main menu, "GamePlay" plays the level stored in "LevelToLoad".
/// </summary>
public static class ApplicationTools {
	
	public static void LoadLevelGamePlay() {
		Application.LoadLevel("GamePlay");
	}
	
	/// <summary>
	/// toLevelSelect: the menu opens on the level select of the current play mode.
	/// </summary>
	public static void LoadLevelMainMenu(bool toLevelSelect) {
		GeneralPurposeVariables.skipToLevelSelectMenuInMainMenu = toLevelSelect;
		Application.LoadLevel(0);
	}
}
