/*
 * Stands in for the local notification system in the editor: scheduling only writes the fire date
 * and text to the Unity console, while registering and clearing do nothing.
 */
using System;
using Welvalin.App.Notifications.Local.Interfaces;
using UnityEngine;

namespace Welvalin.App.Notifications.Local.Platform
{
    public class EditorLocalNotificationSystem : ILocalNotificationSystem
    {
        public void RegisterForNotifications()
        {
        }

        public void ScheduleNotification(DateTime fireDate, string text, string sound = null)
        {
            Debug.LogFormat("[LocalNotification]:  time: [" + fireDate + "] " + text);
        }

        public void ClearNotifications()
        {
        }
    }
}
