// Stand-in for the Google Analytics plug-in, a service that is not rebuilt: it records each event
// that it is given and sends nothing.
using System.Collections.Generic;

public class GoogleAnalytics
{
    public static GoogleAnalytics Instance = new GoogleAnalytics();

    public List<string> LoggedEvents = new List<string>();

    public void LogEvent(string Category, string Action, string Label = null, long Value = 0)
    {
        LoggedEvents.Add(Category + " | " + Action + (Label == null ? string.Empty : " | " + Label + " | " + Value));
    }
}
