// Stand-in for the Simple Android Notifications plug-in (Assets.SimpleAndroidNotifications): posts nothing, keeps what was scheduled.
// Its icon and execute-mode enums ship with the game's own files, so they are held here as System.Enum.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public class NotificationParams
    {
        public int Id;
        public TimeSpan Delay;
        public string Title;
        public string Message;
        public bool Sound;
        public Enum SmallIcon;
        public string LargeIcon;
        public Enum ExecuteMode;
    }

    public static class NotificationManager
    {
        public static readonly List<NotificationParams> Scheduled = new List<NotificationParams>();

        static NotificationManager()
        {
            Engine.Resetting += Scheduled.Clear;
        }

        public static void SendCustom(NotificationParams notificationParams) => Scheduled.Add(notificationParams);

        public static void CancelAll() => Scheduled.Clear();
    }

    public static class NotificationIdHandler
    {
        static int _lastId;

        static NotificationIdHandler()
        {
            Engine.Resetting += () => _lastId = 0;
        }

        public static int GetNotificationId() => ++_lastId;
    }
}
