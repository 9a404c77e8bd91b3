// Stand-in for the ad service (UnityEngine.Advertisements, Unity Ads 1.x): it is never ready, so
// the game counts its ad calls and goes on; Show reports the ad as skipped and calls back.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		public static bool isInitialized { get; private set; }

		public static void Initialize(string appId, bool testMode)
		{
			isInitialized = true;
		}

		public static bool isReady(string zoneId) { return false; }

		public static void Show(string zoneId, ShowOptions options)
		{
			Debug.Log("Advertisement: no ad to show (" + (zoneId ?? "default") + ")");
			if (options != null && options.resultCallback != null)
			{
				options.resultCallback(ShowResult.Skipped);
			}
		}
	}
}
