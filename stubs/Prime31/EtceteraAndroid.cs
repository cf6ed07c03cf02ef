// Stand-in for Prime31's Etcetera (Android): local notifications kept in a list until cancelled; review prompts and toasts logged.
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	/// <summary>
	/// Phone services: nothing reaches a real phone; what would have been shown is logged and kept.
	/// </summary>
	public static class EtceteraAndroid
	{
		public class Notification
		{
			public int id;
			public long secondsFromNow;
			public string title;
			public string subtitle;
			public string tickerText;
		}

		/// <summary>
		/// Notifications scheduled and not yet cancelled.
		/// </summary>
		public static List<Notification> scheduledNotifications = new List<Notification>();

		/// <summary>
		/// The review prompts asked for, as "title: message".
		/// </summary>
		public static List<string> reviewPrompts = new List<string>();

		static int lastNotificationId;

		/// <summary>
		/// Returns the notification's id: the request code, or a new one when it is negative.
		/// </summary>
		public static int scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText, string extraData, string smallIcon, string largeIcon, int requestCode)
		{
			Notification notification = new Notification();
			notification.id = requestCode >= 0 ? requestCode : ++lastNotificationId;
			notification.secondsFromNow = secondsFromNow;
			notification.title = title;
			notification.subtitle = subtitle;
			notification.tickerText = tickerText;
			scheduledNotifications.Add(notification);
			Debug.Log("EtceteraAndroid.scheduleNotification " + notification.id + " in " + secondsFromNow + " s: " + title + " - " + subtitle);
			return notification.id;
		}

		public static void cancelNotification(int id)
		{
			scheduledNotifications.RemoveAll(n => n.id == id);
			Debug.Log("EtceteraAndroid.cancelNotification " + id);
		}

		public static void cancelAllNotifications()
		{
			scheduledNotifications.Clear();
			Debug.Log("EtceteraAndroid.cancelAllNotifications");
		}

		public static void askForReview(int launchesUntilPrompt, int hoursUntilFirstPrompt, int hoursBetweenPrompts, string title, string message, bool isAmazonAppStore)
		{
			reviewPrompts.Add(title + ": " + message);
			Debug.Log("EtceteraAndroid.askForReview: " + title + ": " + message);
		}

		public static void askForReviewNow(string title, string message, bool isAmazonAppStore)
		{
			reviewPrompts.Add(title + ": " + message);
			Debug.Log("EtceteraAndroid.askForReviewNow: " + title + ": " + message);
		}

		public static void showToast(string text, bool useShortDuration)
		{
			Debug.Log("EtceteraAndroid.showToast: " + text);
		}

		public static void enableImmersiveMode(bool shouldEnable)
		{
			Debug.Log("EtceteraAndroid.enableImmersiveMode: " + shouldEnable);
		}
	}
}
