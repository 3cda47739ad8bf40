using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level's progress prefs, cached: a value is read once, and every write goes to the pref and
/// the cache. Keys as PrefsWriter's CS (per slot) and CSPM (per slot and player mode).
/// </summary>
public class PrefsKeeper {
	
	Dictionary<string, object> cache = new Dictionary<string, object>();
	
	public int MuffinCount {
		get { return GetValueCSPM("TOTAL_COUNT", 0); }
		set { SetValueCSPM("TOTAL_COUNT", value); }
	}
	
	/// <summary>
	/// The high score of the level being played.
	/// </summary>
	public int LevelHighScore {
		get { return GetValueCSPM(HighScoreKey, 0); }
		set { SetValueCSPM(HighScoreKey, value); }
	}
	
	public int PlayerLevel {
		get { return GetValueCSPM("PLAYER_LEVEL", 1); }
		set { SetValueCSPM("PLAYER_LEVEL", value); }
	}
	
	public int XP {
		get { return GetValueCSPM("XP", 0); }
		set { SetValueCSPM("XP", value); }
	}
	
	public int LevelUpPoints {
		get { return GetValueCS("L.U.P.", 0); }
		set { SetValueCS("L.U.P.", value); }
	}
	
	string HighScoreKey {
		get { return "LevelHighScore_" + (GamePlayController.Instance.LEVEL_ACTUALLY_LOADED - 2); }
	}
	
	public bool GetLevelUnlock(string key) {
		return GetValueCSPM(key, false);
	}
	
	public void SetLevelUnlock(string key, bool value) {
		SetValueCSPM(key, value);
	}
	
	public void SetCharacterUnlock(string key, bool value) {
		SetValueCSPM(key, value);
	}
	
	public T GetValueCS<T>(string key, T defaultValue) {
		return Get(PrefsWriter.KeyCS(key), defaultValue);
	}
	
	public void SetValueCS<T>(string key, T value) {
		Set(PrefsWriter.KeyCS(key), value);
	}
	
	public T GetValueCSPM<T>(string key, T defaultValue) {
		return Get(PrefsWriter.KeyCSPM(key), defaultValue);
	}
	
	public void SetValueCSPM<T>(string key, T value) {
		Set(PrefsWriter.KeyCSPM(key), value);
	}
	
	/// <summary>
	/// Saves the achievement counters and the prefs (pause and perk screens).
	/// </summary>
	public void WriteAch2Prefs() {
		AchievementManager.SaveCachedToPrefs();
		PlayerPrefs.Save();
	}
	
	T Get<T>(string prefKey, T defaultValue) {
		object value;
		if (!cache.TryGetValue(prefKey, out value)) {
			value = PrefsWriter.GetValue(prefKey, defaultValue);
			cache[prefKey] = value;
		}
		return (T)value;
	}
	
	void Set<T>(string prefKey, T value) {
		PrefsWriter.SetValue(prefKey, value);
		cache[prefKey] = value;
	}
}
