// Stand-in for the web hosts the game asks through WWW: an in-process server, so no address is ever called.
using System;
using System.Collections.Generic;
using System.IO;

// Answers by the path of the url (after the host): first what Serve registered, then a file of that
// path under the folder named by GAME_WEB_ROOT; anything else is "404 Not Found".
public static class WebServer
{
    static readonly Dictionary<string, string> bodies = new Dictionary<string, string>();
    // The paths asked so far, oldest first.
    public static readonly List<string> asked = new List<string>();

    // A null body removes the answer.
    public static void Serve(string path, string body)
    {
        path = path.TrimStart('/');
        if (body == null) bodies.Remove(path); else bodies[path] = body;
    }

    internal static string Get(string url, out string error)
    {
        Uri uri;
        string path = (Uri.TryCreate(url, UriKind.Absolute, out uri) ? uri.AbsolutePath : url).TrimStart('/');
        string body, root = Environment.GetEnvironmentVariable("GAME_WEB_ROOT");
        error = null;
        asked.Add(path);
        if (bodies.TryGetValue(path, out body)) return body;
        if (!string.IsNullOrEmpty(root) && path.Length > 0 && File.Exists(Path.Combine(root, path))) return File.ReadAllText(Path.Combine(root, path));
        error = "404 Not Found";
        return "";
    }
}
