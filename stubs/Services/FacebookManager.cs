// Stand-in for the Facebook service (the game's FacebookManager over the Facebook SDK), written from the game's callers.
using System.Collections.Generic;

// Nothing leaves the machine: app events and shared scores are kept for a test to read.
public class FacebookManager
{
    static readonly FacebookManager instance = new FacebookManager();
    public readonly List<string> events = new List<string>();   // "name|valueToSum|key=value,..."
    public readonly List<int> published = new List<int>();

    public static FacebookManager GetInstance() { return instance; }

    public void LogEvent(string name, float valueToSum, Dictionary<string, object> parameters)
    {
        List<string> pairs = new List<string>();
        if (parameters != null) foreach (KeyValuePair<string, object> p in parameters) pairs.Add(p.Key + "=" + p.Value);
        events.Add(name + "|" + valueToSum + "|" + string.Join(",", pairs));
    }

    public void Publish(int score) { published.Add(score); }
}
