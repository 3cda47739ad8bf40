using UnityEngine;

/// <summary>
/// Wifi modes: keeps an enemy where the server has it. Once Instantiator has given the enemy's NetworkView its
/// view ID, the server sends the enemy's position and rotation to the clients a few times a second.
/// </summary>
public class NetworkEnemySync : MonoBehaviour
{
	public float sendInterval = 0.1f;

	Transform xForm;
	NetworkView nView;
	float sendTimer;

	void Awake()
	{
		xForm = transform;
		nView = networkView;
	}

	void Update()
	{
		if (!Network.isServer || nView == null || nView.viewID == NetworkViewID.unassigned)
			return;

		sendTimer -= Time.deltaTime;
		if (sendTimer > 0)
			return;
		sendTimer = sendInterval;
		nView.RPC("SyncEnemyRPC", RPCMode.Others, xForm.position, xForm.eulerAngles);
	}

	[RPC]
	void SyncEnemyRPC(Vector3 position, Vector3 rotation)
	{
		xForm.position = position;
		xForm.eulerAngles = rotation;
	}
}
