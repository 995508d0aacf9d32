// Stands in for the Google Mobile Ads (AdMob) plug-in: what a watched rewarded video grants.
using System;

namespace GoogleMobileAds.Api
{
	public class Reward : EventArgs
	{
		public string Type { get; set; }
		public double Amount { get; set; }
	}
}
