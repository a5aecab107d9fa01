// Stand-in for the Unity engine (PlayerPrefs, Application, Resources, Debug, Screen, Input, SceneManager), written from the game's callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        // The folder comes from the setting GAME_DATA_PATH (the start and the tests choose it).
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Environment.CurrentDirectory, "save");
                Directory.CreateDirectory(path);
                return path;
            }
        }
        /// <summary>
        /// Unity's dataPath is the game's own data folder; in this stub it is the same folder as
        /// persistentDataPath.
        /// </summary>
        public static string dataPath { get { return persistentDataPath; } }
        public static bool isPlaying { get { return true; } }
        /// <summary>
        /// Always LinuxPlayer in this stub, whatever machine it runs on, unlike Unity, which
        /// reports the real platform.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static void LoadLevelAdditive(string name) { SceneManagement.SceneManager.Declare(name); }
        /// <summary>
        /// Only logs the address here; Unity opens it in the system's browser.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
        /// <summary>
        /// Runs Engine.Quit, which calls OnApplicationQuit and saves PlayerPrefs, but the process
        /// keeps running, unlike Unity, which closes the player.
        /// </summary>
        public static void Quit() { Engine.Quit(); }
    }

    // Kept in a file under persistentDataPath, written at the end of each frame that changed it and on Save.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string loadedFrom;
        static bool dirty;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }
        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null && loadedFrom == FilePath) return values;
                values = new Dictionary<string, object>();
                loadedFrom = FilePath;
                if (File.Exists(loadedFrom))
                    foreach (var line in File.ReadAllLines(loadedFrom))
                    {
                        var p = line.Split('\t');
                        if (p.Length != 3) continue;
                        var key = Encoding.UTF8.GetString(Convert.FromBase64String(p[1]));
                        if (p[0] == "i") values[key] = int.Parse(p[2], CultureInfo.InvariantCulture);
                        else if (p[0] == "f") values[key] = float.Parse(p[2], CultureInfo.InvariantCulture);
                        else values[key] = Encoding.UTF8.GetString(Convert.FromBase64String(p[2]));
                    }
                return values;
            }
        }
        internal static void Reload() { values = null; dirty = false; }
        internal static void Flush() { if (dirty) Save(); }

        static void Set(string key, object value) { Values[key] = value; dirty = true; }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) dirty = true; }
        public static void Save()
        {
            var sb = new StringBuilder();
            foreach (var kv in Values)
            {
                string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string val = kv.Value is string s ? Convert.ToBase64String(Encoding.UTF8.GetBytes(s)) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(type).Append('\t').Append(Convert.ToBase64String(Encoding.UTF8.GetBytes(kv.Key))).Append('\t').Append(val).Append('\n');
            }
            File.WriteAllText(FilePath, sb.ToString());
            dirty = false;
        }
    }

    // Assets by the path the code loads them with; the start registers them, as the project's Resources folders would hold them.
    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static void Register(string path, Object asset) { assets[path] = asset; }
        public static Object Load(string path) { return assets.TryGetValue(path, out var a) ? a : null; }
        public static T Load<T>(string path) where T : Object { return Load(path) as T; }
        public static Object Load(string path, Type type) { var a = Load(path); return a != null && type.IsInstanceOfType(a) ? a : null; }
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var prefix = path.TrimEnd('/');
            return assets.Where(kv => prefix == "" || kv.Key == prefix || kv.Key.StartsWith(prefix + "/")).Select(kv => kv.Value as T).Where(a => a != null).ToArray();
        }
        public static Object[] LoadAll(string path) { return LoadAll<Object>(path); }
    }

    public static class Debug
    {
        // The stand-in's own switch: false keeps plain logs off the console (errors always show).
        public static bool verbose = Environment.GetEnvironmentVariable("GAME_VERBOSE") == "1";
        public static void Log(object message) { if (verbose) Console.WriteLine(message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { if (verbose) Console.WriteLine("Warning: " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
        /// <summary>
        /// The draw methods do nothing in this stub; Unity draws these lines in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 1280 by 720 in this stub, unlike Unity, which gives the current window size.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    public static class Input
    {
        /// <summary>
        /// No input reaches this stub: there are never touches, and every axis reads zero whatever
        /// name is given.
        /// </summary>
        public static int touchCount { get { return 0; } }
        public static float GetAxis(string name) { return 0f; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public bool isLoaded { get; internal set; }
    }

    // Knows the scene names that the start declares loaded; no scene file is read.
    public static class SceneManager
    {
        static readonly List<string> loaded = new List<string>();
        public static void Declare(string name) { if (!loaded.Contains(name)) loaded.Add(name); }
        public static Scene GetSceneByName(string name)
        {
            return new Scene { isLoaded = loaded.Contains(name) };
        }
    }
}
