// Stand-in for the TNK Ad Unity plugin (TnkAd.Plugin): purchases are reported nowhere and no
// interstitial ad is ever prepared or shown.
namespace TnkAd
{
	public class Plugin
	{
		static readonly Plugin s_Instance = new Plugin();

		public static Plugin Instance
		{
			get { return s_Instance; }
		}

		public void buyCompleted(string itemName)
		{
		}

		public void prepareInterstitialAd(string logic)
		{
		}

		public void prepareInterstitialAd(string logic, string handlerObject)
		{
		}

		public void showInterstitialAd()
		{
		}
	}
}
