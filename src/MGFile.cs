/*
 * Saves and loads game data as binary-formatted object graphs or raw bytes, choosing per call
 * between files on disc and documents of the cloud store. Load, Save and Exists use the cloud when
 * the call passes cloud = true or the static useCloud switch is on. LoadBytes and SaveBytes follow
 * useCloud alone, and the Disc helpers never touch the cloud. A cloud document is named by the
 * file-name part of the path, so two paths ending in the same file name share one document. Every
 * read goes through SaveBinder, which refuses types outside its accepted set. Apply then commits
 * the matching key-value store.
 */
using UnityEngine;
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

// Save files: local files at the given paths, or documents of the cloud store (by bare name) in cloud mode.
public static class MGFile
{
    /// <summary>
    /// Shared by every call that takes no cloud flag, so it has to be set before a slot is loaded
    /// or saved.
    /// </summary>
    public static bool useCloud;

    private sealed class SaveBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // The type is resolved with the assembly named in the stream; a name that cannot be
            // resolved gives null and is refused like a type that is not allowed.
            Type t = Type.GetType(typeName + ", " + assemblyName);
            if (t == null || !Allowed(t))
            {
                // The exception ends the whole Deserialize call, so Load throws rather than
                // returning part of the data.
                throw new SerializationException("Unexpected type in save data: " + typeName);
            }
            return t;
        }

        // Game and engine data types, primitives and the generic collections of them.
        static bool Allowed(Type t)
        {
            if (t.IsArray) return Allowed(t.GetElementType());
            // Each generic argument must pass as well: List<string> is accepted, but a
            // System.Collections.Generic type whose argument comes from an unlisted assembly is
            // refused.
            if (t.IsGenericType)
            {
                foreach (Type a in t.GetGenericArguments())
                    if (!Allowed(a)) return false;
            }
            // Accepted: primitives, enums, string, anything in System.Collections.Generic, and any
            // type from this game's assembly or from the assembly that holds Vector3.
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t.Namespace == "System.Collections.Generic"
                || t.Assembly == typeof(MGFile).Assembly || t.Assembly == typeof(Vector3).Assembly;
        }
    }

    static byte[] Serialize(object data)
    {
        using (MemoryStream ms = new MemoryStream())
        {
            new BinaryFormatter().Serialize(ms, data);
            return ms.ToArray();
        }
    }

    static T Deserialize<T>(byte[] bytes)
    {
        BinaryFormatter bf = new BinaryFormatter();
        // Set before Deserialize runs, so every type named in the stream passes through
        // BindToType.
        bf.Binder = new SaveBinder();
        using (MemoryStream ms = new MemoryStream(bytes))
        {
            return (T)bf.Deserialize(ms);
        }
    }

    /// <summary>
    /// Example: "saves/slot1/vehicles.dat" becomes "vehicles.dat".
    /// </summary>
    static string CloudName(string path) { return Path.GetFileName(path); }

    public static bool Exists(string path, bool cloud = false)
    {
        return cloud || useCloud ? ExistsInCloud(path) : ExistsOnDisc(path);
    }

    public static T Load<T>(string path, bool cloud = false)
    {
        return Deserialize<T>(cloud || useCloud ? CloudStore.ReadDocument(CloudName(path)) : File.ReadAllBytes(path));
    }

    public static void Save<T>(T data, string path, bool cloud = false)
    {
        if (cloud || useCloud) CloudStore.WriteDocument(CloudName(path), Serialize(data));
        else SaveToDisc(data, path);
    }

    public static byte[] LoadBytes(string path)
    {
        return useCloud ? CloudStore.ReadDocument(CloudName(path)) : File.ReadAllBytes(path);
    }

    public static void SaveBytes(byte[] data, string path)
    {
        if (useCloud) CloudStore.WriteDocument(CloudName(path), data);
        else File.WriteAllBytes(path, data);
    }

    public static bool ExistsOnDisc(string path) { return File.Exists(path); }
    public static T LoadFromDisc<T>(string path) { return Deserialize<T>(File.ReadAllBytes(path)); }
    public static byte[] LoadBytesFromDisc(string path) { return File.ReadAllBytes(path); }
    public static void SaveToDisc<T>(T data, string path) { File.WriteAllBytes(path, Serialize(data)); }
    public static void SaveBytesToDisc(byte[] data, string path) { File.WriteAllBytes(path, data); }

    /// <summary>
    /// The name also goes through CloudName, so a full path works here too.
    /// </summary>
    public static bool ExistsInCloud(string name) { return CloudStore.DocumentExists(CloudName(name)); }

    // Files are written at once; Apply commits the key-values that go with them.
    public static void Apply(bool cloud)
    {
        // Pass the mode the writes were made in, so the store they went to is the one committed.
        if (cloud) CloudStore.Synchronize();
        else PlayerPrefs.Save();
    }

    public static bool IsCloudReady() { return CloudStore.IsAvailable; }
}
