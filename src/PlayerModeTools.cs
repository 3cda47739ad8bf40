/// <summary>
/// Progress through a player (prestige) mode: the share of levels 1 to 7 unlocked in it, in
/// percent. At 100 the Beanstalk (level 8) opens.
/// </summary>
public static class PlayerModeTools {
	
	const int PROGRESS_LEVELS = 7;
	
	public static int GetGameModeProgress() {
		return GetGameModeProgress(PrefsWriter.GetValueCS("PlayerMode", 0));
	}
	
	public static int GetGameModeProgress(int playerMode) {
		int unlocked = 0;
		for (int i = 1; i <= PROGRESS_LEVELS; i++) {
			if (PrefsWriter.GetValue(PrefsWriter.KeyCS("LevelUnlocked" + i) + "_Mode_" + playerMode, false)) {
				unlocked++;
			}
		}
		return unlocked * 100 / PROGRESS_LEVELS;
	}
}
