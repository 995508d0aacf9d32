// Stands in for the Prime31 Etcetera plug-in for Android: the settings of one local notification.
namespace Prime31
{
	public class AndroidNotificationConfiguration
	{
		public long secondsFromNow;
		public string title;
		public string subtitle;
		public string tickerText;
		public string smallIcon;
		public string largeIcon;
		public int requestCode;
		public int cancelsNotificationId;
		public bool sound = true;
		public bool vibrate = true;

		public AndroidNotificationConfiguration(long inSecondsFromNow, string inTitle, string inSubtitle, string inTickerText)
		{
			secondsFromNow = inSecondsFromNow;
			title = inTitle;
			subtitle = inSubtitle;
			tickerText = inTickerText;
		}
	}
}
