using UnityEngine;

/// <summary>
/// The game's log. The developers' own channels (LogBari, LogSelneren) print in the editor only.
/// </summary>
public static class DebugMuffin {
	
	public static void Log(object message) {
		Debug.Log(message);
	}
	
	public static void LogWarning(object message) {
		Debug.LogWarning(message);
	}
	
	public static void LogError(object message) {
		Debug.LogError(message);
	}
	
	public static void LogBari(object message) {
		if (Application.isEditor) {
			Debug.Log("Bari: " + message);
		}
	}
	
	public static void LogSelneren(object message) {
		if (Application.isEditor) {
			Debug.Log("Selneren: " + message);
		}
	}
}
