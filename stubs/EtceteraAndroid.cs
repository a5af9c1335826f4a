// Stand-in for Prime31's Etcetera plug-in (Android local notifications): prints what is scheduled and cancelled.
using UnityEngine;

namespace Prime31
{
    public class AndroidNotificationConfiguration
    {
        public long secondsFromNow;
        public string title, subtitle, tickerText;
        public bool useExactTiming, sound, vibrate;
        public string smallIcon, largeIcon;

        public AndroidNotificationConfiguration(long secondsFromNow, string title, string subtitle, string tickerText)
        {
            this.secondsFromNow = secondsFromNow;
            this.title = title;
            this.subtitle = subtitle;
            this.tickerText = tickerText;
        }
    }

    public static class EtceteraAndroid
    {
        private static int nextId = 1;

        /// <summary>
        /// Only prints and returns counter ids starting at 1; the real plug-in schedules an Android
        /// system notification.
        /// </summary>
        public static int scheduleNotification(AndroidNotificationConfiguration config)
        {
            int id = nextId++;
            Engine.Print("[notification] scheduled #" + id + " in " + config.secondsFromNow + " s: " + config.title + " - " + config.subtitle);
            return id;
        }

        public static void cancelNotification(int id) { Engine.Print("[notification] cancelled #" + id); }
    }
}
