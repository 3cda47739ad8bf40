// Stand-in for the Unity engine: renderers, materials, text, audio, animation, particles, lines, GUI textures,
// camera. Not a renderer: each keeps the values the scripts set and read back, and plays over time where a
// script can see it (Animation.isPlaying, AudioSource.isPlaying).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Texture : Object { }
	public class Texture2D : Texture { }
	public class Shader : Object
	{
		/// <summary>
		/// Always gives a new shader with that name, whereas Unity's Shader.Find gives null when no
		/// shader of that name exists.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		public Shader shader;
		public Material() { }
		public Material(Material source) { if (source) { name = source.name; shader = source.shader; foreach (var kv in source.props) props[kv.Key] = kv.Value; } }
		public Material(Shader shader) { this.shader = shader; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Color GetColor(string n) { object v; return props.TryGetValue(n, out v) ? (Color)v : Color.white; }
		public void SetColor(string n, Color c) { props[n] = c; }
		public Texture GetTexture(string n) { object v; return props.TryGetValue(n, out v) ? (Texture)v : null; }
		public void SetTexture(string n, Texture t) { props[n] = t; }
		public void SetFloat(string n, float f) { props[n] = f; }
		public Vector2 GetTextureOffset(string n) { object v; return props.TryGetValue(n + "_ST_O", out v) ? (Vector2)v : Vector2.zero; }
		public void SetTextureOffset(string n, Vector2 o) { props[n + "_ST_O"] = o; }
		internal override Object CloneShallow() { return new Material(this); }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material shared;
		bool instanced;
		internal bool wasVisible;
		/// <summary>Reading material makes it this renderer's own copy, as in Unity.</summary>
		public Material material
		{
			get
			{
				if (shared == null) shared = new Material { name = "Default" };
				if (!instanced) { shared = new Material(shared) { name = shared.name + " (Instance)" }; instanced = true; }
				return shared;
			}
			set { shared = value; instanced = false; }
		}
		public Material sharedMaterial { get { return shared; } set { shared = value; instanced = false; } }
		/// <summary>
		/// A box at the transform's position sized by its lossy scale, not the world-space box
		/// around the mesh that Unity gives.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
		internal override Object CloneShallow() { Renderer r = (Renderer)base.CloneShallow(); r.instanced = false; r.wasVisible = false; return r; }
	}
	public class MeshRenderer : Renderer { }
	public class LineRenderer : Renderer
	{
		public Vector3[] positions = new Vector3[2];
		public void SetPosition(int i, Vector3 p) { positions[i] = p; }
	}
	public class TrailRenderer : Renderer
	{
		public float time = 1;
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public class GUIElement : Behaviour { }

	public class GUITexture : GUIElement { }

	// ---------------------------------------------------------------- audio

	public class AudioClip : Object
	{
		public float length = 1;
		public static AudioClip Create(string name, float length) { return new AudioClip { name = name, length = length }; }
	}
	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1, pitch = 1, maxDistance = 500;
		public bool loop, bypassEffects;
		public AudioRolloffMode rolloffMode;
		float startedAt = -1;
		AudioClip playingClip;
		/// <summary>Clips started, oldest first (what a listener would have heard).</summary>
		public readonly List<AudioClip> played = new List<AudioClip>();

		public bool isPlaying
		{
			get
			{
				if (startedAt < 0 || playingClip == null) return false;
				if (loop) return true;
				return Time.realtimeSinceStartup - startedAt < playingClip.length / Math.Max(Math.Abs(pitch), 0.01f);
			}
		}
		public void Play() { if (clip == null) return; playingClip = clip; startedAt = Time.realtimeSinceStartup; played.Add(clip); }
		public void Stop() { startedAt = -1; playingClip = null; }
		public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1); }
		public void PlayOneShot(AudioClip c, float volumeScale) { if (c != null) played.Add(c); }
		public static void PlayClipAtPoint(AudioClip c, Vector3 position) { PlayClipAtPoint(c, position, 1); }
		public static void PlayClipAtPoint(AudioClip c, Vector3 position, float volume)
		{
			if (c == null) return;
			GameObject go = new GameObject("One shot audio");
			go.transform.position = position;
			AudioSource s = go.AddComponent<AudioSource>();
			s.clip = c; s.volume = volume; s.Play();
			Object.Destroy(go, c.length);
		}
		internal override Object CloneShallow() { AudioSource a = (AudioSource)base.CloneShallow(); a.startedAt = -1; a.playingClip = null; return a; }
	}
	public class AudioListener : Behaviour { }

	// ---------------------------------------------------------------- animation

	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	public class AnimationClip : Object
	{
		public float length = 1;
		public WrapMode wrapMode;
		internal readonly List<AnimationEvent> events = new List<AnimationEvent>();
		public void AddEvent(AnimationEvent e) { events.Add(e); }
	}

	/// <summary>A clip's event: the function the Animation sends to its object when the clip's time passes time.</summary>
	public class AnimationEvent
	{
		public float time;
		public string functionName;
	}

	public class TrackedReference
	{
		public static implicit operator bool(TrackedReference r) { return r != null; }
	}

	public class AnimationState : TrackedReference
	{
		internal readonly Animation owner;
		public AnimationClip clip;
		public string name;
		public float speed = 1, weight;
		public int layer;
		public bool enabled;
		public WrapMode wrapMode;
		internal float time_, eventsSentTo = -1;
		public float time { get { return time_; } set { time_ = value; eventsSentTo = value - 1e-4f; } }
		public float length { get { return clip == null ? 0 : clip.length; } }
		internal AnimationState(Animation owner, string name, AnimationClip clip) { this.owner = owner; this.name = name; this.clip = clip; wrapMode = clip == null ? WrapMode.Default : clip.wrapMode; }
	}

	/// <summary>Legacy Animation: states by clip name, advanced each frame while enabled; a Once clip stops at its end.
	/// A playing clip with events is advanced every frame and sends each event's function to the object as its time passes.</summary>
	public class Animation : Behaviour, IEnumerable
	{
		static readonly HashSet<Animation> withEvents = new HashSet<Animation>();
		static Animation() { Engine.BeforeUpdate += () => { foreach (Animation a in withEvents.ToArray()) a.Advance(); }; }
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		public AnimationClip clip;
		public WrapMode wrapMode;
		public IEnumerator GetEnumerator() { return states.Values.ToList().GetEnumerator(); }

		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				// An unknown name makes a new state with an empty one-second clip here, whereas
				// Unity's indexer gives null for a name with no state.
				if (!states.TryGetValue(name, out s)) { s = new AnimationState(this, name, new AnimationClip { name = name }); states[name] = s; }
				return s;
			}
		}
		public void AddClip(AnimationClip c, string name) { states[name] = new AnimationState(this, name, c); }

		public bool isPlaying { get { Advance(); return states.Values.Any(s => s.enabled); } }
		public bool IsPlaying(string name) { Advance(); AnimationState s; return states.TryGetValue(name, out s) && s.enabled; }
		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(string name) { return Play(name, PlayMode.StopSameLayer); }
		/// <summary>
		/// Returns true even for a name with no clip added, whereas Unity returns false when the
		/// animation has no such state.
		/// </summary>
		public bool Play(string name, PlayMode mode)
		{
			Advance();
			AnimationState s = this[name];
			foreach (AnimationState o in states.Values) if (o != s && (mode == PlayMode.StopAll || o.layer == s.layer)) o.enabled = false;
			s.enabled = true; s.time = 0; s.weight = 1;
			if (s.clip != null && s.clip.events.Count > 0) withEvents.Add(this);
			return true;
		}
		/// <summary>
		/// The fade time is ignored: the clip starts at once and stops the others on its layer,
		/// whereas Unity blends over fade seconds.
		/// </summary>
		public void CrossFade(string name, float fade) { Play(name); }
		public void Stop(string name) { AnimationState s; if (states.TryGetValue(name, out s)) { s.enabled = false; s.time_ = 0; } }
		public void Rewind() { foreach (AnimationState s in states.Values) s.time_ = 0; }

		int lastFrame = -1; float lastTime;
		/// <summary>
		/// Moves the clock and sends events but changes no transform: no clip curves are applied,
		/// unlike Unity.
		/// </summary>
		void Advance()
		{
			if (lastFrame == Time.frameCount) return;
			float dt = Time.time - lastTime;
			lastFrame = Time.frameCount; lastTime = Time.time;
			if (destroyed || !states.Values.Any(s => s.enabled)) withEvents.Remove(this);
			if (destroyed || !enabled || !gameObject.active) return;
			foreach (AnimationState s in states.Values.ToArray())
			{
				if (!s.enabled) continue;
				s.time_ += dt * s.speed;
				WrapMode w = s.wrapMode == WrapMode.Default ? wrapMode : s.wrapMode;
				bool ends = (w == WrapMode.Default || w == WrapMode.Once) && s.time_ >= s.length;
				float from = s.eventsSentTo, to = ends ? s.length : s.time_;
				s.eventsSentTo = to;
				if (s.clip != null)
					foreach (AnimationEvent e in s.clip.events.ToArray()) if (e.time > from && e.time <= to) gameObject.SendMessage(e.functionName, SendMessageOptions.RequireReceiver);
				if (ends) { s.enabled = false; s.time_ = 0; }
			}
		}
		internal override Object CloneShallow()
		{
			Animation a = (Animation)base.CloneShallow();
			typeof(Animation).GetField("states", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(a, new Dictionary<string, AnimationState>());
			foreach (var kv in states) a.AddClip(kv.Value.clip, kv.Key);
			return a;
		}
	}

	// ---------------------------------------------------------------- particles

	public struct Particle
	{
		public Vector3 position, velocity;
		public float energy, startEnergy, size;
		public Color color;
	}

	/// <summary>Legacy particle emitter: while emit is on it spawns particles at its rate; particles move and expire.</summary>
	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public float minSize = 0.1f, maxSize = 0.1f, minEnergy = 3, maxEnergy = 3, minEmission = 50, maxEmission = 50;
		public Vector3 worldVelocity, localVelocity;
		List<Particle> alive = new List<Particle>();
		int lastFrame = -1; float lastTime; float toEmit;

		public Particle[] particles { get { Simulate(); return alive.ToArray(); } set { alive = value == null ? new List<Particle>() : value.ToList(); } }
		public void Emit() { Emit((int)Math.Round(Random.Range(minEmission, maxEmission))); }
		public void Emit(int count) { Simulate(); for (int i = 0; i < count; i++) Spawn(transform.position, worldVelocity + Ahead(localVelocity), Random.Range(minSize, maxSize), Random.Range(minEnergy, maxEnergy), Color.white); }
		public void ClearParticles() { alive.Clear(); }
		/// <summary>The local velocity in the world: turned by each transform up the hierarchy and mirrored where one's scale is negative.</summary>
		Vector3 Ahead(Vector3 v)
		{
			for (Transform t = transform; t != null; t = t.parent) v = t.localRotation * new Vector3(Math.Sign(t.localScale.x) * v.x, Math.Sign(t.localScale.y) * v.y, Math.Sign(t.localScale.z) * v.z);
			return v;
		}
		void Spawn(Vector3 pos, Vector3 vel, float size, float energy, Color color)
		{
			alive.Add(new Particle { position = pos, velocity = vel, size = size, energy = energy, startEnergy = energy, color = color });
		}
		void Simulate()
		{
			if (lastFrame == Time.frameCount) return;
			float dt = Time.time - lastTime;
			lastFrame = Time.frameCount; lastTime = Time.time;
			for (int i = alive.Count - 1; i >= 0; i--)
			{
				Particle p = alive[i];
				p.energy -= dt; p.position += p.velocity * dt;
				if (p.energy <= 0) alive.RemoveAt(i); else alive[i] = p;
			}
			if (emit && gameObject.active)
			{
				toEmit += Random.Range(minEmission, maxEmission) * dt;
				Vector3 v = worldVelocity + Ahead(localVelocity);
				for (; toEmit >= 1; toEmit--) Spawn(transform.position, v, Random.Range(minSize, maxSize), Random.Range(minEnergy, maxEnergy), Color.white);
			}
		}
		internal override Object CloneShallow() { ParticleEmitter e = (ParticleEmitter)base.CloneShallow(); e.alive = new List<Particle>(); return e; }
	}

	// ---------------------------------------------------------------- camera

	/// <summary>An orthographic camera: the view is orthographicSize high on each side of its axis.</summary>
	public class Camera : Behaviour
	{
		/// <summary>
		/// The projection here is only orthographic and there is no field of view, whereas a Unity
		/// camera can also be perspective.
		/// </summary>
		public float orthographicSize = 5, nearClipPlane = 0.3f;
		/// <summary>The layers the camera draws, a bit each.</summary>
		public int cullingMask = -1;
		/// <summary>
		/// Read-only and always the whole screen's ratio, whereas Unity's aspect can be set and by
		/// default follows the camera's pixel rect.
		/// </summary>
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		/// <summary>The first enabled camera tagged MainCamera.</summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.Objects)
					if (go.active && go.tag == "MainCamera") { Camera c = go.GetComponent<Camera>(); if (c && c.enabled) return c; }
				return null;
			}
		}

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 local = transform.InverseTransformDirection(p - transform.position);
			float h = orthographicSize, w = h * aspect;
			return new Vector3(0.5f + local.x / (2 * w), 0.5f + local.y / (2 * h), local.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float h = orthographicSize, w = h * aspect;
			return transform.position + transform.TransformDirection(new Vector3((v.x - 0.5f) * 2 * w, (v.y - 0.5f) * 2 * h, v.z));
		}
		internal bool Sees(Bounds b)
		{
			Vector3 lo = WorldToViewportPoint(b.min), hi = WorldToViewportPoint(b.max);
			return Math.Max(lo.z, hi.z) > 0 && Math.Min(lo.x, hi.x) <= 1 && Math.Max(lo.x, hi.x) >= 0 && Math.Min(lo.y, hi.y) <= 1 && Math.Max(lo.y, hi.y) >= 0;
		}
		public Vector3 WorldToScreenPoint(Vector3 p) { Vector3 v = WorldToViewportPoint(p); return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z); }
		public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z)); }
		public Vector3 ScreenToViewportPoint(Vector3 s) { return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
		public Ray ScreenPointToRay(Vector3 s) { return ViewportPointToRay(ScreenToViewportPoint(s)); }
		public Ray ViewportPointToRay(Vector3 v) { return new Ray(ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane)), transform.forward); }
	}
}
