// Stand-in for the game's Facebook connector. No network: a sign-in is asked for and not granted, so the
// player stays signed out.
using UnityEngine;

public class FacebookConnector : SdkService<FacebookConnector>
{
	public bool UserLoggedIn;

	public void init() { Debug.Log("Facebook: started, signed out"); }
	public void LoginWithReadPermission() { Debug.Log("Facebook: sign-in not granted (no network)"); }
}
