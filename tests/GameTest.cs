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
}
