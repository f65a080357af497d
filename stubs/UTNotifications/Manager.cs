// Stand-in for UTNotifications: a notification scheduled is recorded and logged; none is shown.
using System;
using System.Collections.Generic;

namespace UTNotifications
{
    public class Manager
    {
        static readonly Manager s_instance = new Manager();
        readonly Dictionary<int, string> m_scheduled = new Dictionary<int, string>();

        public static Manager Instance
        {
            get { return s_instance; }
        }

        /// <summary> A notification with the id of one already scheduled replaces it. </summary>
        public void ScheduleNotification(DateTime triggerDateTime, string title, string text, int id, IDictionary<string, string> userData = null, string notificationProfile = null, int badgeNumber = -1)
        {
            m_scheduled[id] = title + ": " + text;
            UnityEngine.Debug.Log("Notification at " + triggerDateTime.ToString("u") + " (" + notificationProfile + "): " + m_scheduled[id]);
        }
    }
}
