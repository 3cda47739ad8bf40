using System.Collections.Generic;

/// <summary>
/// The level statuses the multiplayer peer sent ("LevelUnlocked" + index: 1 unlocked, 0 not).
/// </summary>
public static class RemotePrefs {
	
	static Dictionary<string, int> levelStatus = new Dictionary<string, int>();
	
	public static void UpdateLevelStatus(string key, int value) {
		levelStatus[key] = value;
	}
	
	/// <summary>
	/// 0 for a level the peer has not reported.
	/// </summary>
	public static int GetLevelStatus(string key) {
		int value;
		levelStatus.TryGetValue(key, out value);
		return value;
	}
}
