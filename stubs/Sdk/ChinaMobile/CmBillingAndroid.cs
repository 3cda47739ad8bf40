// Stand-in for the game's China Mobile carrier billing wrapper (Android). Its billing view charges nothing
// unless a test paid (see Billing); the game waits for no answer from it.
using UnityEngine;

public class CmBillingAndroid : SdkService<CmBillingAndroid>
{
	public void InitializeApp(string gameName, string company, string servicePhone)
	{
		Debug.Log("China Mobile billing: " + gameName + " by " + company + " (" + servicePhone + ")");
	}

	/// <summary>The carrier's sound setting: on, as nobody turned it off.</summary>
	public bool IsMusicEnabled() { return true; }

	public void RunBillingView(bool repeated, bool useSms, string billingIndex)
	{
		Billing.Charge("China Mobile billing", billingIndex);
	}

	/// <summary>The carrier's exit dialog, confirmed: the player quits.</summary>
	public void ExitWithUI()
	{
		Debug.Log("China Mobile billing: exit");
		Application.Quit();
	}

	public void MoreGames() { Debug.Log("China Mobile billing: more games (no carrier portal here)"); }
}
