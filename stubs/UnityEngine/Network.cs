// Stand-in for the Unity engine's legacy networking: TCP on this machine, so two runs can play together.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine
{
    public enum RPCMode { Server, Others, All }
    public enum NetworkPeerType { Disconnected, Server, Client, Connecting }
    public enum NetworkDisconnection { LostConnection, Disconnected }

    public struct NetworkPlayer
    {
        internal int id;
        internal int portNumber;
        /// <summary>
        /// Always the loopback address here, where Unity gives the peer's real address.
        /// </summary>
        public string ipAddress { get { return "127.0.0.1"; } }
        public int port { get { return portNumber; } }
    }

    public sealed class NetworkView : Component
    {
        public void RPC(string name, RPCMode mode, params object[] args) { Network.SendRPC(name, mode, -1, args); }
        public void RPC(string name, NetworkPlayer target, params object[] args) { Network.SendRPC(name, RPCMode.Others, target.id, args); }
    }

    public static class Network
    {
        class Link
        {
            public TcpClient client;
            public BinaryWriter writer;
            public NetworkPlayer player;
        }

        public static int maxConnections;
        public static NetworkPeerType peerType { get; private set; }
        public static bool isServer { get { return peerType == NetworkPeerType.Server; } }
        public static bool isClient { get { return peerType == NetworkPeerType.Client; } }

        static List<Link> links = new List<Link>();
        static TcpListener listener;
        static int listenPort;
        static int nextPlayerId;
        static int session;
        // Filled by the socket threads, run on the main thread during the frame.
        static ConcurrentQueue<Action> received = new ConcurrentQueue<Action>();

        public static NetworkPlayer player
        {
            get
            {
                NetworkPlayer self = new NetworkPlayer();
                self.portNumber = listenPort;
                return self;
            }
        }

        public static NetworkPlayer[] connections { get { return links.ConvertAll(l => l.player).ToArray(); } }

        /// <summary>
        /// Neither has an effect here: sending is never turned off for any group, and no security
        /// layer is set up.
        /// </summary>
        public static void SetSendingEnabled(int group, bool enabled) { }
        public static void InitializeSecurity() { }

        /// <summary>
        /// The connections count and useNat are ignored, and only the loopback address is listened
        /// on; a failure is only logged, where Unity returns a NetworkConnectionError.
        /// </summary>
        public static void InitializeServer(int connections, int listenPort, bool useNat)
        {
            try
            {
                listener = new TcpListener(IPAddress.Loopback, listenPort);
                listener.Start();
            }
            catch (SocketException e)
            {
                Debug.LogError("InitializeServer: " + e.Message);
                return;
            }
            Network.listenPort = listenPort;
            peerType = NetworkPeerType.Server;
            int current = ++session;
            TcpListener serverSocket = listener;
            received.Enqueue(() => Host.SendToScene("OnServerInitialized"));
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        Link link = NewLink(serverSocket.AcceptTcpClient());
                        link.player.id = Interlocked.Increment(ref nextPlayerId);
                        link.player.portNumber = ((IPEndPoint)link.client.Client.RemoteEndPoint).Port;
                        received.Enqueue(() =>
                        {
                            if (current != session) return;
                            links.Add(link);
                            Host.SendToScene("OnPlayerConnected", link.player);
                        });
                        StartReading(link, current);
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
        }

        public static void Connect(string IP, int remotePort)
        {
            peerType = NetworkPeerType.Connecting;
            int current = ++session;
            new Thread(() =>
            {
                Link link;
                try
                {
                    link = NewLink(new TcpClient(IP, remotePort));
                }
                catch (Exception)
                {
                    // A failed connection only resets the peer type; Unity would send
                    // OnFailedToConnect to the scene.
                    received.Enqueue(() => { if (current == session) peerType = NetworkPeerType.Disconnected; });
                    return;
                }
                received.Enqueue(() =>
                {
                    if (current != session || peerType != NetworkPeerType.Connecting) { link.client.Close(); return; }
                    links.Add(link);
                    peerType = NetworkPeerType.Client;
                    Host.SendToScene("OnConnectedToServer");
                });
                StartReading(link, current);
            }) { IsBackground = true }.Start();
        }

        public static void Disconnect()
        {
            bool connected = isServer || isClient;
            if (listener != null) listener.Stop();
            foreach (Link link in links) link.client.Close();
            if (connected) Host.SendToScene("OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
            Reset();
        }

        static void Reset()
        {
            listener = null;
            links.Clear();
            listenPort = 0;
            peerType = NetworkPeerType.Disconnected;
            session++;
        }

        static Link NewLink(TcpClient client)
        {
            Link link = new Link();
            link.client = client;
            link.writer = new BinaryWriter(client.GetStream());
            return link;
        }

        static void StartReading(Link link, int current)
        {
            new Thread(() =>
            {
                try
                {
                    BinaryReader reader = new BinaryReader(link.client.GetStream());
                    while (true)
                    {
                        string name = reader.ReadString();
                        object[] args = new object[reader.ReadByte()];
                        for (int i = 0; i < args.Length; i++)
                        {
                            char type = reader.ReadChar();
                            args[i] = type == 'i' ? (object)reader.ReadInt32() : type == 'f' ? (object)reader.ReadSingle() : reader.ReadString();
                        }
                        received.Enqueue(() => { if (current == session) CallRPC(name, args); });
                    }
                }
                catch (Exception) { }
                received.Enqueue(() => Lost(link, current));
            }) { IsBackground = true }.Start();
        }

        static void Lost(Link link, int current)
        {
            if (current != session || !links.Contains(link)) return;
            if (isServer)
            {
                // The player is still listed in connections while the scene hears of it.
                Host.SendToScene("OnPlayerDisconnected", link.player);
                links.Remove(link);
            }
            else
            {
                Host.SendToScene("OnDisconnectedFromServer", NetworkDisconnection.LostConnection);
                link.client.Close();
                Reset();
            }
        }

        internal static void DispatchReceived()
        {
            Action action;
            while (received.TryDequeue(out action)) action();
        }

        internal static void SendRPC(string name, RPCMode mode, int targetId, object[] args)
        {
            if (mode == RPCMode.All || (mode == RPCMode.Server && isServer)) CallRPC(name, args);
            if (mode == RPCMode.Server && isServer) return;
            foreach (Link link in links.ToArray())
            {
                if (targetId >= 0 && link.player.id != targetId) continue;
                try
                {
                    link.writer.Write(name);
                    link.writer.Write((byte)args.Length);
                    // Only int, float and string arguments are carried, fewer types than Unity
                    // sends.
                    foreach (object arg in args)
                    {
                        if (arg is int) { link.writer.Write('i'); link.writer.Write((int)arg); }
                        else if (arg is float) { link.writer.Write('f'); link.writer.Write((float)arg); }
                        else { link.writer.Write('s'); link.writer.Write((string)arg); }
                    }
                    link.writer.Flush();
                }
                catch (Exception) { }
            }
        }

        // The [RPC] method of that name on the network view's object.
        static void CallRPC(string name, object[] args)
        {
            // The first active network view in the scene takes every RPC; Unity routes each call
            // to the view whose ID sent it.
            NetworkView view = (NetworkView)Object.FindObjectOfType(typeof(NetworkView));
            if (!view) return;
            foreach (Component c in view.gameObject.components.ToArray())
                if (c is MonoBehaviour) Host.Call(c, name, args);
        }
    }
}
