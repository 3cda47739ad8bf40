/// <summary>
/// Pref keys shared by several scripts.
/// </summary>
public static class Prefs {
	public const string SANTA_S_IN_A_HURRY = "SANTA_S_IN_A_HURRY";
	public const string TAPJOY_FEATURE_INSTALL_SHOWED = "TAPJOY_FEATURE_INSTALL_SHOWED";
}
