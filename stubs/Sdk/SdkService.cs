// Shared by the SDK stand-ins: the SDK's service object on the engine's scene (found, or created on first use,
// and kept across level loads, as the plugins' manager objects are), which answers its callers on a later
// frame, as the plugins' native sides answer by message.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SdkService<T> : MonoBehaviour where T : SdkService<T>
{
	static T instance;
	readonly Queue<Action> answers = new Queue<Action>();

	public static T Instance
	{
		get
		{
			if (!instance)
			{
				instance = (T)FindObjectOfType(typeof(T));
				if (!instance)
				{
					GameObject go = new GameObject(typeof(T).Name);
					DontDestroyOnLoad(go);
					instance = go.AddComponent<T>();
				}
			}
			return instance;
		}
	}

	/// <summary>The service object if one is up (none after a fresh start), without creating it.</summary>
	protected static T Live { get { return instance ? instance : null; } }

	/// <summary>Runs the answer on the next frame.</summary>
	protected static void Answer(Action answer) { Instance.answers.Enqueue(answer); }

	void Update()
	{
		while (answers.Count > 0) answers.Dequeue()();
	}
}
