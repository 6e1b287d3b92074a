// Stand-in for the device's local notification service (not available here): keeps the notifications scheduled on it; none is shown.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class NotificationServices
    {
        // Fire time by notification id.
        static readonly Dictionary<int, DateTime> s_Scheduled = new Dictionary<int, DateTime>();

        // Schedules a notification delaySeconds from now; one with the same id is replaced.
        public static void ScheduleNotification(int id, long delaySeconds, string title, string text, bool sound, bool vibrate, bool lights)
        {
            s_Scheduled[id] = DateTime.Now.AddSeconds(delaySeconds);
        }

        public static void CancelAllLocalNotifications()
        {
            s_Scheduled.Clear();
        }
    }
}
