// The start: plays Unity's part for the game's scripts on the engine stand-in. It builds the objects of each
// scene in code (blank placeholders, no art), runs the frame loop at a fixed step and feeds Input from
// standard input, one command a line; after each command it prints a short state line read from the game.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program
{
	const string Help = "commands: frames N | key <KeyCode> [frames] | press <KeyCode> | click <button> | touch x y | scene <name|index> | state | quit";

	public static int Main(string[] args)
	{
		string prefs = "prefs.txt", scene = "0";
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--prefs" && i + 1 < args.Length) prefs = args[++i];
			else if (args[i] == "--scene" && i + 1 < args.Length) scene = args[++i];
			else if (args[i] == "--help") { Console.WriteLine("Start [--prefs file] [--scene name|index]\n" + Help); return 0; }
		}
		Boot(prefs);
		Engine.LoadLevelNow(Level(scene), false);
		Engine.Step(1);
		Console.WriteLine(Help);
		Console.WriteLine(State());
		string line;
		while (!Application.quitRequested && (line = Console.ReadLine()) != null)
		{
			string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0) continue;
			if (w[0] == "quit") break;
			try { Run(w); }
			catch (Exception e) { Console.WriteLine("? " + e.Message); }
			Console.WriteLine(State());
		}
		PlayerPrefs.Save();
		return 0;
	}

	/// <summary>What Unity's player does before the first scene: the build's scenes, input axes, prefs.</summary>
	public static void Boot(string prefsFile)
	{
		Engine.Reset();
		if (prefsFile != null) PlayerPrefs.Load(prefsFile);
		Engine.SceneNames = Scenes.Names;
		Engine.BuildScene = Scenes.Build;
		Input.MapButton("Left", KeyCode.LeftArrow);
		Input.MapButton("Right", KeyCode.RightArrow);
		Input.MapButton("Attack", KeyCode.Z);
		Input.MapButton("Jump", KeyCode.UpArrow, KeyCode.X);
		Input.MapButton("Slowdown Perk", KeyCode.Space);
	}

	static object Level(string s)
	{
		int i;
		return int.TryParse(s, out i) ? (object)i : s;
	}

	static void Run(string[] w)
	{
		switch (w[0])
		{
			case "frames": Engine.Step(int.Parse(w[1])); break;
			case "key":
				{
					KeyCode k = (KeyCode)Enum.Parse(typeof(KeyCode), w[1], true);
					Input.SetKey(k, true);
					Engine.Step(w.Length > 2 ? int.Parse(w[2]) : 1);
					Input.SetKey(k, false);
					Engine.Step(1);
					break;
				}
			case "press": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true)); Engine.Step(2); break;
			case "click": Click(string.Join(" ", w.Skip(1))); break;
			case "touch":
				{
					Vector2 p = new Vector2(float.Parse(w[1], CultureInfo.InvariantCulture), float.Parse(w[2], CultureInfo.InvariantCulture));
					Input.AddTouch(new Touch { position = p, phase = TouchPhase.Began });
					Engine.Step(1);
					Input.AddTouch(new Touch { position = p, phase = TouchPhase.Ended });
					Engine.Step(2);
					break;
				}
			case "scene": Engine.LoadLevelNow(Level(w[1]), false); Engine.Step(1); break;
			case "state": break;
			default: Console.WriteLine(Help); break;
		}
	}

	/// <summary>Clicks a button by its object's name: the mouse goes over it, presses and releases.</summary>
	public static void Click(string name)
	{
		GameObject go = Engine.Objects.FirstOrDefault(g => g.active && g.name == name && g.GetComponent<Collider>() != null);
		if (go == null) { Console.WriteLine("? no active button " + name); return; }
		Camera cam = Camera.main;
		Input.mousePosition = cam != null ? cam.WorldToScreenPoint(go.collider.bounds.center) : Vector3.zero;
		Input.SetKey(KeyCode.Mouse0, true);
		Engine.Step(1);
		Input.SetKey(KeyCode.Mouse0, false);
		Engine.Step(2);
	}

	/// <summary>One line read from the game's own objects.</summary>
	public static string State()
	{
		string s = "[scene " + Application.loadedLevelName + "]";
		if (GamePlayController.Exists())
		{
			GamePlayController gpc = GamePlayController.Instance;
			PlayerController pc = gpc.playerController;
			BaseGameMode h = GamePlayController.Handler;
			if (pc) s += string.Format(CultureInfo.InvariantCulture, " player ({0:F1}, {1:F1}) lives {2}{3}", pc.XForm.position.x, pc.XForm.position.y, pc.ExtraLifesAvailable, pc.Alive ? "" : " dead");
			if (h) s += " muffins " + h.MuffinsGathered + " kills " + h.KillCount;
			s += " enemies " + UnityEngine.Object.FindObjectsOfType<EnemyModel>().Count(e => !e.IsDead);
		}
		else
		{
			MainMenuView menu = UnityEngine.Object.FindObjectOfType<MainMenuView>();
			if (menu) s += " screen " + MainMenuScene.Screen(menu);
		}
		return s;
	}
}
