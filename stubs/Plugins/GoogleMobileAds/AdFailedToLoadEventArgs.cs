// Stands in for the Google Mobile Ads (AdMob) plug-in: what a failed ad load reports.
using System;

namespace GoogleMobileAds.Api
{
	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message { get; set; }
	}
}
