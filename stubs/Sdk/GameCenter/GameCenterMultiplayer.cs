// Stand-in for the Prime31 GameCenter plugin's multiplayer (GameCenterMultiplayerBinding, GameCenterMultiplayerManager:
// Game Kit matches). There is no Apple service: a match can be made only between two game instances the host links
// (the start when told, or a test): Listen(port) on one, Join(port) on the other, TCP on loopback (Address). When the
// signed-in players ask the matchmaker for the same player group, or one asks while the other is not asking (it is
// invited and accepts), both hear matchmakerFoundMatch and playerConnected; a matchmaker that closes without a match (no
// signed-in player) is heard as matchmakerWasCancelled, a frame later. In a match, sendMessageToAllPeers reaches
// the script method on the other instance's object of that name, on its main thread, as the plugin's native side does.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

public static class GameCenterMultiplayerManager
{
	public static event Action matchmakerWasCancelled;
	public static event Action<int> matchmakerFoundMatch;
	public static event Action inviteRequestWasReceived;
	public static event Action<string> playerConnected;
	public static event Action<string> playerDisconnected;

	internal static void Found(string peer)
	{
		if (matchmakerFoundMatch != null) matchmakerFoundMatch(1);
		if (playerConnected != null) playerConnected(peer);
	}
	internal static void Cancelled() { if (matchmakerWasCancelled != null) matchmakerWasCancelled(); }
	internal static void Invited() { if (inviteRequestWasReceived != null) inviteRequestWasReceived(); }
	internal static void Left(string peer) { if (playerDisconnected != null) playerDisconnected(peer); }
}

public static class GameCenterMultiplayerBinding
{
	/// <summary>The address the two instances meet on (loopback).</summary>
	public static string Address = "127.0.0.1";

	static TcpListener listener;
	static TcpClient tcp;
	static StreamWriter writer;
	static volatile int link;
	static int wanted = -1, peerWanted = -1;
	static string peerAlias;
	static bool matched;

	/// <summary>The host: this instance waits for the other to Join on port.</summary>
	public static void Listen(int port)
	{
		Unlink();
		GameCenterManager.Wake();
		listener = new TcpListener(IPAddress.Parse(Address), port);
		listener.Start();
		TcpListener l = listener;
		int s = link;
		Background(() => Open(l.AcceptTcpClient(), s));
	}

	/// <summary>The host: this instance links to the one listening on port, trying again until it listens.</summary>
	public static void Join(int port)
	{
		Unlink();
		GameCenterManager.Wake();
		int s = link;
		Background(() =>
		{
			while (s == link)
			{
				TcpClient t;
				try { t = new TcpClient(Address, port); }
				catch (SocketException) { Thread.Sleep(200); continue; }
				Open(t, s);
				return;
			}
		});
	}

	/// <summary>The host: drops the link and any match.</summary>
	public static void Unlink()
	{
		link++;
		if (listener != null) listener.Stop();
		if (tcp != null) tcp.Close();
		listener = null; tcp = null; writer = null;
		wanted = peerWanted = -1;
		matched = false;
	}

	public static void showMatchmakerWithFilters(int minPlayers, int maxPlayers, uint playerGroup, uint playerAttributes)
	{
		if (!GameCenterBinding.IsAuthenticated)
		{
			Debug.Log("GameCenter: the matchmaker needs a signed-in player");
			GameCenterManager.Wake();
			GameCenterManager.Post(GameCenterMultiplayerManager.Cancelled);
			return;
		}
		wanted = (int)playerGroup;
		Send("M", wanted.ToString(), GameCenterBinding.playerAlias());
		TryMatch();
	}

	public static void cancelProgrammaticMatchRequest()
	{
		if (wanted < 0) return;
		wanted = -1;
		Send("X");
	}

	public static void sendMessageToAllPeers(string gameObjectName, string methodName, string param, bool reliably)
	{
		if (matched) Send("D", gameObjectName, methodName, param);
		else Debug.Log("GameCenter: not in a match, " + methodName + " is not sent");
	}

	static void TryMatch()
	{
		if (peerWanted < 0 || !GameCenterBinding.IsAuthenticated) return;
		if (wanted < 0)
		{
			// Asked while not asking: the invitation comes in and the player accepts it.
			wanted = peerWanted;
			Send("M", wanted.ToString(), GameCenterBinding.playerAlias());
			GameCenterMultiplayerManager.Invited();
		}
		if (wanted != peerWanted) return;
		wanted = peerWanted = -1;
		matched = true;
		GameCenterMultiplayerManager.Found(peerAlias);
	}

	/// <summary>Main thread: M group alias (a matchmaker request), X (request cancelled), D object method param.</summary>
	static void Receive(string[] f)
	{
		if (f[0] == "M") { peerWanted = int.Parse(f[1]); peerAlias = f[2]; TryMatch(); }
		else if (f[0] == "X") peerWanted = -1;
		else if (f[0] == "D")
		{
			GameObject go = GameObject.Find(f[1]);
			if (go) go.SendMessage(f[2], f[3]);
			else Debug.LogError("GameCenter: SendMessage: object " + f[1] + " not found");
		}
	}

	static void Send(params string[] fields)
	{
		if (writer == null) return;
		try { writer.WriteLine(string.Join("\t", fields.Select(x => Uri.EscapeDataString(x ?? "")))); }
		catch (IOException) { }
	}

	static void Open(TcpClient t, int s)
	{
		t.NoDelay = true;
		StreamReader reader = new StreamReader(t.GetStream());
		GameCenterManager.Post(() =>
		{
			if (s != link) { t.Close(); return; }
			tcp = t;
			writer = new StreamWriter(t.GetStream()) { AutoFlush = true, NewLine = "\n" };
			if (wanted >= 0) Send("M", wanted.ToString(), GameCenterBinding.playerAlias());
		});
		try
		{
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				string[] f = line.Split('\t').Select(Uri.UnescapeDataString).ToArray();
				GameCenterManager.Post(() => { if (s == link) Receive(f); });
			}
		}
		catch (IOException) { }
		catch (ObjectDisposedException) { }
		GameCenterManager.Post(() =>
		{
			if (s != link) return;
			bool was = matched;
			Unlink();
			if (was) GameCenterMultiplayerManager.Left(peerAlias);
		});
	}

	static void Background(ThreadStart work)
	{
		new Thread(() => { try { work(); } catch (Exception) { } }) { IsBackground = true }.Start();
	}
}
