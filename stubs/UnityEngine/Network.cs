// Stand-in for the Unity engine: legacy networking (Network, NetworkView RPCs). No Unity transport: the host and
// its clients are processes on this machine linked by TCP on loopback (Network.LocalAddress, whatever address the
// scripts name). Each message is one text line; a background thread reads them and the frame loop delivers them:
// connection messages to every script, RPCs to the [RPC] method on the view with the same NetworkViewID (or, while
// unassigned, on the object with the same name path). Arguments: int, float, string, bool, Vector3, NetworkViewID,
// NetworkPlayer. A client's RPC to others or to another client goes through the server, as in Unity.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public enum RPCMode { Server = 0, Others = 1, OthersBuffered = 5, All = 2, AllBuffered = 6 }
	public enum NetworkPeerType { Disconnected, Server, Client, Connecting }
	public enum NetworkDisconnection { LostConnection = 20, Disconnected = 19 }
	public enum NetworkConnectionError { NoError = 0, ConnectionFailed = 15, CreateSocketOrThreadFailure = -1 }

	/// <summary>A peer: the server is 0, clients are numbered from 1 as they connect.</summary>
	public struct NetworkPlayer
	{
		internal int id;
		public string ipAddress { get { return Network.LocalAddress; } }
		public static bool operator ==(NetworkPlayer a, NetworkPlayer b) { return a.id == b.id; }
		public static bool operator !=(NetworkPlayer a, NetworkPlayer b) { return a.id != b.id; }
		public override bool Equals(object o) { return o is NetworkPlayer && ((NetworkPlayer)o).id == id; }
		public override int GetHashCode() { return id; }
		public override string ToString() { return id.ToString(); }
	}

	public struct NetworkViewID
	{
		internal int id;
		public static NetworkViewID unassigned { get { return new NetworkViewID(); } }
		public static bool operator ==(NetworkViewID a, NetworkViewID b) { return a.id == b.id; }
		public static bool operator !=(NetworkViewID a, NetworkViewID b) { return a.id != b.id; }
		public override bool Equals(object o) { return o is NetworkViewID && ((NetworkViewID)o).id == id; }
		public override int GetHashCode() { return id; }
		public override string ToString() { return "ViewID " + id; }
	}

	public struct NetworkMessageInfo
	{
		public NetworkPlayer sender;
		public NetworkView networkView;
	}

	public class NetworkView : Behaviour
	{
		public NetworkViewID viewID;
		public int group;

		public void RPC(string name, RPCMode mode, params object[] args)
		{
			if (mode == RPCMode.All || mode == RPCMode.AllBuffered || (mode == RPCMode.Server && Network.isServer)) Invoke(name, args, Network.player);
			if (mode != RPCMode.Server || !Network.isServer) Network.Send(this, name, args, mode == RPCMode.Server ? 0 : -1);
		}
		public void RPC(string name, NetworkPlayer target, params object[] args)
		{
			if (target == Network.player) Invoke(name, args, target);
			else Network.Send(this, name, args, target.id);
		}

		/// <summary>The view's key on the wire: its NetworkViewID, or while unassigned its object's name path.</summary>
		internal string Key()
		{
			if (viewID.id != 0) return "#" + viewID.id;
			string path = go.name;
			for (Transform t = transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
			return path;
		}

		/// <summary>Calls the [RPC] method on this view's object.</summary>
		internal void Invoke(string name, object[] args, NetworkPlayer sender)
		{
			foreach (Component c in gameObject.components.ToArray())
			{
				if (!(c is MonoBehaviour)) continue;
				for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == name && x.GetCustomAttributes(typeof(RPC), true).Length > 0);
					if (m == null) continue;
					ParameterInfo[] ps = m.GetParameters();
					object[] call = new object[ps.Length];
					for (int i = 0; i < ps.Length; i++)
						call[i] = i < args.Length ? args[i] : ps[i].ParameterType == typeof(NetworkMessageInfo) ? new NetworkMessageInfo { sender = sender, networkView = this } : null;
					try { m.Invoke(c, call); }
					catch (TargetInvocationException e) { Engine.Report(e.InnerException ?? e); }
					catch (ArgumentException e) { Engine.Report(e); }
					return;
				}
			}
			Debug.LogError("RPC call failed because the function '" + name + "' does not exist in any script attached to " + gameObject.name);
		}
	}

	public static class Network
	{
		/// <summary>The address every server listens on and every client connects to (loopback here).</summary>
		public static string LocalAddress = "127.0.0.1";
		public static NetworkPeerType peerType { get; private set; }
		public static bool isServer { get { return peerType == NetworkPeerType.Server; } }
		public static NetworkPlayer player { get { return new NetworkPlayer { id = playerId }; } }
		/// <summary>The server's clients; a client's one connection is the server.</summary>
		public static NetworkPlayer[] connections { get { return links.Select(l => l.player).ToArray(); } }

		class Link
		{
			public NetworkPlayer player;
			public TcpClient tcp;
			public StreamReader reader;
			public StreamWriter writer;
			public Link(TcpClient tcp, int id)
			{
				this.tcp = tcp;
				tcp.NoDelay = true;
				reader = new StreamReader(tcp.GetStream());
				writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true, NewLine = "\n" };
				player.id = id;
			}
			/// <summary>One line of tab-separated, escaped fields. A broken link is reported by its reader.</summary>
			public void Send(IEnumerable<string> fields)
			{
				try { lock (this) writer.WriteLine(string.Join("\t", fields.Select(Uri.EscapeDataString))); }
				catch (Exception) { }
			}
		}

		static readonly List<Link> links = new List<Link>();
		static readonly ConcurrentQueue<KeyValuePair<int, Action>> inbox = new ConcurrentQueue<KeyValuePair<int, Action>>();
		static TcpListener listener;
		static int session, playerId, nextPlayerId, nextViewId = 1;

		static Network() { Engine.BeforeUpdate += Pump; }

		public static void InitializeSecurity() { }
		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
		{
			try
			{
				listener = new TcpListener(IPAddress.Parse(LocalAddress), listenPort);
				// a port the last run closed a moment ago is free again, as the engine's own sockets allow
				listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
				listener.Start();
			}
			catch (SocketException e)
			{
				Debug.LogError("Failed to initialize network interface. Is the listen port already in use? " + e.Message);
				return NetworkConnectionError.CreateSocketOrThreadFailure;
			}
			peerType = NetworkPeerType.Server;
			playerId = nextPlayerId = 0;
			int s = session;
			TcpListener l = listener;
			Post(s, () => SendToAll("OnServerInitialized", null));
			Background(() =>
			{
				while (true)
				{
					Link link = new Link(l.AcceptTcpClient(), Interlocked.Increment(ref nextPlayerId));
					link.Send(new[] { "H", link.player.id.ToString() });
					Post(s, () => { links.Add(link); SendToAll("OnPlayerConnected", link.player); });
					Background(() => Read(link, s));
				}
			});
			return NetworkConnectionError.NoError;
		}

		/// <summary>Connects to the server on this machine's port; the address the scripts give is not dialled.</summary>
		public static NetworkConnectionError Connect(string ip, int remotePort)
		{
			peerType = NetworkPeerType.Connecting;
			int s = session;
			Background(() =>
			{
				Link link;
				try { link = new Link(new TcpClient(LocalAddress, remotePort), 0); }
				catch (SocketException)
				{
					Post(s, () => { peerType = NetworkPeerType.Disconnected; SendToAll("OnFailedToConnect", NetworkConnectionError.ConnectionFailed); });
					return;
				}
				Post(s, () => links.Add(link));
				Read(link, s);
			});
			return NetworkConnectionError.NoError;
		}

		public static void Disconnect()
		{
			if (peerType == NetworkPeerType.Disconnected) return;
			Close();
			SendToAll("OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
		}

		public static NetworkViewID AllocateViewID() { return new NetworkViewID { id = nextViewId++ }; }
		// No RPC is buffered and no object is network-instantiated, so there is nothing to remove.
		public static void RemoveRPCs(NetworkPlayer p) { }
		public static void DestroyPlayerObjects(NetworkPlayer p) { }

		/// <summary>Sends an RPC to player <paramref name="to"/> (-1: every other peer); a client sends all through the server.</summary>
		internal static void Send(NetworkView view, string name, object[] args, int to)
		{
			string relay = isServer || to == 0 ? "" : to < 0 ? "O" : to.ToString();
			foreach (Link l in links)
				if (!isServer || to < 0 || l.player.id == to)
					l.Send(new[] { "R", relay, playerId.ToString(), view.Key(), name }.Concat(args.Select(Pack)));
		}

		static void Receive(Link link, string[] f)
		{
			if (f[0] == "H")
			{
				playerId = int.Parse(f[1]);
				peerType = NetworkPeerType.Client;
				SendToAll("OnConnectedToServer", null);
				return;
			}
			// R relay sender view name args: relay "" is for this peer, "O" for the server and the other clients, "n" for client n.
			int sender = int.Parse(f[2]);
			if (isServer && f[1] != "")
				foreach (Link l in links)
					if (l.player.id != sender && (f[1] == "O" || f[1] == l.player.id.ToString())) l.Send(f.Select((x, i) => i == 1 ? "" : x));
			if (f[1] != "" && f[1] != "O") return;
			object[] args = f.Skip(5).Select(Unpack).ToArray();
			NetworkView view = Engine.Objects.SelectMany(go => go.components.OfType<NetworkView>()).FirstOrDefault(v => !v.destroyed && v.Key() == f[3]);
			if (view != null) view.Invoke(f[4], args, new NetworkPlayer { id = sender });
			else Debug.LogWarning("Could't invoke RPC function '" + f[4] + "' because the networkView '" + f[3] + "' doesn't exist");
		}

		static void Read(Link link, int s)
		{
			NetworkDisconnection how = NetworkDisconnection.Disconnected;
			try
			{
				string line;
				while ((line = link.reader.ReadLine()) != null)
				{
					string[] f = line.Split('\t').Select(Uri.UnescapeDataString).ToArray();
					Post(s, () => Receive(link, f));
				}
			}
			catch (IOException) { how = NetworkDisconnection.LostConnection; }
			catch (ObjectDisposedException) { }
			Post(s, () => Lost(link, how));
		}

		static void Lost(Link link, NetworkDisconnection how)
		{
			if (isServer)
			{
				// The leaver is still among the connections while the scripts hear of it.
				SendToAll("OnPlayerDisconnected", link.player);
				links.Remove(link);
				return;
			}
			Close();
			SendToAll("OnDisconnectedFromServer", how);
		}

		static string Pack(object a)
		{
			CultureInfo inv = CultureInfo.InvariantCulture;
			if (a is int) return "i" + ((int)a).ToString(inv);
			if (a is float) return "f" + ((float)a).ToString("R", inv);
			if (a is bool) return (bool)a ? "b1" : "b0";
			if (a is string) return "s" + a;
			if (a is Vector3) { Vector3 v = (Vector3)a; return "v" + v.x.ToString("R", inv) + ";" + v.y.ToString("R", inv) + ";" + v.z.ToString("R", inv); }
			if (a is NetworkViewID) return "n" + ((NetworkViewID)a).id;
			if (a is NetworkPlayer) return "p" + ((NetworkPlayer)a).id;
			throw new ArgumentException("RPC argument of type " + (a == null ? "null" : a.GetType().Name) + " can't be sent");
		}

		static object Unpack(string s)
		{
			CultureInfo inv = CultureInfo.InvariantCulture;
			string v = s.Substring(1);
			switch (s[0])
			{
				case 'i': return int.Parse(v, inv);
				case 'f': return float.Parse(v, inv);
				case 'b': return v == "1";
				case 'v': float[] c = v.Split(';').Select(x => float.Parse(x, inv)).ToArray(); return new Vector3(c[0], c[1], c[2]);
				case 'n': return new NetworkViewID { id = int.Parse(v) };
				case 'p': return new NetworkPlayer { id = int.Parse(v) };
				default: return v;
			}
		}

		static void Background(ThreadStart work)
		{
			new Thread(() => { try { work(); } catch (Exception) { } }) { IsBackground = true }.Start();
		}

		static void Post(int s, Action a) { inbox.Enqueue(new KeyValuePair<int, Action>(s, a)); }

		/// <summary>Delivers what the links received, on the main thread at the start of a frame.</summary>
		static void Pump()
		{
			KeyValuePair<int, Action> m;
			while (inbox.TryDequeue(out m)) if (m.Key == session) m.Value();
		}

		internal static void SendToAll(string message, object arg)
		{
			foreach (GameObject go in Engine.Objects)
				if (go.active)
					foreach (Component c in go.components.ToArray()) if (c is MonoBehaviour) Engine.Call(c, message, arg, true);
		}

		/// <summary>Ends the session: stops listening, closes every link and drops what they still had to deliver.</summary>
		static void Close()
		{
			session++;
			if (listener != null) listener.Stop();
			listener = null;
			foreach (Link l in links) l.tcp.Close();
			links.Clear();
			peerType = NetworkPeerType.Disconnected;
			playerId = 0;
		}

		internal static void Reset() { Close(); nextViewId = 1; }
	}
}
