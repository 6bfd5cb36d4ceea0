/*
 * Schedules local notifications on Android through the SimpleAndroidNotifications plugin, turning
 * an absolute fire time into a delay from now and titling each notification with the localized app
 * name; registration does nothing and clearing cancels through the plugin.
 */
using System;
using Assets.SimpleAndroidNotifications;
using I2.Loc;
using Welvalin.App.Notifications.Local.Interfaces;

namespace Welvalin.App.Notifications.Local.Platform
{
    public class AndroidLocalNotificationSystem : ILocalNotificationSystem
    {
        public void RegisterForNotifications()
        {
        }

        public void ScheduleNotification(DateTime fireDate, string text, string sound = null)
        {
            // Delay is measured against local DateTime.Now, so fireDate is expected in local time:
            // a fireDate two hours ahead gives a two-hour delay. The sound argument is ignored and
            // sound is always on, and each call takes a fresh id from NotificationIdHandler.
            var notificationParams = new NotificationParams
            {
                Id = NotificationIdHandler.GetNotificationId(),
                Delay = fireDate.Subtract(DateTime.Now),
                Title = ScriptLocalization.Main.App_name,
                Message = text,
                Sound = true,
                SmallIcon = NotificationIcon.Message,
                LargeIcon = "app_icon",
                ExecuteMode = NotificationExecuteMode.Exact
            };

            NotificationManager.SendCustom(notificationParams);
        }

        public void ClearNotifications()
        {
            NotificationManager.CancelAll();
        }
    }
}
