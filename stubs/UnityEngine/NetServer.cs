// Stand-in for the Unity engine (UnityEngine.Networking: NetworkServer, NetworkClient, ClientScene, NetworkConnection), written from the game's callers.
// All in one process, no sockets. The server's objects and the clients' copies are the same objects, kept in one table of
// spawned objects. NetworkServer.local is this process's own connection as the server sees it (address "localClient"):
// on a host it is the local client's; in a game started as a client, the host is played here too: NetworkServer.active stays
// false, the manager's server callbacks run for that connection as if the host approved it, and a weaver-form command is
// handled with NetworkServer.active reading true, as on the host. Other players join through the stand-in-only
// NetworkServer.ConnectRemote(address), also in a client's game. The session ends when its manager is destroyed (e.g. by Engine.Reset).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Networking
{
    public delegate GameObject SpawnDelegate(Vector3 position, NetworkHash128 assetId);
    public delegate void UnSpawnDelegate(GameObject spawned);

    public class PlayerController
    {
        public short playerControllerId = -1;
        public NetworkIdentity unetView;
        public GameObject gameObject;
    }

    public class NetworkConnection
    {
        public int connectionId;
        public string address;
        public bool isReady;
        readonly HashSet<NetworkInstanceId> owned = new HashSet<NetworkInstanceId>();
        readonly List<PlayerController> players = new List<PlayerController>();
        internal NetworkConnection(int id, string address) { connectionId = id; this.address = address; }
        public HashSet<NetworkInstanceId> clientOwnedObjects { get { return owned; } }
        public List<PlayerController> playerControllers { get { return players; } }

        // The server side runs OnServerDisconnect; a client's own connection ends its client (OnClientDisconnect).
        public void Disconnect()
        {
            var manager = NetworkServer.manager;
            if (NetworkServer.conns.Contains(this))
            {
                if (manager != null) manager.OnServerDisconnect(this);
                NetworkServer.conns.Remove(this);
            }
            else if (NetworkClient.current != null && NetworkClient.current.connection == this)
            {
                NetworkClient.current.Disconnect();
                if (manager != null) manager.OnClientDisconnect(this);
            }
        }

        public override string ToString() { return "connectionId: " + connectionId + " address: " + address; }
    }

    public class NetworkClient
    {
        internal static NetworkClient current;
        bool connected;
        internal NetworkClient(NetworkConnection conn, bool connectedNow) { connection = conn; connected = connectedNow; current = this; }
        public static bool active { get { return current != null && Object.IsAlive(NetworkServer.manager); } }
        public NetworkConnection connection { get; private set; }
        public bool isConnected { get { return connected && current == this && active; } }
        internal void Connect() { connected = true; }
        public void Disconnect() { connected = false; }
        public void Shutdown()
        {
            connected = false;
            if (current != this) return;
            current = null;
            NetworkServer.local = null;
            if (!NetworkServer.active) NetworkServer.EndSession();
        }
    }

    public static class NetworkServer
    {
        internal static NetworkManager manager;
        internal static NetworkConnection local;
        internal static int hostScope;
        internal static readonly List<NetworkConnection> conns = new List<NetworkConnection>();
        internal static readonly Dictionary<NetworkInstanceId, NetworkIdentity> objects = new Dictionary<NetworkInstanceId, NetworkIdentity>();
        static bool listening;
        static uint nextNetId;
        static int nextConnectionId;

        public static bool active { get { return (listening && Object.IsAlive(manager)) || hostScope > 0; } }
        public static List<NetworkConnection> connections { get { return conns; } }

        // A manager starts a server or a client; what an ended or abandoned session left behind is cleared.
        internal static void Begin(NetworkManager m, bool server)
        {
            if (!Object.IsAlive(manager) || (!active && !NetworkClient.active))
            {
                listening = false; NetworkClient.current = null; local = null; conns.Clear(); EndSession();
            }
            manager = m;
            if (server) { listening = true; conns.Clear(); nextConnectionId = 1; }
        }

        internal static NetworkConnection AddLocalConnection()
        {
            local = new NetworkConnection(0, "localClient") { isReady = true };
            conns.Add(local);
            return local;
        }

        internal static void Stop()
        {
            listening = false;
            conns.Clear();
            if (!NetworkClient.active) EndSession();
        }

        // Both sides stopped: objects spawned at run time are destroyed, scene objects are left unspawned.
        internal static void EndSession()
        {
            foreach (var ni in objects.Values.ToArray())
            {
                if (ni == null) continue;
                bool scene = ni.sceneObject;
                ni.Forget();
                if (!scene) Object.Destroy(ni.gameObject);
            }
            objects.Clear();
        }

        static void Register(NetworkIdentity ni, bool scene)
        {
            ni.id = new NetworkInstanceId(++nextNetId);
            ni.sceneObject = scene;
            objects[ni.id] = ni;
        }

        // OnStartServer on the server, OnStartClient on the client, each once per spawn.
        internal static void StartObject(NetworkIdentity ni)
        {
            if (active && !ni.serverStarted) { ni.serverStarted = true; ni.Each(b => b.OnStartServer()); }
            if (NetworkClient.active && !ni.clientStarted) { ni.clientStarted = true; ni.Each(b => b.OnStartClient()); }
        }

        // Active scene objects with a NetworkIdentity; prefabs (Resources assets, the player prefab) are not scene objects.
        internal static void SpawnScene()
        {
            var assets = new HashSet<GameObject>(Resources.LoadAll<GameObject>(""));
            foreach (var c in Resources.LoadAll<Component>("")) assets.Add(c.gameObject);
            if (manager != null && manager.playerPrefab != null) assets.Add(manager.playerPrefab);
            foreach (var ni in Object.FindObjectsOfType<NetworkIdentity>())
                if (ni.id.IsEmpty() && !assets.Contains(ni.transform.root.gameObject)) { Register(ni, true); StartObject(ni); }
        }

        public static bool SpawnObjects()
        {
            if (!active) return false;
            SpawnScene();
            return true;
        }

        public static void Spawn(GameObject obj)
        {
            var ni = obj == null ? null : obj.GetComponent<NetworkIdentity>();
            if (ni == null) { Debug.LogError("SpawnObject " + obj + " has no NetworkIdentity. Please add a NetworkIdentity to " + obj); return; }
            if (!active) { Debug.LogError("SpawnObject for " + obj.name + ", NetworkServer is not active. Cannot spawn objects without an active server."); return; }
            if (!ni.id.IsEmpty()) return;
            Register(ni, false);
            StartObject(ni);
        }

        public static void Spawn(GameObject obj, NetworkHash128 assetId)
        {
            var ni = obj == null ? null : obj.GetComponent<NetworkIdentity>();
            if (ni != null) ni.assetId = assetId;
            Spawn(obj);
        }

        public static void UnSpawn(GameObject obj)
        {
            var ni = obj == null ? null : obj.GetComponent<NetworkIdentity>();
            if (ni != null) ni.Forget();
        }

        public static void Destroy(GameObject obj)
        {
            UnSpawn(obj);
            if (obj != null) Object.Destroy(obj);
        }

        public static GameObject FindLocalObject(NetworkInstanceId netId)
        {
            NetworkIdentity ni;
            return objects.TryGetValue(netId, out ni) && ni != null ? ni.gameObject : null;
        }

        // Spawns the player (if not yet) owned by conn; this process's own connection gets the local player.
        public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
        {
            var ni = player == null ? null : player.GetComponent<NetworkIdentity>();
            if (ni == null || conn == null) { Debug.LogError("AddPlayer: no connection, or playerGameObject has no NetworkIdentity."); return false; }
            bool isLocal = conn == local;
            if (ni.id.IsEmpty()) Register(ni, false);
            conn.playerControllers.Add(new PlayerController { gameObject = player, playerControllerId = playerControllerId, unetView = ni });
            if (ni.owner != null && ni.owner != conn) ni.owner.clientOwnedObjects.Remove(ni.id);
            ni.owner = conn;
            conn.clientOwnedObjects.Add(ni.id);
            ni.toClient = conn;
            ni.toServer = isLocal ? conn : null;
            ni.controllerId = playerControllerId;
            ni.localPlayer = isLocal;
            StartObject(ni);
            if (isLocal) { ni.Each(b => b.OnStartLocalPlayer()); ni.Each(b => b.OnStartAuthority()); }
            return true;
        }

        // The player objects of conn and the objects it still owns are destroyed.
        public static void DestroyPlayersForConnection(NetworkConnection conn)
        {
            foreach (var pc in conn.playerControllers.ToArray()) if (pc.gameObject != null) Destroy(pc.gameObject);
            conn.playerControllers.Clear();
            foreach (var id in conn.clientOwnedObjects.ToArray()) Destroy(FindLocalObject(id));
        }

        // Stand-in only: another player's client connects from address (a name); the manager's OnServerConnect and
        // OnServerAddPlayer(conn, 0) run. conn.Disconnect() later is that player leaving (OnServerDisconnect).
        // In a game joined as a client, it is another player of the host played here, spawned as that host would.
        public static NetworkConnection ConnectRemote(string address)
        {
            if (manager == null || !(active || NetworkClient.active)) { Debug.LogError("ConnectRemote: no server is running."); return null; }
            var conn = new NetworkConnection(nextConnectionId++, address) { isReady = true };
            conns.Add(conn);
            if (!active)
            {
                hostScope++;
                try { AddPlayerForConnection(conn, Object.Instantiate(manager.playerPrefab), 0); } finally { hostScope--; }
                return conn;
            }
            manager.OnServerConnect(conn);
            manager.OnServerAddPlayer(conn, 0);
            return conn;
        }
    }

    public static class ClientScene
    {
        // In one process the client's copy is the server's object, so spawn handlers are never needed.
        public static void RegisterSpawnHandler(NetworkHash128 assetId, SpawnDelegate spawnHandler, UnSpawnDelegate unspawnHandler) { }

        public static GameObject FindLocalObject(NetworkInstanceId netId) { return NetworkServer.FindLocalObject(netId); }

        // The client is ready: it gets the spawned objects (OnStartClient); a client-only game first spawns the scene's.
        public static bool Ready(NetworkConnection conn)
        {
            conn.isReady = true;
            if (!NetworkServer.active) NetworkServer.SpawnScene();
            foreach (var ni in NetworkServer.objects.Values.ToArray()) if (ni != null) NetworkServer.StartObject(ni);
            return true;
        }

        public static bool AddPlayer(NetworkConnection readyConn, short playerControllerId)
        {
            if (NetworkServer.manager == null) return false;
            NetworkServer.manager.OnServerAddPlayer(readyConn, playerControllerId);
            return true;
        }
    }
}
