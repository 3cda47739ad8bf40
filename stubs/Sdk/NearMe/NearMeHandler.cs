// Stand-in for the game's NearMe handler (a Chinese social network: achievements, leaderboards). The player
// is not signed in and there is no network: submissions are recorded (Submitted) and logged.
using System.Collections.Generic;
using UnityEngine;

public class NearMeHandler : SdkService<NearMeHandler>
{
	public readonly List<string> Submitted = new List<string>();

	public void Initialize() { Debug.Log("NearMe: started, not signed in"); }
	public void ShowDashboard() { Debug.Log("NearMe: dashboard not opened (not signed in)"); }
	public void UnlockAchievement(string achievementId) { Submit("achievement " + achievementId); }
	public void PostLeaderboardScore(string leaderboardId, int score) { Submit("score " + score + " on " + leaderboardId); }

	void Submit(string what)
	{
		Submitted.Add(what);
		Debug.Log("NearMe: " + what + " recorded (not signed in)");
	}
}
