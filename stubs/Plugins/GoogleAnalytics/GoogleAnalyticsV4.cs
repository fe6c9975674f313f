// Stand-in for the Google Analytics v4 plugin: sends nothing, only logs what would be sent.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
	public void StartSession()
	{
		Debug.Log("Analytics: start session");
	}

	public void LogScreen(string title)
	{
		Debug.Log("Analytics: screen \"" + title + "\"");
	}

	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
	{
		Debug.Log("Analytics: event " + eventCategory + "/" + eventAction + " label=" + eventLabel + " value=" + value);
	}

	public void LogEvent(EventHitBuilder builder)
	{
		Debug.Log("Analytics: event " + builder);
	}
}
