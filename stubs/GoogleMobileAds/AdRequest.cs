// Stand-in for the Google Mobile Ads Unity plugin's AdRequest, its Builder and AdSize
// (GoogleMobileAds.Api): an empty request; AdSize is only named by src's client interfaces.
namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build()
			{
				return new AdRequest();
			}
		}
	}

	public class AdSize
	{
	}
}
