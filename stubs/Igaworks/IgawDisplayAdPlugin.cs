// Stand-in for the IGAWorks DisplayAd Unity plugin (IgawDisplayAd): ending and interstitial ads
// that are never served; an interstitial asked to show reports at once that it received none.
using System;

namespace IgawDisplayAd
{
	public static class IgawDisplayAdPlugin
	{
		public static void init()
		{
		}

		public static void loadEndingAd(string spotKey)
		{
		}

		public static void showEndingAd(string spotKey)
		{
		}

		public static void destroy()
		{
		}
	}
}

namespace IgawDisplayAd.Common
{
	public class ErrorResult : EventArgs
	{
	}
}

namespace IgawDisplayAd.Interstitial
{
	public class Interstitial
	{
#pragma warning disable 67 // never raised: no ad is received, so none is shown or closed
		public event EventHandler<EventArgs> OnInterstitialReceiveSuccess;
		public event EventHandler<EventArgs> OnInterstitialClosed;
#pragma warning restore 67
		public event EventHandler<Common.ErrorResult> OnInterstitialReceiveFailed;

		public Interstitial(string spotKey)
		{
		}

		public void showInterstitialAd()
		{
			if (OnInterstitialReceiveFailed != null)
				OnInterstitialReceiveFailed(this, new Common.ErrorResult());
		}
	}
}
