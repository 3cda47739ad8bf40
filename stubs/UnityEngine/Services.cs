// Stand-in for the Unity engine: immediate-mode GUI (controls return what the input fed), WWW (reads file://
// URLs and local paths; no other network), AssetBundle, Caching, Resources, and the Android Java bridge
// (not on this platform: calls are logged and return defaults).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public class GUIStyle
	{
		public Font font;
		public int fontSize;
		public TextAnchor alignment;
		public bool wordWrap;
		public GUIStyle() { }
		public GUIStyle(GUIStyle other) { if (other != null) { font = other.font; fontSize = other.fontSize; alignment = other.alignment; wordWrap = other.wordWrap; } }
	}

	public class GUISkin : Object
	{
		public Font font;
		public GUIStyle box = new GUIStyle(), button = new GUIStyle(), label = new GUIStyle(), textField = new GUIStyle();
	}

	public class GUIContent
	{
		public string text;
		public Texture image;
		public GUIContent(string text) { this.text = text; }
		public GUIContent(Texture image) { this.image = image; }
	}

	/// <summary>Controls are data: a text field keeps what the host typed into it, a button answers a click the host fed for its label.</summary>
	public static class GUI
	{
		public static GUISkin skin = new GUISkin();
		public static Color color = Color.white, backgroundColor = Color.white, contentColor = Color.white;
		public static int depth;
		public static bool enabled = true, changed;
		static readonly Dictionary<string, string> typed = new Dictionary<string, string>();
		static readonly HashSet<string> clicked = new HashSet<string>();

		/// <summary>Host: the next TextField at this rect (as "x,y") shows this text.</summary>
		public static void Type(Rect at, string text) { typed[Key(at)] = text; }
		/// <summary>Host: the next Button with this label answers true once.</summary>
		public static void Click(string label) { clicked.Add(label); }
		static string Key(Rect r) { return ((int)r.x) + "," + ((int)r.y); }

		public static string TextField(Rect position, string text)
		{
			string t;
			if (typed.TryGetValue(Key(position), out t)) { typed.Remove(Key(position)); changed = true; return t; }
			return text;
		}
		public static string TextField(Rect position, string text, int maxLength) { string t = TextField(position, text); return t.Length > maxLength ? t.Substring(0, maxLength) : t; }
		public static bool Button(Rect position, string text) { return clicked.Remove(text); }
		public static bool Button(Rect position, Texture image) { return false; }
		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static void Box(Rect position, string text) { }
		public static void DrawTexture(Rect position, Texture image) { }
		public static bool Toggle(Rect position, bool value, string text) { return clicked.Remove(text) ? !value : value; }
	}

	public static class GUILayout
	{
		public static void Label(string text) { }
		public static bool Button(string text) { return GUI.Button(new Rect(), text); }
	}

	public class WWW : IDisposable
	{
		readonly string url;
		byte[] data;
		public string error { get; private set; }
		public bool isDone { get { return true; } }
		public float progress { get { return 1; } }

		public WWW(string url)
		{
			this.url = url;
			// file:// URLs name a local path (however many slashes follow the scheme)
			string path = url.StartsWith("file:") ? "/" + url.Substring(5).TrimStart('/') : url;
			if (path.StartsWith("http://") || path.StartsWith("https://")) { error = "No network on this platform: " + url; return; }
			try { data = File.ReadAllBytes(path); }
			catch (Exception e) { error = e.Message; }
		}
		public WWW(string url, WWWForm form) : this(url) { }
		public string url_ { get { return url; } }
		public byte[] bytes { get { return data ?? new byte[0]; } }
		public string text { get { return data == null ? "" : System.Text.Encoding.UTF8.GetString(data); } }
		public Texture2D texture { get { return new Texture2D { name = Path.GetFileName(url) }; } }
		public AudioClip audioClip { get { return GetAudioClip(false); } }
		public AudioClip GetAudioClip(bool threeD) { return GetAudioClip(threeD, false); }
		public AudioClip GetAudioClip(bool threeD, bool stream)
		{
			if (data == null) return null;
			AudioClip clip = new AudioClip { name = Path.GetFileNameWithoutExtension(url), isReadyToPlay = true };
			// a 16-bit PCM WAV knows its length; other data is a one-second clip
			if (data.Length > 44 && data[0] == 'R' && data[1] == 'I')
			{
				int rate = BitConverter.ToInt32(data, 24), bytesPerSec = BitConverter.ToInt32(data, 28);
				clip.frequency = rate;
				if (bytesPerSec > 0) clip.length = (float)(data.Length - 44) / bytesPerSec;
			}
			return clip;
		}
		public AssetBundle assetBundle { get { return data == null ? null : new AssetBundle { name = url }; } }
		public void Dispose() { }
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
	}

	public class WWWForm
	{
		public void AddField(string name, string value) { }
		public void AddField(string name, int value) { }
	}

	public class AssetBundle : Object
	{
		public Object mainAsset;
		public Object Load(string name) { return null; }
		public Object Load(string name, Type t) { return null; }
		public void Unload(bool all) { }
	}

	public static class Caching
	{
		public static bool IsVersionCached(string url, int version) { return false; }
		public static bool CleanCache() { return true; }
	}

	/// <summary>No art ships: a load by path answers a blank placeholder of the type asked for.</summary>
	public static class Resources
	{
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type t)
		{
			Object o = t == typeof(Object) || t.IsAbstract ? new Texture2D() : (Object)Activator.CreateInstance(t);
			o.name = Path.GetFileName(path);
			return o;
		}
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static void UnloadUnusedAssets() { }
	}

	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { Debug.Log("AndroidJavaObject " + className + " (not on this platform)"); }
		public void Call(string method, params object[] args) { }
		public T Call<T>(string method, params object[] args) { return default(T); }
		public T Get<T>(string field) { return default(T); }
		public T GetStatic<T>(string field) { return default(T); }
		public void CallStatic(string method, params object[] args) { }
		public T CallStatic<T>(string method, params object[] args) { return default(T); }
		public void Dispose() { }
	}
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
	public class AndroidJavaProxy
	{
		public AndroidJavaProxy(string javaInterface) { }
	}
}
