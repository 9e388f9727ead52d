/*
 * Plain data holder for one notification: its id, delay before showing, texts, small and large
 * icons, icon tint and alert switches.
 */
using UnityEngine;
using System;

namespace Assets.SimpleAndroidNotifications
{
    public class NotificationParams
    {
        public int Id;
        public TimeSpan Delay;
        public string Title;
        public string Message;
        public string Ticker;
        public NotificationIcon SmallIcon;
        public Color SmallIconColor;
		public string LargeIcon;
        /// <summary>
        /// Sound, vibration and light all start switched on, so a caller must clear each one it
        /// wants off.
        /// </summary>
        public bool Sound = true;
        public bool Vibrate = true;
        public bool Light = true;
    }
}
