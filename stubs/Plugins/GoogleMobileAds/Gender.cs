// Stands in for the Google Mobile Ads (AdMob) plug-in: the gender an ad request may carry.
namespace GoogleMobileAds.Api
{
	public enum Gender
	{
		Unknown
	}
}
