// Stands in for the Google Mobile Ads (AdMob) plug-in: settings an ad request carries for a mediated ad network.
using System.Collections.Generic;

namespace GoogleMobileAds.Api.Mediation
{
	public abstract class MediationExtras
	{
		internal Dictionary<string, string> Extras = new Dictionary<string, string>();
	}
}
