// Stand-in for the cloud store behind MGPlayerPrefs and MGFile (an iCloud-like key-value store and documents), kept in a folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class CloudStore
{
    static Dictionary<string, object> values;
    static string loadedFrom;
    static bool dirty;

    // GAME_CLOUD_PATH, else a folder beside the local data folder ("<data folder>_cloud"), so that no key or file is shared.
    public static string Folder
    {
        get
        {
            string path = Environment.GetEnvironmentVariable("GAME_CLOUD_PATH");
            if (string.IsNullOrEmpty(path)) path = Application.persistentDataPath.TrimEnd('/', '\\') + "_cloud";
            Directory.CreateDirectory(path);
            return path;
        }
    }

    public static bool IsAvailable
    {
        get
        {
            try { return Directory.Exists(Folder); }
            catch (Exception) { return false; }
        }
    }

    static string ValuesFile { get { return Path.Combine(Folder, "keyvalues.txt"); } }

    static Dictionary<string, object> Values
    {
        get
        {
            string file = ValuesFile;
            if (values != null && loadedFrom == file) return values;
            values = new Dictionary<string, object>();
            loadedFrom = file;
            dirty = false;
            if (File.Exists(file))
                foreach (string line in File.ReadAllLines(file))
                {
                    string[] p = line.Split('\t');
                    if (p.Length != 3) continue;
                    if (p[0] == "i") values[p[1]] = int.Parse(p[2], CultureInfo.InvariantCulture);
                    else values[p[1]] = float.Parse(p[2], CultureInfo.InvariantCulture);
                }
            return values;
        }
    }

    public static bool HasKey(string key) { return Values.ContainsKey(key); }
    public static int GetInt(string key) { object v; return Values.TryGetValue(key, out v) && v is int ? (int)v : 0; }
    public static float GetFloat(string key) { object v; return Values.TryGetValue(key, out v) && v is float ? (float)v : 0f; }
    public static void SetInt(string key, int value) { Values[key] = value; dirty = true; }
    public static void SetFloat(string key, float value) { Values[key] = value; dirty = true; }
    public static void DeleteKey(string key) { if (Values.Remove(key)) dirty = true; }

    // Sends the changed key-values to the cloud (the folder).
    public static void Synchronize()
    {
        if (!dirty) return;
        List<string> lines = new List<string>();
        foreach (KeyValuePair<string, object> kv in values)
            lines.Add((kv.Value is int ? "i" : "f") + "\t" + kv.Key + "\t" + Convert.ToString(kv.Value, CultureInfo.InvariantCulture));
        File.WriteAllLines(loadedFrom, lines.ToArray());
        dirty = false;
    }

    // Documents by bare name.
    public static bool DocumentExists(string name) { return File.Exists(Path.Combine(Folder, name)); }
    public static byte[] ReadDocument(string name) { return File.ReadAllBytes(Path.Combine(Folder, name)); }
    public static void WriteDocument(string name, byte[] data) { File.WriteAllBytes(Path.Combine(Folder, name), data); }
}
