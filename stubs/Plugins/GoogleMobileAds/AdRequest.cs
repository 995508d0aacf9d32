// Stands in for the Google Mobile Ads (AdMob) plug-in: an ad request; the stand-in serves ads to any request, so what it
// carries is not kept.
using GoogleMobileAds.Api.Mediation;

namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		private AdRequest()
		{
		}

		public class Builder
		{
			public Builder AddKeyword(string inKeyword)
			{
				return this;
			}

			public Builder SetGender(Gender inGender)
			{
				return this;
			}

			public Builder TagForChildDirectedTreatment(bool inTagForChildDirectedTreatment)
			{
				return this;
			}

			public Builder AddMediationExtras(MediationExtras inExtras)
			{
				return this;
			}

			public AdRequest Build()
			{
				return new AdRequest();
			}
		}
	}
}
