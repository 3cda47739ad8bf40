// The start: plays Unity's part for the game's scripts on the engine stand-in (to be completed with the scene builders).
using System;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		Console.WriteLine("start: not ready yet");
		return 0;
	}
}
