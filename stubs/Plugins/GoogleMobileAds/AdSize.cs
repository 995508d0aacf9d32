// Stands in for the Google Mobile Ads (AdMob) plug-in: a banner size.
namespace GoogleMobileAds.Api
{
	public class AdSize
	{
		/// <summary>
		/// Full screen width, height chosen by the device.
		/// </summary>
		public static readonly AdSize SmartBanner = new AdSize();

		private AdSize()
		{
		}
	}
}
