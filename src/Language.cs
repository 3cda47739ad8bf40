using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The game's texts by key in the chosen language, read from Data/Language.txt: one line a key,
/// the key and then its text in each language, tab-separated, "\n" for a line break; the first
/// line names the languages. A key with no text gives itself back, so plain text passes through.
/// The text meshes handed to it show their key's text again after a language switch.
/// </summary>
public class Language : MonoBehaviour {
	
	static Language instance;
	
	/// <summary>
	/// Made on first use, in the language last chosen (pref "Language"), else the system's, else
	/// English; it lives through scene loads.
	/// </summary>
	public static Language Instance {
		get {
			if (!instance) {
				GameObject go = new GameObject("Language");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<Language>();
				instance.LoadLanguage((SystemLanguage)PrefsWriter.GetValue("Language", (int)Application.systemLanguage));
			}
			return instance;
		}
	}
	
	/// <summary>
	/// Raised after a language is loaded; the sender is the language as an int.
	/// </summary>
	public event EventHandler onFinishedUpdatingTexts;
	
	public SystemLanguage CurrentLanguage { get; private set; }
	
	Dictionary<string, string> texts = new Dictionary<string, string>();
	Dictionary<TextMesh, string> textMeshKeys = new Dictionary<TextMesh, string>();
	
	public void LoadLanguage(SystemLanguage language) {
		string[] lines = File.ReadAllLines(Path.Combine(Application.dataPath, "Language.txt"));
		string[] languages = lines[0].Split('\t');
		int column = Array.IndexOf(languages, language.ToString());
		if (column < 1) {
			language = SystemLanguage.English;
			column = Array.IndexOf(languages, language.ToString());
		}
		CurrentLanguage = language;
		PrefsWriter.SetValue("Language", (int)language);
		
		texts.Clear();
		for (int i = 1; i < lines.Length; i++) {
			string[] cells = lines[i].Split('\t');
			if (cells.Length > column) {
				texts[cells[0]] = cells[column].Replace("\\n", "\n");
			}
		}
		
		foreach (KeyValuePair<TextMesh, string> textMeshKey in new List<KeyValuePair<TextMesh, string>>(textMeshKeys)) {
			if (textMeshKey.Key) {
				textMeshKey.Key.text = GetText(textMeshKey.Value);
			}
			else {
				textMeshKeys.Remove(textMeshKey.Key);
			}
		}
		
		if (onFinishedUpdatingTexts != null) {
			onFinishedUpdatingTexts((int)language, EventArgs.Empty);
		}
	}
	
	public string GetText(string key) {
		string text;
		if (key != null && texts.TryGetValue(key, out text)) {
			return text;
		}
		return key;
	}
	
	/// <summary>
	/// Takes the mesh's text as its key and shows the key's text; a mesh already kept is left.
	/// </summary>
	public void AddTextMesh(TextMesh textMesh) {
		if (!textMeshKeys.ContainsKey(textMesh)) {
			textMeshKeys[textMesh] = textMesh.text;
			textMesh.text = GetText(textMesh.text);
		}
	}
	
	/// <summary>
	/// The key the mesh shows from now on after a language switch; null: a switch leaves it.
	/// </summary>
	public void KeepUpdated(TextMesh textMesh, string key) {
		if (key == null) {
			textMeshKeys.Remove(textMesh);
		}
		else {
			textMeshKeys[textMesh] = key;
		}
	}
	
	/// <summary>
	/// "Level 3" in the current language's order: Chinese, Japanese and Korean put the number first.
	/// </summary>
	public static string LevelNumberLanguageOrder(string word, string separator, string number) {
		SystemLanguage language = Instance.CurrentLanguage;
		if (language == SystemLanguage.Chinese || language == SystemLanguage.Japanese || language == SystemLanguage.Korean) {
			return number + separator + word;
		}
		return word + separator + number;
	}
}
