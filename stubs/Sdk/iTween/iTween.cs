// Stand-in for iTween (the tweening library): MoveTo, MoveBy, ScaleTo, RotateTo, PunchScale and
// PunchRotation with Hash arguments (and the two overloads PopUpSystem calls). Each tween is a component on
// its target that waits its delay, then moves, scales or rotates it over its time with its easing, on the
// frame loop's scaled time or, with ignoretimescale, real time; at the end it sends oncomplete
// (to oncompletetarget, else the target) and removes itself. Stop and StopByName end tweens early.
// Keys read: position/scale/rotation/amount, x/y/z, time, delay, easetype, looptype, islocal,
// ignoretimescale, oncomplete, oncompletetarget, oncompleteparams, name.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	string kind, tweenName;
	Hashtable args;
	float time, delay, elapsed;
	bool started, backwards;
	Vector3 from, to;

	public static Hashtable Hash(params object[] pairs)
	{
		Hashtable h = new Hashtable();
		for (int i = 0; i + 1 < pairs.Length; i += 2) h[pairs[i]] = pairs[i + 1];
		return h;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, "MoveTo", args); }
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, "MoveBy", args); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, "ScaleTo", args); }
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, "RotateTo", args); }
	public static void PunchScale(GameObject target, Hashtable args) { Launch(target, "PunchScale", args); }
	public static void PunchRotation(GameObject target, Hashtable args) { Launch(target, "PunchRotation", args); }

	public static void ScaleTo(GameObject target, Vector3 scale, float time, bool ignoreTimeScale, GameObject onCompleteTarget, string onComplete)
	{
		ScaleTo(target, Hash("scale", scale, "time", time, "ignoretimescale", ignoreTimeScale, "oncompletetarget", onCompleteTarget, "oncomplete", onComplete));
	}

	public static void MoveTo(GameObject target, Vector3 position, float time, float delay, bool isLocal, bool ignoreTimeScale)
	{
		MoveTo(target, Hash("position", position, "time", time, "delay", delay, "islocal", isLocal, "ignoretimescale", ignoreTimeScale));
	}

	/// <summary>Stops every tween in the scene.</summary>
	public static void Stop()
	{
		foreach (iTween t in FindObjectsOfType(typeof(iTween))) t.End();
	}

	public static void StopByName(GameObject target, string name)
	{
		foreach (iTween t in target.GetComponents<iTween>()) if (t.tweenName == name) t.End();
	}

	static void Launch(GameObject target, string kind, Hashtable args)
	{
		iTween t = target.AddComponent<iTween>();
		t.kind = kind;
		t.args = args;
		t.tweenName = args["name"] as string;
		t.time = Number(args, "time", 1);
		t.delay = Number(args, "delay", 0);
	}

	static float Number(Hashtable args, string key, float otherwise) { return args.ContainsKey(key) ? Convert.ToSingle(args[key]) : otherwise; }
	bool Flag(string key) { return args.ContainsKey(key) && (bool)args[key]; }
	string Word(string key, string otherwise) { return args.ContainsKey(key) ? args[key].ToString() : otherwise; }

	void End()
	{
		enabled = false;
		Destroy(this);
	}

	void Update()
	{
		float dt = Flag("ignoretimescale") ? Time.unscaledDeltaTime : Time.deltaTime;
		if (delay > 0)
		{
			delay -= dt;
			return;
		}
		if (!started) Begin();
		elapsed += dt;
		float t = time > 0 ? Mathf.Clamp01(elapsed / time) : 1;
		Apply(backwards ? 1 - t : t);
		if (t < 1) return;
		string loop = Word("looptype", "none");
		if (loop != "none")
		{
			elapsed = 0;
			if (loop == "pingPong") backwards = !backwards;
			return;
		}
		End();
		string message = args["oncomplete"] as string;
		if (message == null) return;
		GameObject receiver = args["oncompletetarget"] as GameObject;
		(receiver ? receiver : gameObject).SendMessage(message, args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>Takes the start values when the delay is over; a newer tween of the same kind on the target replaces an older one.</summary>
	void Begin()
	{
		started = true;
		foreach (iTween other in GetComponents<iTween>()) if (other != this && other.kind == kind && other.started) other.End();
		Transform tf = transform;
		bool local = Flag("islocal");
		switch (kind)
		{
			case "MoveTo": from = local ? tf.localPosition : tf.position; to = Goal("position", from); break;
			case "MoveBy": from = local ? tf.localPosition : tf.position; to = from + Goal("amount", Vector3.zero); break;
			case "ScaleTo": from = tf.localScale; to = Goal("scale", from); break;
			case "RotateTo":
				from = local ? tf.localEulerAngles : tf.eulerAngles;
				to = Goal("rotation", from);
				// the short way round on each axis
				to = from + new Vector3(Turn(to.x - from.x), Turn(to.y - from.y), Turn(to.z - from.z));
				break;
			case "PunchScale": from = tf.localScale; to = Goal("amount", Vector3.zero); break;
			case "PunchRotation": from = tf.localEulerAngles; to = Goal("amount", Vector3.zero); break;
		}
	}

	/// <summary>The vector under key (a Transform gives its own), with x, y, z given alone overriding its parts.</summary>
	Vector3 Goal(string key, Vector3 otherwise)
	{
		object v = args[key];
		Transform tf = v as Transform;
		Vector3 goal = tf ? (key == "scale" ? tf.localScale : key == "rotation" ? tf.eulerAngles : tf.position) : v is Vector3 ? (Vector3)v : otherwise;
		goal.x = Number(args, "x", goal.x);
		goal.y = Number(args, "y", goal.y);
		goal.z = Number(args, "z", goal.z);
		return goal;
	}

	static float Turn(float degrees) { return ((degrees % 360 + 540) % 360) - 180; }

	void Apply(float t)
	{
		Transform tf = transform;
		bool local = Flag("islocal");
		if (kind.StartsWith("Punch"))
		{
			// a shake that dies away and ends where it began
			Vector3 v = from + to * (Mathf.Sin(t * Mathf.PI * 6) * (1 - t));
			if (kind == "PunchScale") tf.localScale = v; else tf.localEulerAngles = v;
			return;
		}
		Vector3 now = from + (to - from) * Ease(Word("easetype", "easeOutExpo"), t);
		if (kind == "ScaleTo") tf.localScale = now;
		else if (kind == "RotateTo") { if (local) tf.localEulerAngles = now; else tf.eulerAngles = now; }
		else if (local) tf.localPosition = now;
		else tf.position = now;
	}

	/// <summary>The eased share of the way at t (0..1), by the easing's name.</summary>
	static float Ease(string name, float t)
	{
		switch (name)
		{
			case "easeOutExpo": return t >= 1 ? 1 : 1 - Mathf.Pow(2, -10 * t);
			case "easeOutQuint": return 1 - Mathf.Pow(1 - t, 5);
			case "easeInElastic": return t <= 0 || t >= 1 ? t : -Mathf.Pow(2, 10 * (t - 1)) * Mathf.Sin((t - 1.075f) * 2 * Mathf.PI / 0.3f);
			case "spring": return 1 - Mathf.Cos(t * Mathf.PI * 2.5f) * (1 - t) * (1 - t);
			default: return t;
		}
	}
}
