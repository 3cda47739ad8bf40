using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// Typed access to the prefs (bool, int, float, string). The CS variants keep a value per
/// character slot (pref "CharacterSlot"): key + "Slot_" + slot. The CSPM variants keep it per slot
/// and per player mode (the slot's "PlayerMode", the prestige mode played): key + "Slot_" + slot +
/// "_Mode_" + mode.
/// </summary>
public static class PrefsWriter {
	
	/// <summary>
	/// The names the LAN peers told, by connection index (0 is the server).
	/// </summary>
	public struct NetworkPlayerInfo {
		public string serverName;
	}
	
	/// <summary>
	/// The server and its 32 connections.
	/// </summary>
	public static NetworkPlayerInfo[] networkPlayersInfo = new NetworkPlayerInfo[33];
	
	/// <summary>
	/// Shown when the next level starts, when a multiplayer game goes on alone; empty for none.
	/// </summary>
	public static string goingSoloMessage = string.Empty;
	
	public static PlayMode PlayMode {
		get { return (PlayMode)GetValue("PlayMode", (int)PlayMode.NotSet); }
		set { SetValue("PlayMode", (int)value); }
	}
	
	public static void SetPlayerIDAndName(int id, string playerName, bool prestigeMode, int multiplayerVersion) {
		networkPlayersInfo[id].serverName = playerName;
	}
	
	/// <summary>
	/// A new player's values (Data/DefaultPrefs.txt), used where the prefs hold none yet.
	/// </summary>
	static Dictionary<string, string> newPlayerValues;
	
	public static T GetValue<T>(string key, T defaultValue) {
		object value = defaultValue;
		if (newPlayerValues == null) {
			newPlayerValues = new Dictionary<string, string>();
			foreach (string line in File.ReadAllLines(Path.Combine(Application.dataPath, "DefaultPrefs.txt"))) {
				string[] kv = line.Split('\t');
				if (kv.Length == 2 && !line.StartsWith("#")) newPlayerValues[kv[0]] = kv[1];
			}
		}
		string newPlayerValue;
		if (!PlayerPrefs.HasKey(key) && newPlayerValues.TryGetValue(key, out newPlayerValue)) {
			value = typeof(T) == typeof(bool) ? (object)(newPlayerValue != "0") : Convert.ChangeType(newPlayerValue, typeof(T), CultureInfo.InvariantCulture);
		}
		if (typeof(T) == typeof(bool)) {
			value = PlayerPrefs.GetInt(key, (bool)value ? 1 : 0) != 0;
		}
		else if (typeof(T) == typeof(int)) {
			value = PlayerPrefs.GetInt(key, (int)value);
		}
		else if (typeof(T) == typeof(float)) {
			value = PlayerPrefs.GetFloat(key, (float)value);
		}
		else {
			value = PlayerPrefs.GetString(key, (string)value);
		}
		return (T)value;
	}
	
	public static void SetValue<T>(string key, T value) {
		object v = value;
		if (v is bool) {
			PlayerPrefs.SetInt(key, (bool)v ? 1 : 0);
		}
		else if (v is int) {
			PlayerPrefs.SetInt(key, (int)v);
		}
		else if (v is float) {
			PlayerPrefs.SetFloat(key, (float)v);
		}
		else {
			PlayerPrefs.SetString(key, (string)v);
		}
		PlayerPrefs.Save();
	}
	
	public static T GetValueCS<T>(string key, T defaultValue) {
		return GetValue(KeyCS(key), defaultValue);
	}
	
	public static void SetValueCS<T>(string key, T value) {
		SetValue(KeyCS(key), value);
	}
	
	public static T GetValueCSPM<T>(string key, T defaultValue) {
		return GetValue(KeyCSPM(key), defaultValue);
	}
	
	public static void SetValueCSPM<T>(string key, T value) {
		SetValue(KeyCSPM(key), value);
	}
	
	public static string KeyCS(string key) {
		return key + "Slot_" + GetValue("CharacterSlot", 0);
	}
	
	public static string KeyCSPM(string key) {
		return KeyCS(key) + "_Mode_" + GetValueCS("PlayerMode", 0);
	}
}
