// Stand-in for the Prime31 GameCenter plugin's sign-in and leaderboards (GameCenterBinding, GameCenterManager,
// GameCenterScore, GameCenterLeaderboardTimeScope). There is no Apple service: the local player is signed in only
// when the host (a test, or the start when told) calls Authenticate(alias), and the leaderboards hold only the
// scores the host puts in Scores. Answers (playerAuthenticated, scoresLoaded) come a frame later on the main
// thread, through GameCenterManager, a script on its own kept object as the plugin's.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum GameCenterLeaderboardTimeScope { AllTime }

public class GameCenterScore
{
	public string alias;
	public string category;
	public long value;
}

public static class GameCenterBinding
{
	static string alias;

	/// <summary>Leaderboard entries of the player's friends (the host's to fill).</summary>
	public static readonly List<GameCenterScore> Scores = new List<GameCenterScore>();

	/// <summary>The host signs the local player in (null signs out).</summary>
	public static void Authenticate(string playerAlias) { alias = playerAlias; }

	internal static bool IsAuthenticated { get { return alias != null; } }

	public static void authenticateLocalPlayer()
	{
		if (alias == null) { Debug.Log("GameCenter: no player is signed in on this device"); return; }
		GameCenterManager.Wake();
		GameCenterManager.Post(GameCenterManager.OnPlayerAuthenticated);
	}

	public static string playerAlias() { return alias; }

	/// <summary>Entries start..end (from 1, best first) of a leaderboard, to GameCenterManager.scoresLoaded.</summary>
	public static void retrieveScores(bool friendsOnly, GameCenterLeaderboardTimeScope timeScope, int start, int end, string leaderboardId)
	{
		if (alias == null) { Debug.Log("GameCenter: retrieveScores needs a signed-in player"); return; }
		List<GameCenterScore> found = Scores.Where(s => s.category == leaderboardId).OrderByDescending(s => s.value).Skip(start - 1).Take(end - start + 1).ToList();
		GameCenterManager.Wake();
		GameCenterManager.Post(() => GameCenterManager.OnScoresLoaded(found));
	}
}

public class GameCenterManager : MonoBehaviour
{
	public static event Action playerAuthenticated;
	public static event Action<List<GameCenterScore>> scoresLoaded;

	static readonly ConcurrentQueue<Action> inbox = new ConcurrentQueue<Action>();
	static GameCenterManager runner;

	/// <summary>Queues an answer for the main thread (from any thread); Wake, on the main thread, makes the object that delivers it.</summary>
	internal static void Post(Action a) { inbox.Enqueue(a); }

	internal static void Wake()
	{
		if (runner) return;
		runner = new GameObject("GameCenterManager").AddComponent<GameCenterManager>();
		DontDestroyOnLoad(runner.gameObject);
	}

	void Update()
	{
		Action a;
		while (inbox.TryDequeue(out a)) a();
	}

	internal static void OnPlayerAuthenticated() { if (playerAuthenticated != null) playerAuthenticated(); }
	internal static void OnScoresLoaded(List<GameCenterScore> scores) { if (scoresLoaded != null) scoresLoaded(scores); }
}
