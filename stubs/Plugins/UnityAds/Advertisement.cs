// Stands in for Unity Ads (UnityEngine.Advertisements): ready after Initialize, every ad is watched to the end.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		private static bool s_initialized;

		public static void Initialize(string gameId, bool testMode)
		{
			s_initialized = true;
			Debug.Log("Advertisement.Initialize " + gameId);
		}

		public static bool IsReady(string placementId)
		{
			// placementId is ignored; Unity Ads reports readiness for each placement on its own.
			return s_initialized;
		}

		public static void Show(string placementId, ShowOptions showOptions)
		{
			Debug.Log("Advertisement: " + placementId + " watched to the end");
			if (showOptions != null && showOptions.resultCallback != null)
			{
				showOptions.resultCallback(s_initialized ? ShowResult.Finished : ShowResult.Failed);
			}
		}
	}
}
