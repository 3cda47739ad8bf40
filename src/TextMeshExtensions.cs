using System.Collections;
using UnityEngine;

/// <summary>
/// Texts on text meshes go through Language: a key shows its text, any other text shows as it is.
/// </summary>
public static class TextMeshExtensions {
	
	/// <summary>
	/// The mesh shows the text again in the new language after a switch.
	/// </summary>
	public static void SetText(this TextMesh textMesh, string text) {
		SetText(textMesh, text, false);
	}
	
	/// <summary>
	/// composed: the caller built the text (joined texts, numbers); a language switch leaves it
	/// for the caller to build again.
	/// </summary>
	public static void SetText(this TextMesh textMesh, string text, bool composed) {
		textMesh.text = Language.Instance.GetText(text);
		Language.Instance.KeepUpdated(textMesh, composed ? null : text);
	}
	
	/// <summary>
	/// Shows the message for the given seconds, then clears it unless another text took its place.
	/// </summary>
	public static void DisplayTextMessage(this TextMesh textMesh, MonoBehaviour owner, float seconds, string message) {
		owner.StartCoroutine(ShowFor(textMesh, seconds, message));
	}
	
	static IEnumerator ShowFor(TextMesh textMesh, float seconds, string message) {
		textMesh.SetText(message, true);
		string shown = textMesh.text;
		yield return new WaitForSeconds(seconds);
		if (textMesh && textMesh.text == shown) {
			textMesh.text = string.Empty;
		}
	}
}
