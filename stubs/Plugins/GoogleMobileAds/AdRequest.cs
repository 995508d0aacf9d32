// Stands in for the Google Mobile Ads (AdMob) plug-in: an ad request, built as the plug-in builds it; nothing is sent anywhere.
using System.Collections.Generic;
using GoogleMobileAds.Api.Mediation;

namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		internal List<string> Keywords { get; private set; }
		internal Gender? Gender { get; private set; }
		internal bool? TagForChildDirectedTreatment { get; private set; }
		internal List<MediationExtras> MediationExtras { get; private set; }

		private AdRequest(Builder inBuilder)
		{
			Keywords = new List<string>(inBuilder.Keywords);
			Gender = inBuilder.ChosenGender;
			TagForChildDirectedTreatment = inBuilder.ChildDirectedTreatmentTag;
			MediationExtras = new List<MediationExtras>(inBuilder.MediationExtras);
		}

		public class Builder
		{
			internal List<string> Keywords = new List<string>();
			internal Gender? ChosenGender;
			internal bool? ChildDirectedTreatmentTag;
			internal List<MediationExtras> MediationExtras = new List<MediationExtras>();

			public Builder AddKeyword(string inKeyword)
			{
				Keywords.Add(inKeyword);
				return this;
			}

			public Builder SetGender(Gender inGender)
			{
				ChosenGender = inGender;
				return this;
			}

			public Builder TagForChildDirectedTreatment(bool inTagForChildDirectedTreatment)
			{
				ChildDirectedTreatmentTag = inTagForChildDirectedTreatment;
				return this;
			}

			public Builder AddMediationExtras(MediationExtras inExtras)
			{
				MediationExtras.Add(inExtras);
				return this;
			}

			public AdRequest Build()
			{
				return new AdRequest(this);
			}
		}
	}
}
