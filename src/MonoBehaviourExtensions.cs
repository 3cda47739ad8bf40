using UnityEngine;

/// <summary>
/// Helpers on the scene's objects.
/// </summary>
public static class MonoBehaviourExtensions {
	
	/// <summary>
	/// Every text mesh under the object, hidden ones too, shows its key's text in the current
	/// language and follows language switches (for objects made after the scene loaded).
	/// </summary>
	public static void AddNewTextMeshesToLanguageUpdates(this GameObject root) {
		foreach (TextMesh textMesh in root.GetComponentsInChildren<TextMesh>(true)) {
			Language.Instance.AddTextMesh(textMesh);
		}
	}
	
	/// <summary>
	/// Puts the transform where the other one is, turned and scaled as it.
	/// </summary>
	public static void CopyTransform(this Transform transform, Transform other) {
		transform.position = other.position;
		transform.rotation = other.rotation;
		transform.localScale = other.localScale;
	}
}
