// Stand-in for the Google Mobile Ads Unity plugin's InterstitialAd (GoogleMobileAds.Api): no ad
// is ever served here, so it never loads and Show shows nothing.
namespace GoogleMobileAds.Api
{
	public class InterstitialAd
	{
		public InterstitialAd(string adUnitId)
		{
		}

		public void LoadAd(AdRequest request)
		{
		}

		public bool IsLoaded()
		{
			return false;
		}

		public void Show()
		{
		}
	}
}
