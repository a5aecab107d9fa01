// Stand-in for the Unity engine (UnityEngine.Networking: NetworkBehaviour, NetworkIdentity, ids, attributes, SyncListStruct), written from the game's callers.
// One process: the server's object and every client's copy of it are the same object (see NetServer.cs).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public class CommandAttribute : Attribute { public int channel; }
    public class ClientRpcAttribute : Attribute { public int channel; }
    public class SyncVarAttribute : Attribute { }
    public class ServerAttribute : Attribute { }
    public class ServerCallbackAttribute : Attribute { }

    [Serializable]
    public struct NetworkInstanceId
    {
        public static readonly NetworkInstanceId Invalid = new NetworkInstanceId(uint.MaxValue);
        [SerializeField] uint m_Value;
        public NetworkInstanceId(uint value) { m_Value = value; }
        public uint Value { get { return m_Value; } }
        public bool IsEmpty() { return m_Value == 0; }
        public static bool operator ==(NetworkInstanceId a, NetworkInstanceId b) { return a.m_Value == b.m_Value; }
        public static bool operator !=(NetworkInstanceId a, NetworkInstanceId b) { return a.m_Value != b.m_Value; }
        public override bool Equals(object obj) { return obj is NetworkInstanceId other && other.m_Value == m_Value; }
        public override int GetHashCode() { return (int)m_Value; }
        public override string ToString() { return m_Value.ToString(); }
    }

    // An asset id; Parse takes any text (the stand-in's way to give prefabs their ids).
    [Serializable]
    public struct NetworkHash128
    {
        [SerializeField] string m_Value;
        public static NetworkHash128 Parse(string text) { NetworkHash128 h; h.m_Value = text ?? ""; return h; }
        public override bool Equals(object obj) { return obj is NetworkHash128 other && (other.m_Value ?? "") == (m_Value ?? ""); }
        public override int GetHashCode() { return (m_Value ?? "").GetHashCode(); }
        public override string ToString() { return m_Value ?? ""; }
    }

    public static class NetworkCRC
    {
        /// <summary>
        /// Does nothing in this stub; Unity records the script's channels under its name for the
        /// CRC check that a connecting client makes against the server.
        /// </summary>
        public static void RegisterBehaviour(string name, int channel) { }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        protected delegate void CmdDelegate(NetworkBehaviour obj, NetworkReader reader);
        static readonly Dictionary<int, KeyValuePair<Type, CmdDelegate>> commands = new Dictionary<int, KeyValuePair<Type, CmdDelegate>>();
        static readonly Dictionary<int, KeyValuePair<Type, CmdDelegate>> rpcs = new Dictionary<int, KeyValuePair<Type, CmdDelegate>>();
        [NonSerialized] NetworkIdentity view;
        [NonSerialized] uint dirtyBits;

        // Unity adds the required NetworkIdentity when the script is attached; so does this, if it is missing.
        NetworkIdentity View { get { if (view == null) view = GetComponent<NetworkIdentity>() ?? gameObject.AddComponent<NetworkIdentity>(); return view; } }

        public bool isServer { get { return View.isServer; } }
        public bool isClient { get { return View.isClient; } }
        public bool isLocalPlayer { get { return View.isLocalPlayer; } }
        public bool hasAuthority { get { return View.hasAuthority; } }
        public NetworkInstanceId netId { get { return View.netId; } }
        public NetworkConnection connectionToClient { get { return View.connectionToClient; } }
        public NetworkConnection connectionToServer { get { return View.connectionToServer; } }
        public short playerControllerId { get { return View.playerControllerId; } }

        public virtual void OnStartServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStartLocalPlayer() { }
        public virtual void OnStartAuthority() { }
        public virtual void OnStopAuthority() { }
        public virtual bool OnSerialize(NetworkWriter writer, bool initialState) { return false; }
        public virtual void OnDeserialize(NetworkReader reader, bool initialState) { }

        protected uint syncVarDirtyBits { get { return dirtyBits; } }
        protected void SetSyncVar<T>(T value, ref T fieldValue, uint dirtyBit)
        {
            if (EqualityComparer<T>.Default.Equals(value, fieldValue)) return;
            // Bits only accumulate here: nothing sends the changed values or clears the bits,
            // whereas Unity's server sends the dirty SyncVars to clients and then clears them.
            dirtyBits |= dirtyBit;
            fieldValue = value;
        }

        protected static void RegisterCommandDelegate(Type invokeClass, int cmdHash, CmdDelegate func) { commands[cmdHash] = new KeyValuePair<Type, CmdDelegate>(invokeClass, func); }
        protected static void RegisterRpcDelegate(Type invokeClass, int rpcHash, CmdDelegate func) { rpcs[rpcHash] = new KeyValuePair<Type, CmdDelegate>(invokeClass, func); }

        // The message is as the weaver writes it: length and type (shorts), the hash, the netId, then the arguments.
        protected void SendCommandInternal(NetworkWriter writer, int channelId, string cmdName)
        {
            if (!isLocalPlayer && !hasAuthority) { Debug.LogWarning("Trying to send command for object without authority: " + cmdName); return; }
            // channelId is ignored: where Unity sends the command to the server, the handler runs
            // at once on this object, with hostScope raised so NetworkServer.active reads true
            // inside it.
            NetworkServer.hostScope++;
            try { Deliver(writer, commands, cmdName); } finally { NetworkServer.hostScope--; }
        }

        protected void SendRPCInternal(NetworkWriter writer, int channelId, string rpcName)
        {
            if (!NetworkServer.active) { Debug.LogError("RPC Function " + rpcName + " called on client."); return; }
            // The rpc runs once, at once, on this same object, and only when a client is active
            // here; Unity sends it to each ready client observing the object.
            if (NetworkClient.active) Deliver(writer, rpcs, rpcName);
        }

        void Deliver(NetworkWriter writer, Dictionary<int, KeyValuePair<Type, CmdDelegate>> table, string name)
        {
            var reader = new NetworkReader(writer);
            reader.ReadInt16();
            reader.ReadInt16();
            int hash = (int)reader.ReadPackedUInt32();
            reader.ReadNetworkId();
            KeyValuePair<Type, CmdDelegate> handler;
            if (!table.TryGetValue(hash, out handler)) { Debug.LogError("Found no receiver for " + name + " [" + hash + "]"); return; }
            var target = GetComponent(handler.Key) as NetworkBehaviour;
            if (target == null) { Debug.LogError("No " + handler.Key.Name + " on " + gameObject.name + " for " + name); return; }
            try { handler.Value(target, reader); } catch (Exception e) { Debug.LogException(e); }
        }
    }

    public sealed class NetworkIdentity : MonoBehaviour
    {
        public bool localPlayerAuthority;
        [SerializeField] NetworkHash128 m_AssetId;
        [NonSerialized] internal NetworkInstanceId id;
        [NonSerialized] internal bool localPlayer, sceneObject, serverStarted, clientStarted;
        [NonSerialized] internal NetworkConnection owner, toClient, toServer;
        [NonSerialized] internal short controllerId = -1;

        public NetworkInstanceId netId { get { return id; } }
        public NetworkHash128 assetId { get { return m_AssetId; } internal set { m_AssetId = value; } }
        public bool isServer { get { return NetworkServer.active && !id.IsEmpty(); } }
        public bool isClient { get { return NetworkClient.active && !id.IsEmpty(); } }
        public bool isLocalPlayer { get { return localPlayer; } }
        // An owned object: its owner's side has authority; otherwise the server has it unless the client should.
        public bool hasAuthority { get { return owner != null ? owner == NetworkServer.local : isServer && !localPlayerAuthority; } }
        public NetworkConnection clientAuthorityOwner { get { return owner; } }
        public NetworkConnection connectionToClient { get { return toClient; } }
        public NetworkConnection connectionToServer { get { return toServer; } }
        public short playerControllerId { get { return controllerId; } }

        public bool AssignClientAuthority(NetworkConnection conn)
        {
            if (conn == null || id.IsEmpty()) { Debug.LogError("AssignClientAuthority for " + gameObject.name + ": no connection or not spawned."); return false; }
            if (owner == conn) return true;
            if (owner != null) { Debug.LogError("AssignClientAuthority for " + gameObject.name + " already has an owner. Use RemoveClientAuthority() first."); return false; }
            owner = conn;
            conn.clientOwnedObjects.Add(id);
            if (conn == NetworkServer.local) Each(b => b.OnStartAuthority());
            return true;
        }

        public bool RemoveClientAuthority(NetworkConnection conn)
        {
            if (owner == null || owner != conn) { Debug.LogError("RemoveClientAuthority for " + gameObject.name + ": not owned by that connection."); return false; }
            owner = null;
            conn.clientOwnedObjects.Remove(id);
            if (conn == NetworkServer.local) Each(b => b.OnStopAuthority());
            return true;
        }

        /// <summary>
        /// Empty in this stub; Unity recomputes which connections observe the object and shows it
        /// to new observers or hides it from old ones.
        /// </summary>
        public void RebuildObservers(bool initialize) { }

        internal void Each(Action<NetworkBehaviour> call)
        {
            foreach (var b in GetComponents<NetworkBehaviour>())
                try { call(b); } catch (Exception e) { Debug.LogException(e); }
        }

        // Unspawns: the object leaves the spawned objects, its owner and its player controller (the local player stays
        // local until it is destroyed, as on a client whose session ended).
        internal void Forget()
        {
            if (id.IsEmpty()) return;
            NetworkServer.objects.Remove(id);
            if (owner != null) owner.clientOwnedObjects.Remove(id);
            if (toClient != null) toClient.playerControllers.RemoveAll(p => ReferenceEquals(p.unetView, this));
            id = new NetworkInstanceId();
            owner = toClient = toServer = null;
            serverStarted = clientStarted = false;
            controllerId = -1;
        }

        void OnDestroy() { Forget(); }
    }

    /// <summary>
    /// Has no members here; Unity's sends the object's position and rotation from its owner to the
    /// others.
    /// </summary>
    public class NetworkTransform : NetworkBehaviour { }

    // A plain list: one process has no copies to keep in step.
    public abstract class SyncListStruct<T> : IEnumerable<T> where T : struct
    {
        readonly List<T> items = new List<T>();
        public abstract void SerializeItem(NetworkWriter writer, T item);
        public abstract T DeserializeItem(NetworkReader reader);
        public int Count { get { return items.Count; } }
        public T this[int i] { get { return items[i]; } set { items[i] = value; } }
        public void Add(T item) { items.Add(item); }
        public void Insert(int index, T item) { items.Insert(index, item); }
        public bool Remove(T item) { return items.Remove(item); }
        public void RemoveAt(int index) { items.RemoveAt(index); }
        public void Clear() { items.Clear(); }
        public bool Contains(T item) { return items.Contains(item); }
        public int IndexOf(T item) { return items.IndexOf(item); }
        public void CopyTo(T[] array, int index) { items.CopyTo(array, index); }
        /// <summary>
        /// Does nothing in this stub; Unity's marks the item changed so it is sent to clients
        /// again.
        /// </summary>
        public void Dirty(int index) { }
        public List<T>.Enumerator GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator<T> IEnumerable<T>.GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }
}

namespace UnityEngine.Networking.NetworkSystem
{
    // MgNetworkManager names this namespace; this type makes it exist.
    public class EmptyMessage { }
}
