// Stand-in for the Google Analytics v4 plug-in (not the real package): screens and events are printed.
using System.Globalization;
using UnityStandIn;

public class GoogleAnalyticsV4
{
    static readonly GoogleAnalyticsV4 s_instance = new GoogleAnalyticsV4();

    GoogleAnalyticsV4()
    {
    }

    public static GoogleAnalyticsV4 getInstance()
    {
        return s_instance;
    }

    public void LogScreen(string title)
    {
        Player.Print("[Analytics] screen " + title);
    }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Player.Print("[Analytics] event " + eventCategory + " / " + eventAction + " / " + eventLabel + " / " + value.ToString(CultureInfo.InvariantCulture));
    }
}
