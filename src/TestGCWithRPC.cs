using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// Online (GameCenter) messages between the two players of a match. SendMessageToAllPeersWithString makes the
/// peer call the public method of that name: on the object named target, or on the first script of its scene
/// that has one. The method takes the data as a string, as UTF-8 bytes (GamePlayController's static ...GC
/// receivers), or nothing. Kept across levels; the receiving side must have one too (scenes hold one).
/// </summary>
public class TestGCWithRPC : MonoBehaviour
{
	static TestGCWithRPC instance;

	public static TestGCWithRPC Instance
	{
		get
		{
			if (instance == null)
			{
				instance = (TestGCWithRPC)FindObjectOfType(typeof(TestGCWithRPC));
				if (instance == null)
					instance = new GameObject("TestGCWithRPC").AddComponent<TestGCWithRPC>();
			}
			return instance;
		}
	}

	void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void SendMessageToAllPeersWithString(string method, string data, bool reliable = true)
	{
		SendMessageToAllPeersWithString(string.Empty, method, data, reliable);
	}

	public void SendMessageToAllPeersWithString(string target, string method, string data, bool reliable)
	{
		GameCenterMultiplayerBinding.sendMessageToAllPeers(gameObject.name, "ReceiveMessageFromPeer", target + "\n" + method + "\n" + data, reliable);
	}

	void ReceiveMessageFromPeer(string message)
	{
		string[] parts = message.Split(new char[] { '\n' }, 3);
		Object[] scripts;
		if (parts[0].Length > 0)
		{
			GameObject targetObject = GameObject.Find(parts[0]);
			scripts = targetObject ? targetObject.GetComponents<MonoBehaviour>() : new MonoBehaviour[0];
		}
		else
			scripts = FindObjectsOfType(typeof(MonoBehaviour));

		foreach (MonoBehaviour script in scripts)
		{
			MethodInfo method = script.GetType().GetMethod(parts[1], BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
			if (method == null)
				continue;
			ParameterInfo[] ps = method.GetParameters();
			object[] args = ps.Length == 0 ? null : new object[] { ps[0].ParameterType == typeof(byte[]) ? (object)Encoding.UTF8.GetBytes(parts[2]) : parts[2] };
			method.Invoke(script, args);
			return;
		}
		DebugMuffin.LogError("TestGCWithRPC: nothing receives " + parts[1] + " on '" + parts[0] + "'");
	}
}
