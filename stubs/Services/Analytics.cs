// Stand-in for the analytics services (the GoogleAnalyticsV3 plugin and the maker's MGAnalytics wrapper), written from the game's callers.
using System.Collections.Generic;

// Every event is kept as "category|action|label|value" so that a test can read what was sent.
public class GoogleAnalyticsV3
{
    public static GoogleAnalyticsV3 instance = new GoogleAnalyticsV3();
    public readonly List<string> events = new List<string>();

    public void LogEvent(string category, string action, string label, long value)
    {
        events.Add(category + "|" + action + "|" + label + "|" + value);
    }
}

// Events kept as "category|action|value".
public class MGAnalytics
{
    static readonly MGAnalytics instance = new MGAnalytics();
    public readonly List<string> events = new List<string>();

    public static MGAnalytics getInstance() { return instance; }

    public void LogEvent(string category, string action, long value)
    {
        events.Add(category + "|" + action + "|" + value);
    }
}
