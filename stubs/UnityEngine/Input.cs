// Stand-in for the Unity engine: Input, fed by whoever drives the loop (the start, a test).
// Keys, mouse and touches hold the state fed; Down/Up compare it with the previous frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32, Dollar = 36, Comma = 44, Minus = 45, Period = 46,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		RightBracket = 93, LeftBracket = 91,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		Menu = 319,
		Mouse0 = 323, Mouse1, Mouse2,
		JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5,
		JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), wasHeld = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> fed = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> pressedOnce = new HashSet<KeyCode>();
		static readonly Dictionary<string, KeyCode[]> buttons = new Dictionary<string, KeyCode[]>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static readonly List<Touch> fedTouches = new List<Touch>();
		static Touch[] frameTouches = new Touch[0];

		public static Vector3 mousePosition;

		// ------------------------------------------------ fed by the host
		/// <summary>Holds (or releases) a key from the next frame on.</summary>
		public static void SetKey(KeyCode key, bool down) { if (down) fed.Add(key); else fed.Remove(key); }
		/// <summary>Holds a key for exactly one frame.</summary>
		public static void PressKey(KeyCode key) { pressedOnce.Add(key); }
		/// <summary>Maps a virtual button (Unity's Input Manager) to keys.</summary>
		public static void MapButton(string name, params KeyCode[] keys) { buttons[name] = keys; }
		public static void SetAxis(string name, float value) { axes[name] = value; }
		/// <summary>Touches seen in the next frame (cleared after it).</summary>
		public static void AddTouch(Touch t) { fedTouches.Add(t); }

		internal static void BeginFrame()
		{
			wasHeld.Clear(); wasHeld.UnionWith(held);
			held.Clear(); held.UnionWith(fed); held.UnionWith(pressedOnce);
			pressedOnce.Clear();
			frameTouches = fedTouches.ToArray();
			fedTouches.Clear();
		}

		internal static void Reset()
		{
			held.Clear(); wasHeld.Clear(); fed.Clear(); pressedOnce.Clear(); axes.Clear(); fedTouches.Clear();
			frameTouches = new Touch[0]; mousePosition = Vector3.zero;
		}

		// ------------------------------------------------ read by the scripts
		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return held.Contains(key) && !wasHeld.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !held.Contains(key) && wasHeld.Contains(key); }
		/// <summary>
		/// A key name not recognised here becomes KeyCode.None and so reads false, while Unity
		/// throws an ArgumentException for an unknown key name.
		/// </summary>
		public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }

		public static bool GetMouseButton(int b) { return GetKey(KeyCode.Mouse0 + b); }
		public static bool GetMouseButtonDown(int b) { return GetKeyDown(KeyCode.Mouse0 + b); }
		public static bool GetMouseButtonUp(int b) { return GetKeyUp(KeyCode.Mouse0 + b); }

		static KeyCode[] Keys(string button) { KeyCode[] k; return buttons.TryGetValue(button, out k) ? k : new KeyCode[0]; }
		/// <summary>
		/// A button never mapped has no keys here and reads false; Unity throws an
		/// ArgumentException for a button not set up in the Input Manager.
		/// </summary>
		public static bool GetButton(string name) { return Keys(name).Any(GetKey); }
		public static bool GetButtonDown(string name) { return Keys(name).Any(GetKeyDown); }
		/// <summary>
		/// An axis never set reads 0 here; Unity throws an ArgumentException for an axis not set
		/// up.
		/// </summary>
		public static float GetAxisRaw(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0; }

		public static int touchCount { get { return frameTouches.Length; } }
		public static Touch[] touches { get { return (Touch[])frameTouches.Clone(); } }
		public static Touch GetTouch(int i)
		{
			if (i < 0 || i >= frameTouches.Length) throw new ArgumentException("Index out of bounds.");
			return frameTouches[i];
		}

		/// <summary>Unity's key names: "a", "1", "up", "left shift", "joystick button 0", "[", "]".</summary>
		static KeyCode KeyFromName(string name)
		{
			string n = name.Replace(" ", "").ToLowerInvariant();
			if (n.Length == 1 && char.IsDigit(n[0])) return KeyCode.Alpha0 + (n[0] - '0');
			if (n == "[") return KeyCode.LeftBracket;
			if (n == "]") return KeyCode.RightBracket;
			if (n == "up" || n == "down" || n == "left" || n == "right") n += "arrow";
			KeyCode k;
			return !char.IsDigit(n[0]) && Enum.TryParse(n, true, out k) ? k : KeyCode.None;
		}
	}
}
