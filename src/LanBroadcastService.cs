using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;

/// <summary>
/// Finds wifi hosts without typing an address: a host announces strToSend ("name~maxLevel~version") by UDP a few
/// times a second; a searcher listens and calls back with the sender's address and the message, on the main thread,
/// for each announcement heard. The address announced to is a setting (loopback on this machine).
/// </summary>
public class LanBroadcastService : MonoBehaviour
{
	public static string BroadcastAddress = "127.0.0.1";

	public int broadcastPort = 25001;
	// Well under the 0.9 s after which a searcher forgets a host.
	public float announceInterval = 0.3f;
	public string strToSend = string.Empty;

	UdpClient udpClient;

	public void StartAnnounceBroadCasting()
	{
		StopBroadCasting();
		udpClient = new UdpClient();
		StartCoroutine(Announce());
	}

	public void StartSearchBroadCasting(Action<string, string> onHostFound)
	{
		StopBroadCasting();
		udpClient = new UdpClient(new IPEndPoint(IPAddress.Parse(BroadcastAddress), broadcastPort));
		StartCoroutine(Search(onHostFound));
	}

	public void StopBroadCasting()
	{
		StopAllCoroutines();
		if (udpClient != null)
		{
			udpClient.Close();
			udpClient = null;
		}
	}

	IEnumerator Announce()
	{
		while (true)
		{
			byte[] data = Encoding.UTF8.GetBytes(strToSend);
			udpClient.Send(data, data.Length, BroadcastAddress, broadcastPort);
			yield return new WaitForSeconds(announceInterval);
		}
	}

	IEnumerator Search(Action<string, string> onHostFound)
	{
		while (true)
		{
			while (udpClient.Available > 0)
			{
				IPEndPoint sender = null;
				byte[] data = udpClient.Receive(ref sender);
				onHostFound(sender.Address.ToString(), Encoding.UTF8.GetString(data));
			}
			yield return null;
		}
	}
}
