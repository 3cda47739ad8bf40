/// <summary>
/// How the next level is played; peers exchange it as its int value.
/// </summary>
public enum PlayMode {
	NotSet,
	SinglePlayer,
	MultiplayerVSLocal,
	MultiplayerVSOnline,
	MultiplayerCOOPLocal,
	MultiplayerCOOPOnline
}
