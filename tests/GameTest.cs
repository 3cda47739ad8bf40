// Test base: every test starts from a fresh engine stand-in (no objects, prefs in memory) and keeps the log;
// the helpers several test files share.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest
{
	protected readonly List<string> Log = new List<string>();

	protected GameTest()
	{
		Engine.Reset();
		Engine.LogSink = (t, m) => Log.Add(t + ": " + m);
	}

	/// <summary>Steps frames (in real time, for what crosses loopback) until done.</summary>
	protected static void Until(System.Func<bool> done, int frames = 400)
	{
		for (int i = 0; i < frames && !done(); i++) { Engine.Step(1); System.Threading.Thread.Sleep(2); }
		Assert.True(done());
	}

	/// <summary>The start's boot into the main menu (scene 0); prefs, if given, go in before the menu wakes.</summary>
	protected static MainMenuView OpenMainMenu(System.Action prefs = null)
	{
		Program.Boot();
		if (prefs != null) prefs();
		Engine.LoadLevelNow(0, false);
		Engine.Step(2);
		return MainMenuView.Instance;
	}

	/// <summary>Steps the gameplay scene until its round runs: the player alive, time running.</summary>
	protected static GamePlayController UntilPlaying()
	{
		GamePlayController gpc = GamePlayController.Instance;
		for (int i = 0; i < 500 && !(gpc.playerController.Alive && Time.timeScale > 0); i++) Engine.Step(1);
		return gpc;
	}

	/// <summary>Puts the player on his muffin, which its trigger counts for the round's mode.</summary>
	protected static void CollectMuffin(PlayerController player)
	{
		MuffinScript muffin = Instantiator.Instance.muffinPools[player.PlayerID][0];
		Until(() => muffin.gameObject.active, 100);
		Engine.Step(2);
		int before = GamePlayController.Handler.MuffinsGathered;
		player.XForm.position = muffin.transform.position + Vector3.up * 0.6f;
		Until(() => GamePlayController.Handler.MuffinsGathered > before, 10);
	}

	/// <summary>The main camera, 10 units before the plane the objects stand on.</summary>
	protected static Camera MakeCamera()
	{
		Camera cam = SceneKit.Add<Camera>("Main Camera");
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 0, -10);
		return cam;
	}
}
