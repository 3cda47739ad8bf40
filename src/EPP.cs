using UnityEngine;

/// <summary>
/// The device's own record of unlocked achievements, in the prefs.
/// </summary>
public static class EPP {
	
	public static int GetInt(string key, int defaultValue) {
		return PlayerPrefs.GetInt(key, defaultValue);
	}
	
	public static void SetInt(string key, int value) {
		PlayerPrefs.SetInt(key, value);
		PlayerPrefs.Save();
	}
}
