/// <summary>
/// Keeps the prefs in iCloud where the platform has it. The desktop build has no iCloud, so
/// there is nothing to sync or push.
/// </summary>
public static class iCloudPrefsManager {
	
	public static bool ICloudAvailable {
		get { return false; }
	}
	
	public static void Synchronize() {
	}
	
	public static void SetPlayerPrefs() {
	}
}
