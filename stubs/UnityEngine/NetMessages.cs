// Stand-in for the Unity engine (UnityEngine.Networking: NetworkWriter, NetworkReader), written from the game's callers.
using System.IO;

namespace UnityEngine.Networking
{
    // Bytes for real; packed integers are 7-bit groups, strings are length-prefixed UTF-8.
    public class NetworkWriter
    {
        readonly MemoryStream stream = new MemoryStream();
        readonly BinaryWriter w;
        public NetworkWriter() { w = new BinaryWriter(stream); }
        public void Write(short value) { w.Write(value); }
        public void Write(bool value) { w.Write(value); }
        public void Write(float value) { w.Write(value); }
        public void Write(string value) { w.Write(value ?? ""); }
        /// <summary>
        /// The bytes differ from Unity's packing, which stores values up to 240 in one byte; only
        /// this stub's reader reads them back.
        /// </summary>
        public void WritePackedUInt32(uint value) { w.Write7BitEncodedInt((int)value); }
        public void Write(NetworkInstanceId value) { WritePackedUInt32(value.Value); }
        public void Write(GameObject value)
        {
            var ni = value == null ? null : value.GetComponent<NetworkIdentity>();
            Write(ni == null ? new NetworkInstanceId() : ni.netId);
        }
        public byte[] ToArray() { w.Flush(); return stream.ToArray(); }
    }

    public class NetworkReader
    {
        readonly BinaryReader r;
        public NetworkReader(byte[] buffer) { r = new BinaryReader(new MemoryStream(buffer)); }
        public NetworkReader(NetworkWriter writer) : this(writer.ToArray()) { }
        public short ReadInt16() { return r.ReadInt16(); }
        public bool ReadBoolean() { return r.ReadBoolean(); }
        public float ReadSingle() { return r.ReadSingle(); }
        public string ReadString() { return r.ReadString(); }
        public uint ReadPackedUInt32() { return (uint)r.Read7BitEncodedInt(); }
        public NetworkInstanceId ReadNetworkId() { return new NetworkInstanceId(ReadPackedUInt32()); }
        // The object is found by its netId among the spawned objects.
        public GameObject ReadGameObject() { return ClientScene.FindLocalObject(ReadNetworkId()); }
    }
}
