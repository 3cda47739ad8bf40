/// <summary>
/// State kept across scene loads.
/// </summary>
public static class GeneralPurposeVariables {
	public static bool CanReceiveCloudUpdates;
	public static bool ReceivedUpdatesFromICloud;
	public static bool OtherPlayerFinishedLoading;
	public static bool skipToLevelSelectMenuInMainMenu;
	public static bool skipToPrestigeModeSelectInMainMenu;
	public static bool GcIsInvited;
	/// <summary>
	/// Starts as an empty string rather than null, so it can be shown or concatenated before an
	/// opponent is set.
	/// </summary>
	public static string GCOpponentName = string.Empty;
	/// <summary>
	/// Both start as empty arrays, not null, so they can be looped over before any friend data
	/// arrives.
	/// </summary>
	public static string[] beanstalkFriendNames = new string[0];
	public static int[] beanstalkFriendScores = new int[0];
}
