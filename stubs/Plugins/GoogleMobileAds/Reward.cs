// Stands in for the Google Mobile Ads (AdMob) plug-in: what a watched rewarded video grants (the game reads nothing of it).
using System;

namespace GoogleMobileAds.Api
{
	public class Reward : EventArgs
	{
	}
}
