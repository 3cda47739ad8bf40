using UnityEngine;

/// <summary>
/// Log channel of the online play code; prints in the editor only, as DebugMuffin's own channels.
/// </summary>
public static class DebugConsole {
	
	public static void LogRenrania(object message) {
		if (Application.isEditor) {
			Debug.Log("Renrania: " + message);
		}
	}
}
