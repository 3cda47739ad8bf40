// Stand-in for the Unity engine: immediate-mode GUI (controls return what the input fed), WWW (reads file://
// URLs and local paths; no other network), AssetBundle, Caching, Resources, and the Android Java bridge
// (not on this platform: calls are logged and return defaults).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class GUISkin : Object { }

	/// <summary>Controls are data: a text field keeps what the host typed into it.</summary>
	public static class GUI
	{
		public static GUISkin skin = new GUISkin();
		static readonly Dictionary<string, string> typed = new Dictionary<string, string>();

		/// <summary>Host: the next TextField at this rect (as "x,y") shows this text.</summary>
		public static void Type(Rect at, string text) { typed[Key(at)] = text; }
		static string Key(Rect r) { return ((int)r.x) + "," + ((int)r.y); }

		public static string TextField(Rect position, string text)
		{
			string t;
			if (typed.TryGetValue(Key(position), out t)) { typed.Remove(Key(position)); return t; }
			return text;
		}
	}

	public class WWW : IDisposable
	{
		readonly string url;
		byte[] data;
		public string error { get; private set; }
		public bool isDone { get { return true; } }

		public WWW(string url)
		{
			this.url = url;
			// file:// URLs name a local path (however many slashes follow the scheme)
			string path = url.StartsWith("file:") ? "/" + url.Substring(5).TrimStart('/') : url;
			if (path.StartsWith("http://") || path.StartsWith("https://")) { error = "No network on this platform: " + url; return; }
			try { data = File.ReadAllBytes(path); }
			catch (Exception e) { error = e.Message; }
		}
		public AudioClip audioClip
		{
			get
			{
				if (data == null) return null;
				AudioClip clip = new AudioClip { name = Path.GetFileNameWithoutExtension(url) };
				// a 16-bit PCM WAV knows its length; other data is a one-second clip
				if (data.Length > 44 && data[0] == 'R' && data[1] == 'I')
				{
					int bytesPerSec = BitConverter.ToInt32(data, 28);
					if (bytesPerSec > 0) clip.length = (float)(data.Length - 44) / bytesPerSec;
				}
				return clip;
			}
		}
		public AssetBundle assetBundle { get { return data == null ? null : new AssetBundle { name = url }; } }
		public void Dispose() { }
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
	}

	public class AssetBundle : Object { }

	public static class Caching
	{
		public static bool IsVersionCached(string url, int version) { return false; }
	}

	/// <summary>No art ships: a load by path answers a blank placeholder of the type asked for.</summary>
	public static class Resources
	{
		public static Object Load(string path, Type t)
		{
			Object o = (Object)Activator.CreateInstance(t);
			o.name = Path.GetFileName(path);
			return o;
		}
	}

	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { Debug.Log("AndroidJavaObject " + className + " (not on this platform)"); }
		public void Call(string method, params object[] args) { }
		public T Call<T>(string method, params object[] args) { return default(T); }
		public T CallStatic<T>(string method, params object[] args) { return default(T); }
		public void Dispose() { }
	}
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
