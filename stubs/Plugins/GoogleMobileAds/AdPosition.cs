// Stands in for the Google Mobile Ads (AdMob) plug-in: where a banner sits on the screen.
namespace GoogleMobileAds.Api
{
	public enum AdPosition
	{
		Bottom
	}
}
