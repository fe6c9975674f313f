/*
 * Formats key, value strings into a brace-wrapped payload and logs it as an event through the
 * shared GoogleAnalyticsV4 in main, which must be set before sendEvData runs.
 */
using System.Text;
using UnityEngine;

public class Analytics
{
    public static GoogleAnalyticsV4 main;
    public static bool enable = true;

    public static bool valid()
    {
        if (Analytics.main == null)
        {
            Debug.LogWarning("GoogleAnalyticsV4 is null");
            return false;
        }
        return true;
    }

    public static void sendEvData(string eventCategory, string eventAction, params string[] data)
    {
        StringBuilder str = new StringBuilder();
        str.Append("{");
        // Steps over pairs: ("a","1","b","2") gives {a:1,b:2}; an unpaired last item is dropped
        // after a warning.
        for (int c = 0; c < data.Length; c += 2)
        {
            if (c + 1 >= data.Length)
            {
                Debug.LogWarning("data miss mathch");
                break;
            }

            str.Append(data[c]).Append(":").Append(data[c + 1]);
            if (c + 2 < data.Length)
            {
                str.Append(",");
            }
        }
        str.Append("}");
        Analytics.main.LogEvent(eventCategory, eventAction, str.ToString(), 0L);
    }
}
