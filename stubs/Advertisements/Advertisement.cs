// Stand-in for the Unity Ads SDK (UnityEngine.Advertisements.Advertisement, ShowOptions): no ad is
// ever ready or showing, so Show calls the result callback at once with ShowResult.Failed (src's
// enum, src/UnityEngine/Advertisements/ShowResult.cs).
using System;

namespace UnityEngine.Advertisements
{
	public static class Advertisement
	{
		public static bool isShowing
		{
			get { return false; }
		}

		public static void Initialize(string gameId, bool testMode)
		{
		}

		public static bool IsReady(string placementId)
		{
			return false;
		}

		public static void Show(string placementId, ShowOptions options)
		{
			if (options != null && options.resultCallback != null)
				options.resultCallback(ShowResult.Failed);
		}
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}
}
