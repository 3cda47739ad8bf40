// A peer of the game played by a test over loopback: lines of tab-separated, escaped fields, as the
// engine's network stand-in and the GameCenter stand-in carry them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

class LoopbackPeer : IDisposable
{
	readonly TcpClient tcp;
	readonly StreamWriter writer;
	readonly List<string[]> lines = new List<string[]>();

	public LoopbackPeer(TcpClient tcp)
	{
		this.tcp = tcp;
		writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true, NewLine = "\n" };
		StreamReader reader = new StreamReader(tcp.GetStream());
		new Thread(() =>
		{
			try { string l; while ((l = reader.ReadLine()) != null) lock (lines) lines.Add(l.Split('\t').Select(Uri.UnescapeDataString).ToArray()); }
			catch (IOException) { }
			catch (ObjectDisposedException) { }
		}) { IsBackground = true }.Start();
	}

	public static LoopbackPeer Connect(int port) { return new LoopbackPeer(new TcpClient("127.0.0.1", port)); }

	/// <summary>The other device of a GameCenter link: the game's GameCenter stand-in joins it on a free loopback port.</summary>
	public static LoopbackPeer GameCenterLink()
	{
		TcpListener other = new TcpListener(IPAddress.Loopback, 0);
		other.Start();
		GameCenterMultiplayerBinding.Join(((IPEndPoint)other.LocalEndpoint).Port);
		try { return new LoopbackPeer(other.AcceptTcpClient()); }
		finally { other.Stop(); }
	}

	public void Send(params string[] fields) { writer.WriteLine(string.Join("\t", fields.Select(Uri.EscapeDataString))); }
	/// <summary>A GameCenter message to the target's method, as TestGCWithRPC unpacks it.</summary>
	public void SendGC(string target, string method, string data) { Send("D", "TestGCWithRPC", "ReceiveMessageFromPeer", target + "\n" + method + "\n" + data); }
	public string[] Find(Func<string[], bool> match) { lock (lines) return lines.FirstOrDefault(match); }
	public bool Any(Func<string[], bool> match) { lock (lines) return lines.Any(match); }
	public int Count(string rpc) { lock (lines) return lines.Count(f => f.Length > 4 && f[4] == rpc); }
	public bool Empty { get { lock (lines) return lines.Count == 0; } }
	/// <summary>The GameCenter message (target, method, data) for method, as TestGCWithRPC packs it.</summary>
	public string[] Message(string method) { return Find(f => f[0] == "D" && f[3].Split('\n')[1] == method)?[3].Split('\n'); }

	/// <summary>The mode's messages (method, data) in order, from GameCenter or local network lines.</summary>
	public List<string[]> Messages()
	{
		lock (lines) return lines.Select(f => f[0] == "D" ? f[3].Split('\n').Skip(1).ToArray()
			: f[0] == "R" && f[4] == "MessageRPC" ? new[] { f[5].Substring(1), f[6].Substring(1) } : null).Where(m => m != null).ToList();
	}

	public void Dispose() { tcp.Close(); }
}
