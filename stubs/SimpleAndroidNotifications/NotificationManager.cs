// Stand-in for the SimpleAndroidNotifications plugin: keeps the scheduled notifications in a list
// and prints them.
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public enum NotificationIcon { Heart }

    public static class NotificationManager
    {
        public static readonly List<NotificationParams> scheduled = new List<NotificationParams>();

        public static void SendCustom(NotificationParams notificationParams)
        {
            scheduled.Add(notificationParams);
            Debug.Log("Notification in " + notificationParams.Delay.TotalMinutes + " min: " + notificationParams.Message);
        }

        public static void CancelAll()
        {
            scheduled.Clear();
            Debug.Log("Notifications cancelled");
        }
    }
}
