// Stand-in for the Unity Ads SDK: no ad network. Every placement is ready once Initialize has run, and showing an ad
// reports the result set by the environment variable ADS_RESULT (Finished, Skipped or Failed;
// Finished by default) or by Advertisement.ResultSetting.
using System;

namespace UnityEngine.Advertisements
{
	public static class Advertisement
	{
		public static ShowResult ResultSetting { get; set; } = Advertisement.ResultFromEnvironment();

		public static bool isSupported
		{
			get { return true; }
		}

		public static bool isInitialized { get; private set; }

		public static void Initialize(string gameId, bool testMode)
		{
			Advertisement.isInitialized = true;
		}

		public static bool IsReady(string placementId)
		{
			return Advertisement.isInitialized;
		}

		public static void Show(string placementId, ShowOptions showOptions)
		{
			Debug.Log("Ads: placement " + placementId + " shown, result " + Advertisement.ResultSetting);
			if (showOptions != null && showOptions.resultCallback != null)
			{
				showOptions.resultCallback(Advertisement.ResultSetting);
			}
		}

		private static ShowResult ResultFromEnvironment()
		{
			ShowResult result;
			if (Enum.TryParse(Environment.GetEnvironmentVariable("ADS_RESULT"), true, out result))
			{
				return result;
			}
			return ShowResult.Finished;
		}
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished
	}
}
