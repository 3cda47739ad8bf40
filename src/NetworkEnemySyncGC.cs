using System.Text;
using UnityEngine;

/// <summary>
/// Online (GameCenter) modes: the side that hosts the match ("OnlineMultiplayerServer") sends its enemy's pool
/// slot and position a few times a second as "type,poolIndex,x,y,z" to the peer's
/// GamePlayController.UpdateEnemyVariablesGC; the mode there hands the bytes to ApplyEnemyVariables.
/// </summary>
public class NetworkEnemySyncGC : MonoBehaviour
{
	public float sendInterval = 0.1f;

	EnemyModel enemy;
	float sendTimer;

	void Awake()
	{
		enemy = GetComponent<EnemyModel>();
	}

	void Update()
	{
		if (!GamePlayController.Exists() || !(GamePlayController.Handler is MultiPlayerGC) || !PrefsWriter.GetValue<bool>("OnlineMultiplayerServer", true))
			return;

		sendTimer -= Time.deltaTime;
		if (sendTimer > 0)
			return;
		sendTimer = sendInterval;
		Vector3 position = enemy.XForm.position;
		TestGCWithRPC.Instance.SendMessageToAllPeersWithString("GamePlayController", "UpdateEnemyVariablesGC",
			StringUtils.GetCommaSeparatedParams(new object[] { enemy.EnemyType(), enemy.PoolIndex, position.x, position.y, position.z }), false);
	}

	/// <summary>Puts the enemy in the pool slot named by the message where the sender has it.</summary>
	public static void ApplyEnemyVariables(byte[] bytes)
	{
		string[] data = StringUtils.GetStringParamsFromString(Encoding.UTF8.GetString(bytes));
		EnemyModel enemy = Instantiator.Instance.enemyPools[int.Parse(data[0])][int.Parse(data[1])];
		enemy.XForm.position = new Vector3(float.Parse(data[2]), float.Parse(data[3]), float.Parse(data[4]));
	}
}
