/*
 * Internal scheduler interface, since it has no access modifier: register, schedule text at a
 * DateTime with an optional sound, and clear.
 */
namespace Welvalin.App.Notifications.Local.Interfaces
{
    using System;

    interface ILocalNotificationSystem
    {
        void RegisterForNotifications();
        void ScheduleNotification(DateTime fireDate, string text, string sound = null);
        void ClearNotifications();
    }
}
