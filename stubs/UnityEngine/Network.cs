// Stand-in for the Unity engine: legacy networking (Network, NetworkView RPCs). A plain stand-in with no
// transport yet: a server runs alone, RPCs reach this peer's own receivers when the mode includes it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum RPCMode { Server = 0, Others = 1, OthersBuffered = 5, All = 2, AllBuffered = 6 }
	public enum NetworkPeerType { Disconnected, Server, Client, Connecting }
	public enum NetworkDisconnection { LostConnection = 20, Disconnected = 19 }
	public enum NetworkConnectionError { NoError = 0, ConnectionFailed = 15, CreateSocketOrThreadFailure = -1 }
	public enum NetworkStateSynchronization { Off, ReliableDeltaCompressed, Unreliable }

	public struct NetworkPlayer
	{
		internal int id;
		internal string ip;
		internal int portNumber;
		public NetworkPlayer(string ip, int port) { id = 0; this.ip = ip; portNumber = port; }
		public string ipAddress { get { return ip ?? Network.LocalAddress; } }
		public int port { get { return portNumber; } }
		public string externalIP { get { return ipAddress; } }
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
		public bool isMine { get { return true; } }
		public NetworkPlayer owner { get { return Network.player; } }
		public static bool operator ==(NetworkViewID a, NetworkViewID b) { return a.id == b.id; }
		public static bool operator !=(NetworkViewID a, NetworkViewID b) { return a.id != b.id; }
		public override bool Equals(object o) { return o is NetworkViewID && ((NetworkViewID)o).id == id; }
		public override int GetHashCode() { return id; }
		public override string ToString() { return "ViewID " + id; }
	}

	public struct NetworkMessageInfo
	{
		public NetworkPlayer sender;
		public double timestamp;
		public NetworkView networkView;
	}

	public class NetworkView : Behaviour
	{
		public NetworkViewID viewID;
		public int group;
		public Component observed;
		public NetworkStateSynchronization stateSynchronization;
		public bool isMine { get { return true; } }
		public NetworkPlayer owner { get { return Network.player; } }

		public void RPC(string name, RPCMode mode, params object[] args)
		{
			bool local = mode == RPCMode.All || mode == RPCMode.AllBuffered || (mode == RPCMode.Server && Network.isServer);
			if (local) Invoke(name, args);
		}
		public void RPC(string name, NetworkPlayer target, params object[] args)
		{
			if (target == Network.player) Invoke(name, args);
		}

		/// <summary>Calls the [RPC] method on this view's object.</summary>
		internal void Invoke(string name, object[] args)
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
						call[i] = i < args.Length ? args[i] : ps[i].ParameterType == typeof(NetworkMessageInfo) ? new NetworkMessageInfo { sender = Network.player, networkView = this } : null;
					try { m.Invoke(c, call); }
					catch (TargetInvocationException e) { Engine.Report(e.InnerException ?? e); }
					return;
				}
			}
			Debug.LogError("RPC call failed because the function '" + name + "' does not exist in any script attached to " + name);
		}
	}

	public static class Network
	{
		/// <summary>The address this machine answers on (loopback here).</summary>
		public static string LocalAddress = "127.0.0.1";
		static int nextViewId = 1;
		public static NetworkPeerType peerType { get; internal set; }
		public static bool isServer { get { return peerType == NetworkPeerType.Server; } }
		public static bool isClient { get { return peerType == NetworkPeerType.Client; } }
		public static NetworkPlayer player { get { return new NetworkPlayer(LocalAddress, 0); } }
		public static NetworkPlayer[] connections { get { return new NetworkPlayer[0]; } }
		public static bool isMessageQueueRunning = true;
		public static int sendRate = 15;
		public static double time { get { return Time.realtimeSinceStartup; } }

		public static void InitializeSecurity() { }
		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
		{
			peerType = NetworkPeerType.Server;
			SendToAll("OnServerInitialized", null);
			return NetworkConnectionError.NoError;
		}
		public static NetworkConnectionError InitializeServer(int connections, int listenPort) { return InitializeServer(connections, listenPort, false); }
		public static NetworkConnectionError Connect(string ip, int port)
		{
			SendToAll("OnFailedToConnect", NetworkConnectionError.ConnectionFailed);
			return NetworkConnectionError.NoError;
		}
		public static void Disconnect() { Disconnect(200); }
		public static void Disconnect(int timeout)
		{
			if (peerType == NetworkPeerType.Disconnected) return;
			bool wasServer = isServer;
			peerType = NetworkPeerType.Disconnected;
			SendToAll("OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
		}
		public static void CloseConnection(NetworkPlayer target, bool sendDisconnectionNotification) { }
		public static NetworkViewID AllocateViewID() { return new NetworkViewID { id = nextViewId++ }; }
		public static void RemoveRPCs(NetworkPlayer p) { }
		public static void RemoveRPCs(NetworkViewID id) { }
		public static void DestroyPlayerObjects(NetworkPlayer p) { }
		public static void SetSendingEnabled(int group, bool enabled) { }
		public static void SetReceivingEnabled(NetworkPlayer p, int group, bool enabled) { }

		internal static void SendToAll(string message, object arg)
		{
			foreach (GameObject go in Engine.Objects)
				if (go.active)
					foreach (Component c in go.components.ToArray()) if (c is MonoBehaviour) Engine.Call(c, message, arg, true);
		}

		internal static void Reset() { peerType = NetworkPeerType.Disconnected; nextViewId = 1; }
	}
}
