// Stand-in for the game's OpenFeint controller (social network: achievements, leaderboards, game feed).
// The player is not signed in and there is no network: submissions are recorded (Submitted) and logged,
// the dashboard and the game feed do not open.
using System.Collections.Generic;
using UnityEngine;

public class OpenFeintController : SdkService<OpenFeintController>
{
	public static bool GameFeedVisible;
	public readonly List<string> Submitted = new List<string>();

	public void ShowGameFeed(bool show = true) { Debug.Log("OpenFeint: game feed " + (show ? "requested, not shown (not signed in)" : "hidden")); }
	public void OpenDashboard() { Debug.Log("OpenFeint: dashboard not opened (not signed in)"); }
	public void SubmitAchievement(int achievementId, float percentComplete = 100f) { Submit("achievement " + achievementId + " " + percentComplete + "%"); }
	public void SubmitScore(string leaderboardId, int score) { Submit("score " + score + " on " + leaderboardId); }

	void Submit(string what)
	{
		Submitted.Add(what);
		Debug.Log("OpenFeint: " + what + " recorded (not signed in)");
	}
}
