// Stands in for the Vungle mediation adapter of the Google Mobile Ads (AdMob) plug-in: the Vungle settings of an ad request.
namespace GoogleMobileAds.Api.Mediation.Vungle
{
	public class VungleRewardedVideoMediationExtras : MediationExtras
	{
		public void SetAllPlacements(string[] inPlacements)
		{
			Extras["all_placements"] = string.Join(",", inPlacements);
		}

		public void SetUserId(string inUserId)
		{
			Extras["user_id"] = inUserId;
		}
	}
}
