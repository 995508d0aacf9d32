// Stands in for the Google Mobile Ads (AdMob) plug-in: settings an ad request carries for a mediated ad network.
namespace GoogleMobileAds.Api.Mediation
{
	public abstract class MediationExtras
	{
	}
}
