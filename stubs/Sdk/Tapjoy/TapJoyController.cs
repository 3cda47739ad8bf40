// Stand-in for the game's Tapjoy controller (ads and the offer wall that pays virtual currency). No ad
// network here: ads and offers are logged, and the wall has earned no points to move into the prefs.
using UnityEngine;

public class TapJoyController : SdkService<TapJoyController>
{
	public void ShowAd(int x, int y) { Debug.Log("Tapjoy: banner ad at " + x + "," + y + " (no ad network)"); }
	public void HideAd() { Debug.Log("Tapjoy: hide banner ad"); }
	public void ShowOffers() { Debug.Log("Tapjoy: offer wall (no ad network)"); }
	public void ShowFeaturedApp() { Debug.Log("Tapjoy: featured app (no ad network)"); }
	public void TapJoyPointsToPrefs() { Debug.Log("Tapjoy: 0 points earned, nothing to add"); }
}
