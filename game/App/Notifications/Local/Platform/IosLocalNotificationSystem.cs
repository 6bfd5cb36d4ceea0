using System;
using Welvalin.App.Notifications.Local.Interfaces;

namespace Welvalin.App.Notifications.Local.Platform
{
    /// <summary>
    /// Satisfies ILocalNotificationSystem with empty method bodies, so registering, scheduling and
    /// clearing have no effect when this implementation is used.
    /// </summary>
    public class IosLocalNotificationSystem : ILocalNotificationSystem
    {
        public void RegisterForNotifications()
        {
        }

        public void ScheduleNotification(DateTime fireDate, string text, string sound = null)
        {
        }

        public void ClearNotifications()
        {
        }
    }
}
