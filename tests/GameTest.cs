// Test base: every test starts from a fresh engine stand-in (no objects, prefs in memory) and keeps the log.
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
	protected static void Until(System.Func<bool> done)
	{
		for (int i = 0; i < 400 && !done(); i++) { Engine.Step(1); System.Threading.Thread.Sleep(2); }
		Assert.True(done());
	}
}
