// Stand-in for the Unity engine: Time, Debug, Application, PlayerPrefs, Screen and the platform enums.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Time
	{
		static float scaledTime, realTime, frameDelta;
		public static float timeScale = 1;
		public static float fixedDeltaTime = 0.02f;
		public static float fixedTime;
		public static int frameCount;
		public static float time { get { return Engine.inFixedStep ? fixedTime : scaledTime; } }
		public static float deltaTime { get { return Engine.inFixedStep ? fixedDeltaTime : frameDelta * timeScale; } }
		public static float unscaledDeltaTime { get { return frameDelta; } }
		/// <summary>Real time as the loop stands for it (frames x frame time), not the wall clock.</summary>
		public static float realtimeSinceStartup { get { return realTime; } }

		internal static void Advance(float dt)
		{
			frameDelta = dt;
			realTime += dt;
			scaledTime += dt * timeScale;
		}
		internal static void Reset()
		{
			scaledTime = realTime = frameDelta = fixedTime = 0;
			timeScale = 1; fixedDeltaTime = 0.02f; frameCount = 0;
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Engine.LogSink(LogType.Log, Convert.ToString(message, CultureInfo.InvariantCulture)); }
		public static void LogWarning(object message) { Engine.LogSink(LogType.Warning, Convert.ToString(message, CultureInfo.InvariantCulture)); }
		public static void LogError(object message) { Engine.LogSink(LogType.Error, Convert.ToString(message, CultureInfo.InvariantCulture)); }
		public static void LogException(Exception e) { Engine.LogSink(LogType.Exception, e.ToString()); }
		/// <summary>
		/// DrawLine draws nothing in this stub, unlike Unity, which draws the line in the Scene
		/// view while debugging.
		/// </summary>
		public static void DrawLine(Vector3 a, Vector3 b) { }
		public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
	}

	public static class Gizmos
	{
		public static Color color;
		/// <summary>
		/// DrawWireSphere draws nothing in this stub, unlike Unity, which draws the gizmo in the
		/// Scene view.
		/// </summary>
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum SystemLanguage { Chinese, English, French, German, Italian, Japanese, Korean, Portuguese, Russian, Spanish, Unknown }

	public static class Application
	{
		public static int loadedLevel { get; internal set; }
		public static string loadedLevelName { get; internal set; }
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static bool isEditor;
		public static int targetFrameRate = -1;
		static readonly string baseDataPath = Path.Combine(AppContext.BaseDirectory, "Data");
		public static string dataPath = baseDataPath;
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		/// <summary>Set by Quit; the host stops its loop.</summary>
		public static bool quitRequested;
		/// <summary>URLs the scripts asked to open (logged, never opened).</summary>
		public static readonly List<string> openedUrls = new List<string>();

		public static void LoadLevel(int index) { Engine.RequestLevel(index, false); }
		public static void LoadLevel(string name) { Engine.RequestLevel(name, false); }
		public static void LoadLevelAdditive(string name) { Engine.RequestLevel(name, true); }
		public static void OpenURL(string url) { openedUrls.Add(url); Debug.Log("OpenURL " + url); }
		public static void Quit() { quitRequested = true; Debug.Log("Application.Quit"); }

		internal static void Reset()
		{
			loadedLevel = 0; loadedLevelName = null; quitRequested = false; openedUrls.Clear();
			internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; systemLanguage = SystemLanguage.English;
			isEditor = false; platform = RuntimePlatform.LinuxPlayer; targetFrameRate = -1; dataPath = baseDataPath;
		}
	}

	/// <summary>Prefs in memory; with <see cref="FilePath"/> set (the start does), read from and saved to that file.</summary>
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();
		public static string FilePath;

		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static int GetInt(string key, int def) { object v; return values.TryGetValue(key, out v) && v is int ? (int)v : def; }
		public static float GetFloat(string key, float def) { object v; return values.TryGetValue(key, out v) && v is float ? (float)v : def; }
		public static string GetString(string key, string def) { object v; return values.TryGetValue(key, out v) && v is string ? (string)v : def; }
		public static void SetInt(string key, int v) { values[key] = v; }
		public static void SetFloat(string key, float v) { values[key] = v; }
		public static void SetString(string key, string v) { values[key] = v ?? ""; }

		public static void Save()
		{
			if (FilePath == null) return;
			File.WriteAllLines(FilePath, values.Select(kv => (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" + Escape(kv.Key) + "\t" +
				Escape(Convert.ToString(kv.Value, CultureInfo.InvariantCulture))));
		}

		/// <summary>Reads the prefs file (the host calls it at start).</summary>
		public static void Load(string path)
		{
			FilePath = path;
			values.Clear();
			if (!File.Exists(path)) return;
			foreach (string line in File.ReadAllLines(path))
			{
				string[] p = line.Split('\t');
				if (p.Length != 3) continue;
				string key = Unescape(p[1]), v = Unescape(p[2]);
				values[key] = p[0] == "i" ? int.Parse(v, CultureInfo.InvariantCulture) : p[0] == "f" ? (object)float.Parse(v, CultureInfo.InvariantCulture) : v;
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }
		static string Unescape(string s) { return s.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\"); }
		internal static void Reset() { values.Clear(); FilePath = null; }
	}

	public static class Screen
	{
		/// <summary>
		/// Width and height stay at these fixed values unless code sets them. Unity instead reports
		/// the current size of the game window or device screen.
		/// </summary>
		public static int width = 1024;
		public static int height = 768;
		public static bool showCursor = true;
		public static int sleepTimeout;
		public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
	}

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }

	public static class SystemInfo
	{
		public static string deviceName = "PC";
		/// <summary>
		/// Every run reports this same identifier. Unity instead gives an identifier unique to the
		/// device.
		/// </summary>
		public static string deviceUniqueIdentifier = "0000000000000000";
	}
}
