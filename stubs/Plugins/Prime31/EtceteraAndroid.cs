// Stands in for the Prime31 Etcetera plug-in for Android (local notifications): scheduled notifications are kept in a
// list that tests can read, and each is logged.
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public static class EtceteraAndroid
	{
		/// <summary>
		/// The notifications now scheduled, in the order they were scheduled.
		/// </summary>
		public static readonly List<AndroidNotificationConfiguration> ScheduledNotifications = new List<AndroidNotificationConfiguration>();

		/// <summary>
		/// Replaces any scheduled notification with the same requestCode, as Android does; returns the requestCode.
		/// </summary>
		public static int scheduleNotification(AndroidNotificationConfiguration inConfig)
		{
			cancelNotification(inConfig.requestCode);
			ScheduledNotifications.Add(inConfig);
			Debug.Log("EtceteraAndroid.scheduleNotification: id " + inConfig.requestCode + " in " + inConfig.secondsFromNow + " s, \"" + inConfig.title + "\" / \"" + inConfig.subtitle + "\"");
			return inConfig.requestCode;
		}

		public static void cancelNotification(int inNotificationId)
		{
			ScheduledNotifications.RemoveAll(inConfig => inConfig.requestCode == inNotificationId);
		}

		public static void cancelAllNotifications()
		{
			ScheduledNotifications.Clear();
		}
	}
}
