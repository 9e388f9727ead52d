using UnityEngine;
using System;
using Assets.SimpleAndroidNotifications;

/// <summary>
/// Local notifications through SimpleAndroidNotifications. NOTIFICATIONS_ENABLED stores 1 for on,
/// which is the default.
/// </summary>
public class NotificationsManager
{
	static int lastId = 0;

	public static void InitializePushNotifications()
	{
		if (!PlayerPrefs.HasKey("NOTIFICATIONS_ENABLED"))
		{
			PlayerPrefs.SetInt("NOTIFICATIONS_ENABLED", 1);
		}
	}

	public static void InitializeNotificationServices()
	{
		Debug.Log("Notification services ready: " + IsNotificationsEnabled());
	}

	public static bool IsNotificationsEnabled()
	{
		return PlayerPrefs.GetInt("NOTIFICATIONS_ENABLED", 1) == 1;
	}

	/// <summary>
	/// Schedules a notification in the given minutes, unless notifications are turned off.
	/// </summary>
	public static void CreateLocalNotification(string text, int minutes)
	{
		if (!IsNotificationsEnabled())
		{
			return;
		}

		NotificationParams notification = new NotificationParams();
		notification.Id = ++lastId;
		notification.Delay = TimeSpan.FromMinutes(minutes);
		notification.Title = AppConfig.app_name;
		notification.Message = text;
		notification.Ticker = text;
		notification.SmallIcon = NotificationIcon.Heart;
		notification.SmallIconColor = Color.white;
		notification.LargeIcon = "app_icon";
		NotificationManager.SendCustom(notification);
	}

	public static void DisableNotifications()
	{
		NotificationManager.CancelAll();
	}
}
