// PLACEHOLDER: declarations only (from GamePlayController's receivers) so the build compiles; replace with the real class.
using UnityEngine;

public class MultiPlayerVersus : BaseGameMode
{
	public static void Disconnect() { }
}
