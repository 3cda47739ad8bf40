// Stand-in for the Unity engine: the host's part. Keeps the scene's objects, runs the frame loop
// (Awake/OnEnable/Start, FixedUpdate, Update, LateUpdate, OnGUI, coroutines, trigger messages),
// destroys objects at the end of the frame and loads levels through the scene builder the host gives it.
// The start (the host program) and the tests drive it; scripts never call it directly.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
		static readonly List<GameObject> loadingObjects = new List<GameObject>();
		static int loading;
		static object pendingLevel;
		static bool pendingAdditive;
		static float fixedAccumulator;
		internal static bool inFixedStep;

		/// <summary>Seconds of real time one frame stands for.</summary>
		public static float FrameTime = 0.02f;
		/// <summary>Names of the build's scenes, by index (Application.LoadLevel by name looks here).</summary>
		public static string[] SceneNames = new string[0];
		/// <summary>Builds the objects of scene (index, name); called inside a load, so Awake waits for the whole scene.</summary>
		public static Action<int, string> BuildScene;
		/// <summary>Where Debug.Log and friends go.</summary>
		public static Action<LogType, string> LogSink = (t, m) => Console.WriteLine((t == LogType.Log ? "" : t + ": ") + m);
		/// <summary>Exceptions the scripts threw (logged and swallowed, as Unity does).</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();
		/// <summary>Hooks other engine parts run each frame (networking, input).</summary>
		internal static event Action BeforeUpdate;

		public static IEnumerable<GameObject> Objects { get { return objects.Where(o => !o.destroyed).ToArray(); } }

		/// <summary>Forgets every object and all state, as a fresh start of the player.</summary>
		public static void Reset()
		{
			// as the player quits: every object is disabled and destroyed (OnDisable, OnDestroy)
			// (an OnDestroy that makes a new object gets it destroyed too)
			for (int pass = 0; pass < 3 && objects.Any(o => !o.destroyed); pass++)
				foreach (GameObject go in objects.ToArray()) if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
			objects.Clear(); behaviours.Clear(); coroutines.Clear(); destroyQueue.Clear();
			loadingObjects.Clear(); loading = 0; pendingLevel = null; fixedAccumulator = 0;
			Exceptions.Clear();
			Time.Reset();
			Input.Reset();
			PlayerPrefs.Reset();
			Application.Reset();
			Network.Reset();
			Physics.Reset();
		}

		/// <summary>Builds a scene's objects in <paramref name="build"/>; Awake and OnEnable follow once all exist.</summary>
		public static void Load(Action build)
		{
			loading++;
			try { build(); }
			finally { loading--; }
			if (loading == 0)
			{
				GameObject[] created = loadingObjects.ToArray();
				loadingObjects.Clear();
				foreach (GameObject go in created) if (go.active) Activate(go);
			}
		}

		/// <summary>Runs n frames of the loop.</summary>
		public static void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++) Frame();
		}

		static void Frame()
		{
			Time.Advance(FrameTime);
			Time.frameCount++;
			Input.BeginFrame();
			BeforeUpdate?.Invoke();
			foreach (MonoBehaviour b in Live()) if (!b.started && Runs(b)) { b.started = true; Call(b, "Start", null, false); }

			fixedAccumulator += FrameTime * Time.timeScale;
			while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
			{
				fixedAccumulator -= Time.fixedDeltaTime;
				inFixedStep = true;
				Time.fixedTime += Time.fixedDeltaTime;
				foreach (MonoBehaviour b in Live()) if (Runs(b) && b.started) Call(b, "FixedUpdate", null, false);
				inFixedStep = false;
				Physics.SendTriggerMessages();
			}
			foreach (MonoBehaviour b in Live()) if (Runs(b) && b.started) Call(b, "Update", null, false);
			StepCoroutines(false);
			foreach (MonoBehaviour b in Live()) if (Runs(b) && b.started) Call(b, "LateUpdate", null, false);
			SendVisibility();
			// OnGUI runs once per frame here, while Unity calls it several times per frame, once
			// for each GUI event such as layout, repaint and input.
			foreach (MonoBehaviour b in Live()) if (Runs(b) && b.started) Call(b, "OnGUI", null, false);
			StepCoroutines(true);
			EndOfFrame();
		}

		/// <summary>OnBecameVisible/OnBecameInvisible when a renderer's bounds enter or leave the view of every camera that draws its layer.</summary>
		static void SendVisibility()
		{
			Camera[] cams = objects.Where(o => o.active && !o.destroyed).Select(o => o.GetComponent<Camera>()).Where(c => c != null && c.enabled).ToArray();
			foreach (GameObject go in objects.ToArray())
				foreach (Component c in go.components.ToArray())
				{
					Renderer r = c as Renderer;
					if (r == null || r.destroyed) continue;
					bool seen = r.enabled && go.active && !go.destroyed && cams.Any(cam => (cam.cullingMask & (1 << go.layer)) != 0 && cam.Sees(r.bounds));
					if (seen == r.wasVisible) continue;
					r.wasVisible = seen;
					foreach (Component m in go.components.ToArray()) if (m is MonoBehaviour && !m.destroyed) Call(m, seen ? "OnBecameVisible" : "OnBecameInvisible", null, true);
				}
		}

		static MonoBehaviour[] Live() { return behaviours.ToArray(); }
		static bool Runs(MonoBehaviour b) { return !b.destroyed && b.awoken && b.enabled && b.go.active; }

		internal static void EndOfFrame()
		{
			float now = Time.time;
			foreach (var entry in destroyQueue.ToArray())
				if (entry.Value <= now) { destroyQueue.Remove(entry); DestroyNow(entry.Key); }
			if (pendingLevel != null)
			{
				object level = pendingLevel; pendingLevel = null;
				LoadLevelNow(level, pendingAdditive);
			}
		}

		internal static void Register(GameObject go)
		{
			objects.Add(go);
			if (loading > 0) loadingObjects.Add(go);
		}

		internal static void ComponentAdded(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null) return;
			behaviours.Add(b);
			if (loading == 0 && c.go.active && !c.go.destroyed) Wake(b);
		}

		static void Wake(MonoBehaviour b)
		{
			if (!b.awoken) { b.awoken = true; Call(b, "Awake", null, true); }
			if (b.enabled && !b.enableSent && b.go.active && !b.destroyed) { b.enableSent = true; Call(b, "OnEnable", null, true); }
		}

		static void Activate(GameObject go)
		{
			foreach (Component c in go.components.ToArray()) if (c is MonoBehaviour && !c.destroyed && go.active) Wake((MonoBehaviour)c);
		}

		internal static void ActiveChanged(GameObject go)
		{
			if (loading > 0 && loadingObjects.Contains(go)) return;
			if (go.activeSelf) Activate(go);
			else
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b == null) continue;
					StopCoroutines(b, null);
					if (b.enableSent) { b.enableSent = false; Call(b, "OnDisable", null, true); }
				}
		}

		internal static void EnabledChanged(Behaviour be)
		{
			MonoBehaviour b = be as MonoBehaviour;
			if (b == null || !b.go.active || (loading > 0 && loadingObjects.Contains(b.go))) return;
			if (b.enabled) Wake(b);
			else if (b.enableSent) { b.enableSent = false; Call(b, "OnDisable", null, true); }
		}

		// ---------------------------------------------------------------- messages

		/// <summary>Calls a message method by name (any access, most derived first). True when the method exists.</summary>
		internal static bool Call(Component c, string method, object arg, bool evenIfDisabled)
		{
			if (!evenIfDisabled && c is Behaviour && !((Behaviour)c).enabled) return false;
			MethodInfo m = FindMethod(c.GetType(), method, arg);
			if (m == null) return false;
			try
			{
				object result = m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg });
				if (result is IEnumerator && c is MonoBehaviour) StartCoroutine((MonoBehaviour)c, (IEnumerator)result, null);
			}
			catch (TargetInvocationException e) { Report(e.InnerException ?? e); }
			catch (ArgumentException e) { Report(e); }
			return true;
		}

		internal static void Report(Exception e)
		{
			Exceptions.Add(e);
			Debug.LogException(e);
		}

		internal static MethodInfo FindMethod(Type t, string name, object arg)
		{
			string key = t.FullName + ":" + name + ":" + (arg == null ? "-" : arg.GetType().FullName);
			MethodInfo found;
			if (methodCache.TryGetValue(key, out found)) return found;
			for (Type k = t; k != null && k != typeof(MonoBehaviour) && k != typeof(object); k = k.BaseType)
			{
				MethodInfo[] ms = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1).ToArray();
				MethodInfo one = ms.FirstOrDefault(x => x.GetParameters().Length == 1 && (arg == null ? !x.GetParameters()[0].ParameterType.IsValueType : x.GetParameters()[0].ParameterType.IsInstanceOfType(arg)));
				MethodInfo none = ms.FirstOrDefault(x => x.GetParameters().Length == 0);
				found = arg != null ? one ?? none : none ?? one;
				if (found != null) break;
			}
			methodCache[key] = found;
			return found;
		}

		// ---------------------------------------------------------------- coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine c = new Coroutine(owner, routine, methodName);
			c.startFrame = Time.frameCount;
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		static void Advance(Coroutine c)
		{
			try
			{
				if (!c.routine.MoveNext()) { Finish(c); return; }
			}
			catch (Exception e) { Finish(c); Report(e); return; }
			object y = c.routine.Current;
			c.waitingFor = y;
			if (y is WaitForSeconds) c.resumeAt = Time.time + ((WaitForSeconds)y).seconds;
			else if (y is IEnumerator) c.waitingFor = StartCoroutine(c.owner, (IEnumerator)y, null);
		}

		static void Finish(Coroutine c)
		{
			c.done = true;
			coroutines.Remove(c);
		}

		static void StepCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done) continue;
				if (c.owner.destroyed || !c.owner.go.active) { Finish(c); continue; }
				object w = c.waitingFor;
				bool ready;
				if (w is WaitForEndOfFrame) ready = endOfFrame;
				else if (endOfFrame) ready = false;
				else if (w is WaitForSeconds) ready = Time.time >= c.resumeAt;
				else if (w is Coroutine) ready = ((Coroutine)w).done;
				else if (w is WWW) ready = ((WWW)w).isDone;
				else ready = c.startFrame != Time.frameCount || w is WaitForFixedUpdate;
				if (ready) Advance(c);
			}
		}

		internal static void StopCoroutines(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (c.owner == (object)owner && (methodName == null || c.methodName == methodName)) Finish(c);
		}

		// ---------------------------------------------------------------- destroy and clone

		/// <summary>
		/// Makes a built object (with its children) a prefab asset: out of the scene (no messages, no physics, not
		/// found), held by no parent, its active flags its own; Instantiate copies it into the scene as it is.
		/// </summary>
		public static void MakePrefab(GameObject go)
		{
			go.transform.SetParent(null, true);
			foreach (GameObject o in go.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject))
			{
				objects.Remove(o);
				loadingObjects.Remove(o);
				foreach (Component c in o.components) if (c is MonoBehaviour) behaviours.Remove((MonoBehaviour)c);
			}
		}

		internal static void QueueDestroy(Object o, float t) { destroyQueue.Add(new KeyValuePair<Object, float>(o, Time.time + t)); }

		internal static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			GameObject go = o as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToArray()) if (!(c is Transform)) DestroyNow(c);
				go.transform.SetParentRaw(null);
				go.transform.destroyed = true;
				go.destroyed = true;
				objects.Remove(go);
				return;
			}
			Component comp = o as Component;
			if (comp != null)
			{
				if (comp is Transform) { DestroyNow(comp.go); return; }
				MonoBehaviour b = comp as MonoBehaviour;
				if (b != null)
				{
					StopCoroutines(b, null);
					if (b.enableSent) { b.enableSent = false; Call(b, "OnDisable", null, true); }
					if (b.awoken) Call(b, "OnDestroy", null, true);
					behaviours.Remove(b);
				}
				comp.destroyed = true;
				comp.go.components.Remove(comp);
				return;
			}
			o.destroyed = true;
		}

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject root = original as GameObject ?? (original as Component)?.go;
			if (root == null) { Object copy = original.CloneShallow(); copy.NewId(); copy.name = original.name + "(Clone)"; return copy; }

			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<GameObject> created = new List<GameObject>();
			GameObject rootCopy = CloneTree(root, null, map, created);
			rootCopy.name = root.name + "(Clone)";
			foreach (GameObject go in created)
				foreach (Component c in go.components) Remap(c, map);
			rootCopy.transform.position = position ?? root.transform.position;
			rootCopy.transform.rotation = rotation ?? root.transform.rotation;
			rootCopy.transform.localScale = root.transform.localScale;
			foreach (GameObject go in created) { Register(go); foreach (Component c in go.components) if (c is MonoBehaviour) behaviours.Add((MonoBehaviour)c); }
			if (loading == 0) foreach (GameObject go in created) if (go.active) Activate(go);
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map, List<GameObject> created)
		{
			GameObject copy = (GameObject)src.CloneShallow();
			copy.NewId();
			copy.components = new List<Component>();
			copy.keepOnLoad = false;
			map[src] = copy;
			created.Add(copy);
			foreach (Component c in src.components)
			{
				if (c.destroyed) continue;
				Component cc = (Component)c.CloneShallow();
				cc.NewId();
				cc.go = copy;
				if (cc is MonoBehaviour) { MonoBehaviour b = (MonoBehaviour)cc; b.awoken = b.started = b.enableSent = false; }
				if (cc is Transform) ((Transform)cc).ResetHierarchy();
				copy.components.Add(cc);
				map[c] = cc;
			}
			copy.transform.SetParentRaw(parent);
			foreach (Transform child in src.transform.children) CloneTree(child.gameObject, copy.transform, map, created);
			return copy;
		}

		static void Remap(Component c, Dictionary<object, object> map)
		{
			if (c is Transform) return;
			for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
			{
				if (t.Assembly == typeof(Engine).Assembly && !t.IsSubclassOf(typeof(Component))) break;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsLiteral) continue;
					object v = f.GetValue(c);
					if (v == null) continue;
					object mapped;
					if (v is Object && map.TryGetValue(v, out mapped)) f.SetValue(c, mapped);
					else if (v is Array && f.FieldType.IsArray)
					{
						Array a = (Array)((Array)v).Clone();
						for (int i = 0; i < a.Length; i++) { object e = a.GetValue(i); if (e is Object && map.TryGetValue(e, out mapped)) a.SetValue(mapped, i); }
						f.SetValue(c, a);
					}
					else if (v is IList && f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
					{
						IList l = (IList)Activator.CreateInstance(f.FieldType);
						foreach (object e in (IList)v) l.Add(e is Object && map.TryGetValue(e, out mapped) ? mapped : e);
						f.SetValue(c, l);
					}
				}
			}
		}

		// ---------------------------------------------------------------- levels

		internal static void RequestLevel(object level, bool additive) { pendingLevel = level; pendingAdditive = additive; }

		/// <summary>Loads a level now (the host's start, or the end of a frame after Application.LoadLevel).</summary>
		public static void LoadLevelNow(object level, bool additive)
		{
			int index = level is int ? (int)level : Array.IndexOf(SceneNames, (string)level);
			string name = level is string ? (string)level : index >= 0 && index < SceneNames.Length ? SceneNames[index] : "Level" + index;
			if (index < 0 && !(level is string)) { Debug.LogError("Level " + level + " is not in the build"); return; }
			if (!additive)
			{
				foreach (GameObject go in objects.ToArray())
					if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
				Application.loadedLevel = index;
				Application.loadedLevelName = name;
			}
			Load(() => { if (BuildScene != null) BuildScene(index, name); });
			foreach (MonoBehaviour b in Live()) if (Runs(b)) Call(b, "OnLevelWasLoaded", index, false);
		}
	}
}
