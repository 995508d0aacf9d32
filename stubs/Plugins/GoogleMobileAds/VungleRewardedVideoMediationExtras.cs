// Stands in for the Vungle mediation adapter of the Google Mobile Ads (AdMob) plug-in: the Vungle settings of an ad
// request, which no ad network reads here.
namespace GoogleMobileAds.Api.Mediation.Vungle
{
	public class VungleRewardedVideoMediationExtras : MediationExtras
	{
		public void SetAllPlacements(string[] inPlacements)
		{
		}

		public void SetUserId(string inUserId)
		{
		}
	}
}
