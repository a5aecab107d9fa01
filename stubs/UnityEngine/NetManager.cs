// Stand-in for the Unity engine (UnityEngine.Networking: NetworkManager, NetworkDiscovery; the legacy UnityEngine.Network), written from the game's callers.
// One process, no sockets: see NetServer.cs for how a host, a client and other players are played.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;

namespace UnityEngine.Networking
{
    public class NetworkManager : MonoBehaviour
    {
        static NetworkManager instance;
        public GameObject playerPrefab;
        public string networkAddress = "localhost";
        public bool autoCreatePlayer = true;
        [NonSerialized] public NetworkClient client;
        [NonSerialized] public bool isNetworkActive;
        [NonSerialized] bool stopping;

        // Set on Awake; found again if a subclass's own Awake hides this one or the object is gone.
        public static NetworkManager singleton { get { if (instance == null) instance = FindObjectOfType<NetworkManager>(); return instance; } }

        void Awake() { if (instance == null) instance = this; }

        // OnStartHost, OnStartServer, OnStartClient, OnServerConnect, OnClientConnect (which adds the player), at once.
        public virtual NetworkClient StartHost()
        {
            OnStartHost();
            if (!StartServer()) return null;
            var conn = NetworkServer.AddLocalConnection();
            client = new NetworkClient(conn, true);
            OnStartClient(client);
            OnServerConnect(conn);
            OnClientConnect(conn);
            return client;
        }

        /// <summary>
        /// Always returns true here, with no port opened; Unity's returns false when the server
        /// cannot start listening.
        /// </summary>
        public bool StartServer()
        {
            NetworkServer.Begin(this, true);
            isNetworkActive = true;
            OnStartServer();
            NetworkServer.SpawnObjects();
            return true;
        }

        // Connects to networkAddress; the host is played in this process (NetServer.cs). Connected on the next frame.
        public NetworkClient StartClient()
        {
            NetworkServer.Begin(this, false);
            isNetworkActive = true;
            NetworkServer.local = new NetworkConnection(0, "localClient");
            client = new NetworkClient(NetworkServer.local, false);
            OnStartClient(client);
            StartCoroutine(ConnectNextFrame(client));
            return client;
        }

        IEnumerator ConnectNextFrame(NetworkClient c)
        {
            yield return null;
            if (client != c || !NetworkClient.active) yield break;
            c.Connect();
            OnClientConnect(c.connection);
        }

        public void StopHost() { Stop(true, true, true); }
        public void StopClient() { Stop(false, false, true); }

        // A callback that stops again (e.g. through the game's Disconnect) does nothing.
        void Stop(bool host, bool server, bool clientSide)
        {
            if (stopping) return;
            stopping = true;
            try
            {
                if (host) OnStopHost();
                if (server && NetworkServer.active) { OnStopServer(); NetworkServer.Stop(); }
                if (clientSide && client != null) { OnStopClient(); client.Shutdown(); client = null; }
                isNetworkActive = NetworkServer.active || NetworkClient.active;
            }
            finally { stopping = false; }
        }

        public virtual void OnStartHost() { }
        public virtual void OnStartServer() { }
        public virtual void OnStartClient(NetworkClient client) { }
        public virtual void OnStopHost() { }
        public virtual void OnStopServer() { }
        public virtual void OnStopClient() { }
        public virtual void OnServerConnect(NetworkConnection conn) { }
        public virtual void OnServerDisconnect(NetworkConnection conn) { NetworkServer.DestroyPlayersForConnection(conn); }

        public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
        {
            if (playerPrefab == null) { Debug.LogError("The PlayerPrefab is empty on the NetworkManager. Please setup a PlayerPrefab object."); return; }
            // Always at the origin in this stub; Unity's default places the player at a
            // NetworkStartPosition from GetStartPosition when one is registered.
            var player = Instantiate(playerPrefab, Vector3.zero, Quaternion.identity);
            NetworkServer.AddPlayerForConnection(conn, player, playerControllerId);
        }

        public virtual void OnServerRemovePlayer(NetworkConnection conn, PlayerController player)
        {
            if (player.gameObject != null) NetworkServer.Destroy(player.gameObject);
        }

        public virtual void OnClientConnect(NetworkConnection conn)
        {
            ClientScene.Ready(conn);
            if (autoCreatePlayer) ClientScene.AddPlayer(conn, 0);
        }

        public virtual void OnClientDisconnect(NetworkConnection conn) { StopClient(); }
    }

    public class NetworkDiscovery : MonoBehaviour
    {
        static readonly List<NetworkDiscovery> listening = new List<NetworkDiscovery>();
        public bool running { get; private set; }
        public bool isServer { get; private set; }
        public bool isClient { get; private set; }

        /// <summary>
        /// Opens nothing in this stub; Unity's sets up the socket used for broadcasts and returns
        /// false when that fails.
        /// </summary>
        public bool Initialize() { return true; }
        public bool StartAsClient() { if (running) return false; running = isClient = true; listening.Add(this); return true; }
        public virtual void OnReceivedBroadcast(string fromAddress, string data) { }

        // Stand-in only: a broadcast from fromAddress reaches every running listening NetworkDiscovery.
        public static void Deliver(string fromAddress, string data)
        {
            listening.RemoveAll(d => d == null);
            foreach (var d in listening.ToArray()) if (d.running && d.isClient) d.OnReceivedBroadcast(fromAddress, data);
        }
    }
}

namespace UnityEngine
{
    public struct NetworkPlayer { public string ipAddress; }

    // The pre-UNet API; nothing starts it.
    public static class Network
    {
        public static bool isServer { get { return false; } }
        public static NetworkPlayer[] connections { get { return new NetworkPlayer[0]; } }
        public static void CloseConnection(NetworkPlayer target, bool sendDisconnectionNotification) { }
    }
}
