// The start: plays Unity's part for the game's scripts on the engine stand-in. It builds the objects of each
// scene in code (blank placeholders, no art), runs the frame loop at a fixed step and feeds Input from
// standard input, one command a line; after each command it prints a short state line read from the game.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;

public static class Program
{
	const string Help = "commands: frames N | wait seconds | key <KeyCode>[+<KeyCode>...] [frames] | press <KeyCode> | click <button> | touch x y | drag x y x2 y2 [frames]"
		+ " | moga <button>[+<button>...] [frames] | icade <button>[+<button>...] [frames] | scene <name|index> | state | show <object> | quit";

	public static int Main(string[] args)
	{
		string prefs = "prefs.txt", scene = null, mode = null;
		bool realtime = false;
		int role = 0; // 1 hosts, -1 joins
		Boot();
		for (int i = 0; i < args.Length; i++)
		{
			string v = i + 1 < args.Length ? args[i + 1] : null;
			switch (args[i])
			{
				case "--prefs": prefs = v; i++; break;
				case "--scene": scene = v; i++; break;
				case "--realtime": realtime = true; break;
				// other builds of the game: the demo, a touch device
				case "--demo": GConst.DemoBuild = true; break;
				case "--touch": GConst.IsTouch = true; GConst.IsPcMac = false; break;
				// the device's performance tier the scripts read (DestroyOnLowEndDevice, ParticlesLOD, Thunderstrike)
				case "--device": ConditionalCompile.DeviceRange = (DevicePerformance)Enum.Parse(typeof(DevicePerformance), v, true); i++; break;
				// multiplayer behind the menu's licence check: the play mode and the link the menu would make
				case "--mode": mode = v; i++; break;
				case "--host": role = 1; realtime = true; break;
				case "--join": role = -1; realtime = true; break;
				// GameCenter stand-in: sign in, and link two instances on loopback
				case "--gc-player": GameCenterBinding.Authenticate(v); i++; break;
				case "--gc-host": GameCenterMultiplayerBinding.Listen(int.Parse(v)); role = 2; realtime = true; i++; break;
				case "--gc-join": GameCenterMultiplayerBinding.Join(int.Parse(v)); role = -2; realtime = true; i++; break;
				default:
					Console.WriteLine("Start [--prefs file] [--scene name|index] [--realtime] [--demo] [--touch] [--device Low|Mid|High] [--mode PlayMode] [--host | --join] [--gc-player alias] [--gc-host port | --gc-join port]\n" + Help);
					return args[i] == "--help" ? 0 : 2;
			}
		}
		if (prefs != null) PlayerPrefs.Load(prefs);
		// each run draws its own numbers, as Unity's; only a lone run started in a scene plays the same each time (README's example)
		if (role != 0 || scene == null) UnityEngine.Random.seed = new System.Random().Next();
		if (mode != null) PrefsWriter.PlayMode = (PlayMode)Enum.Parse(typeof(PlayMode), mode, true);
		if (role != 0) PrefsWriter.SetValue("OnlineMultiplayerServer", role > 0);
		if (role == 1) Network.InitializeServer(32, 25000, false);
		if (role == -1) Network.Connect(Network.LocalAddress, 25000);
		if (Math.Abs(role) == 2) Match();
		Engine.LoadLevelNow(Level(scene ?? "0"), false);
		Engine.Step(1);
		Console.WriteLine(Help);
		Console.WriteLine(State());
		// Networked instances keep running frames at real time while they wait for a command.
		BlockingCollection<string> lines = new BlockingCollection<string>();
		new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();
		while (!Application.quitRequested && !lines.IsCompleted)
		{
			string line;
			if (!lines.TryTake(out line, realtime ? (int)(Engine.FrameTime * 1000) : -1))
			{
				if (realtime) Engine.Step(1);
				continue;
			}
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

	/// <summary>Linked GameCenter instances ask the matchmaker and wait for the match before the first scene.</summary>
	static void Match()
	{
		bool found = false;
		Action<int> onFound = n => found = true;
		GameCenterMultiplayerManager.matchmakerFoundMatch += onFound;
		GameCenterMultiplayerBinding.showMatchmakerWithFilters(2, 2, 0, 0);
		Console.WriteLine("waiting for the other instance's match request");
		while (!found) { Engine.Step(1); Thread.Sleep((int)(Engine.FrameTime * 1000)); }
		GameCenterMultiplayerManager.matchmakerFoundMatch -= onFound;
		_ = TestGCWithRPC.Instance; // the object the other instance's messages go to, kept across levels
	}

	/// <summary>What Unity's player does before the first scene: the build's scenes and input axes.</summary>
	public static void Boot()
	{
		Engine.Reset();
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

	static KeyCode Key(string s) { return (KeyCode)Enum.Parse(typeof(KeyCode), s, true); }

	public static void Run(string[] w)
	{
		switch (w[0])
		{
			case "frames": Engine.Step(int.Parse(w[1])); break;
			case "wait":
				for (int n = (int)(float.Parse(w[1], CultureInfo.InvariantCulture) / Engine.FrameTime); n > 0; n--) { Engine.Step(1); Thread.Sleep((int)(Engine.FrameTime * 1000)); }
				break;
			case "key":
				{
					// keys held together: key LeftArrow+X 20
					KeyCode[] keys = w[1].Split('+').Select(Key).ToArray();
					Hold(w, down => { foreach (KeyCode k in keys) Input.SetKey(k, down); });
					break;
				}
			// a controller's buttons held together, then released: moga leftJoystick+buttonB 20, icade ButtonF 5
			case "moga":
				{
					MogaButtonState state = Buttons<MogaButtonState>(w[1]);
					Hold(w, down => MogaController.Feed(down ? state : default(MogaButtonState)));
					break;
				}
			case "icade":
				{
					iCadeState state = Buttons<iCadeState>(w[1]);
					Hold(w, down => iCadeBinding.Feed(down ? state : default(iCadeState)));
					break;
				}
			case "press": Input.PressKey(Key(w[1])); Engine.Step(2); break;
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
			case "drag":
				{
					float[] v = w.Skip(1).Take(4).Select(a => float.Parse(a, CultureInfo.InvariantCulture)).ToArray();
					Drag(new Vector2(v[0], v[1]), new Vector2(v[2], v[3]), w.Length > 5 ? int.Parse(w[5]) : 10);
					break;
				}
			case "scene": Engine.LoadLevelNow(Level(w[1]), false); Engine.Step(1); break;
			case "state": break;
			case "show": Show(string.Join(" ", w.Skip(1))); break;
			default: Console.WriteLine(Help); break;
		}
	}

	/// <summary>Holds an input down for the command's frames (one by default), then lets it go for a frame.</summary>
	static void Hold(string[] w, Action<bool> set)
	{
		set(true);
		Engine.Step(w.Length > 2 ? int.Parse(w[2]) : 1);
		set(false);
		Engine.Step(1);
	}

	/// <summary>A controller state with the named buttons (its fields) down.</summary>
	static T Buttons<T>(string names) where T : struct
	{
		object state = default(T);
		foreach (string n in names.Split('+'))
		{
			FieldInfo f = typeof(T).GetFields().FirstOrDefault(x => string.Equals(x.Name, n, StringComparison.OrdinalIgnoreCase));
			if (f == null) throw new ArgumentException("buttons: " + string.Join(" ", typeof(T).GetFields().Select(x => x.Name)));
			f.SetValue(state, true);
		}
		return (T)state;
	}

	/// <summary>Clicks a button by its object's name: the pointer goes over it, presses and releases.</summary>
	public static void Click(string name)
	{
		GameObject go = Engine.Objects.FirstOrDefault(g => g.active && g.name == name && g.GetComponent<Collider>() != null);
		if (go == null) { Console.WriteLine("? no active button " + name); return; }
		Button button = go.GetComponent<Button>();
		Camera cam = Button.CameraDrawing(go);
		Vector2 p = button != null && button.ButtonPixelBoundaries.width > 0 ? button.ButtonPixelBoundaries.center
			: cam != null ? (Vector2)cam.WorldToScreenPoint(go.collider.bounds.center) : Vector2.zero;
		Drag(p, p, 0);
	}

	/// <summary>
	/// The pointer the build reads (the mouse, or a finger in a touch build) presses at from, moves to to over
	/// the frames and releases there.
	/// </summary>
	public static void Drag(Vector2 from, Vector2 to, int frames)
	{
		Pointer(from, from, TouchPhase.Began);
		Engine.Step(1);
		for (int i = 1; i <= frames; i++)
		{
			Pointer(Vector3.Lerp(from, to, (i - 1) / (float)frames), Vector3.Lerp(from, to, i / (float)frames), TouchPhase.Moved);
			Engine.Step(1);
		}
		Pointer(to, to, TouchPhase.Ended);
		Engine.Step(2);
	}

	static void Pointer(Vector2 last, Vector2 p, TouchPhase phase)
	{
		if (GConst.IsTouch) Input.AddTouch(new Touch { position = p, deltaPosition = p - last, phase = phase });
		else
		{
			Input.mousePosition = p;
			Input.SetKey(KeyCode.Mouse0, phase != TouchPhase.Ended);
		}
	}

	static string At(Transform t) { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", t.position.x, t.position.y); }

	/// <summary>A line for each object of that name: shown or not, place and turn, a button's place on screen (pixels), and what it has of texture, particles, clips and sound.</summary>
	static void Show(string name)
	{
		GameObject[] found = Engine.Objects.Where(g => g.name == name).ToArray();
		if (found.Length == 0) Console.WriteLine("? no object " + name);
		foreach (GameObject go in found)
		{
			Vector3 turn = go.transform.eulerAngles;
			string s = string.Format(CultureInfo.InvariantCulture, "{0} {1} at {2} turned ({3:F0}, {4:F0}, {5:F0})", name, go.active ? "shown" : "hidden", At(go.transform), turn.x, turn.y, turn.z);
			if (go.GetComponent<Button>()) s += " on screen " + Pixels(go.collider.bounds.center, Button.CameraDrawing(go));
			Renderer r = go.renderer;
			Material m = r ? r.sharedMaterial : null;
			if (m != null) s += (m.mainTexture ? " texture " + m.mainTexture.name : "") + string.Format(CultureInfo.InvariantCulture, " uv ({0:F2}, {1:F2})", m.GetTextureOffset("_MainTex").x, m.GetTextureOffset("_MainTex").y);
			ParticleEmitter e = go.particleEmitter;
			if (e) s += string.Format(CultureInfo.InvariantCulture, " emission {0:0.#} particles {1}{2}", e.maxEmission, e.particles.Length, e.emit ? " emitting" : "");
			Animation a = go.animation;
			string clips = a && go.active ? string.Join(",", a.Cast<AnimationState>().Where(c => a.IsPlaying(c.name)).Select(c => c.name)) : "";
			if (a) s += " playing " + (clips == "" ? "nothing" : clips);
			AudioSource au = go.audio;
			if (au && au.clip != null) s += " sound " + au.clip.name + (au.isPlaying ? " playing" : "");
			Console.WriteLine(s);
		}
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
			if (pc) s += " player " + pc.CurrentPlayerType.PlayerCharacterType + " " + At(pc.XForm) + " lives " + pc.ExtraLifesAvailable + (pc.Alive ? "" : " dead");
			if (h) s += " muffins " + h.MuffinsGathered + " kills " + h.KillCount;
			if (gpc.GlobalEnemyPerkSlowdown < 1) s += " slowdown";
			foreach (MuffinScript m in UnityEngine.Object.FindObjectsOfType<MuffinScript>()) s += " muffin " + At(m.transform);
			EnemyModel[] enemies = UnityEngine.Object.FindObjectsOfType<EnemyModel>().Where(e => !e.IsDead).ToArray();
			s += " enemies " + enemies.Length + string.Concat(enemies.Select(e => " " + At(e.transform)));
			// what the GUI shows over the level: the perk control, the radar dot (screen pixels), the sudden-death icon, the
			// centred message (the count down), the status window's text, the other popups, the loading screen's text
			if (gpc.inputController.buttonPerk.gameObject.active) s += " perk";
			foreach (RadarDot dot in UnityEngine.Object.FindObjectsOfType<RadarDot>().Where(d => d.renderer && d.renderer.enabled && d.theCamera))
			{
				Vector3 p = dot.theCamera.WorldToScreenPoint(dot.transform.position);
				s += string.Format(CultureInfo.InvariantCulture, " radar ({0:F0}, {1:F0})", p.x, p.y);
			}
			if (gpc.suppedDeathIcon.gameObject.active) s += " sudden death";
			if (gpc.inGameMessageTextCentered.gameObject.active) s += " message: " + gpc.inGameMessageTextCentered.text;
			PopUpStatusWindow status = gpc.popUpSystem.popupStatusMessage;
			if (status.gameObject.active) s += " status: " + status.description.text;
			s += string.Concat(gpc.popUpSystem.transform.Cast<Transform>().Where(t => t.gameObject.active && t != status.transform && t.GetComponentInChildren<Button>()).Select(t => " popup " + t.name));
			LoadingScreen loading = gpc.LoadingScreenObject;
			if (loading) s += " loading: " + (loading.textTip.gameObject.active ? loading.textTip : loading.textStats).text.Replace("\n", " ").Trim();
		}
		else
		{
			MainMenuView menu = UnityEngine.Object.FindObjectOfType<MainMenuView>();
			if (menu) s += " screen " + MainMenuScene.Screen(menu);
		}
		return s + Widgets();
	}

	/// <summary>
	/// What the menus' widgets show: the pause menu's screens, the button selected for keys, each list's item
	/// and place, the demo upsell's screenshot and, while the layout editor is open, its controls' places (pixels).
	/// </summary>
	static string Widgets()
	{
		string s = "";
		PauseMenuController pause = UnityEngine.Object.FindObjectOfType<PauseMenuController>();
		if (pause) s += string.Concat(pause.transform.Cast<Transform>().Where(t => t.gameObject.active && t.GetComponentInChildren<Button>()).Select(t => " menu " + t.name));
		if (Button.focusedButton && Button.focusedButton.Selected && Button.focusedButton.gameObject.active) s += " focus " + Button.focusedButton.name;
		foreach (UIScrollList list in UnityEngine.Object.FindObjectsOfType<UIScrollList>().Where(l => l.SelectedItem))
			s += " " + list.name + " " + list.SelectedItem.Index + " " + Pixels(list.transform.position, Button.CameraDrawing(list.gameObject));
		foreach (PopUpScreenshotsLevels upsell in UnityEngine.Object.FindObjectsOfType<PopUpScreenshotsLevels>())
			s += " upsell" + string.Concat(upsell.transform.Cast<Transform>().Where(t => t.gameObject.active && t.name.StartsWith("screenShot")).Select(t => " " + t.name));
		foreach (GUILayoutCreator editor in UnityEngine.Object.FindObjectsOfType<GUILayoutCreator>())
			s += " controls" + string.Concat(editor.GetComponentsInChildren<DraggButton>().Select(b => " " + b.name + " " + Pixels(b.transform.position, editor.layoutCamera)));
		return s;
	}

	static string Pixels(Vector3 p, Camera cam)
	{
		p = cam.WorldToScreenPoint(p);
		return string.Format(CultureInfo.InvariantCulture, "({0:F0}, {1:F0})", p.x, p.y);
	}
}
