/*
 * Rebuilds the local reminder schedule whenever the app goes to the background. Awake sets up the
 * Android notification system, clearing pending notifications and registering. Each pause clears
 * them again and schedules every valid item in order of start interval. Each fire time is moved
 * out of the quiet hours and kept a minimum gap after the one before it, and the
 * first-notification condition is marked once anything is scheduled.
 */
using System;
using System.Linq;
using I2.Loc;
using Welvalin.App.Notifications.Local.Conditions;
using Welvalin.App.Notifications.Local.Interfaces;
using Welvalin.App.Notifications.Local.Platform;
using Welvalin.Shared.Utils;
using UnityEngine;

namespace Welvalin.App.Notifications.Local {
    public class LocalNotificationsManager : MonoSingleton<LocalNotificationsManager> {
        [SerializeField]
        NotificationItem[] _notificationItems;

        /// <summary>
        /// Quiet hours run from _disableTimeFrom across midnight to _disableTimeTo; with 22 and 10,
        /// only hours 10 through 21 count as valid.
        /// </summary>
        [SerializeField]
        int _disableTimeFrom = 22;

        [SerializeField]
        int _disableTimeTo = 10;

        ILocalNotificationSystem _notificationSystem;
        [SerializeField]
        int _minimumSecondsBetweenNotifications = 14400;

        protected override void Awake() {
            base.Awake();

            _notificationSystem = new AndroidLocalNotificationSystem();
            _notificationSystem.ClearNotifications();
            _notificationSystem.RegisterForNotifications();
        }

        public void Schedule() {
            _notificationSystem.ClearNotifications();
            var activeNotificationItems = _notificationItems.Where(notificationItem => notificationItem.IsValid()).OrderBy(notificationItem => notificationItem.StartInterval).ToList();
            if (activeNotificationItems.Count == 0) {
                return;
            }

            var prevFireDate = DateTime.Now;
            var curTime = DateTime.Now;
            foreach (var notificationItem in activeNotificationItems) {
                var fireDate = curTime.AddSeconds(notificationItem.StartInterval);
                if (!IsValidFireDate(fireDate)) {
                    fireDate = ModifyFireDate(fireDate);
                }
                var timeBetweenNotifications = fireDate.Subtract(prevFireDate).TotalSeconds;
                if (timeBetweenNotifications < _minimumSecondsBetweenNotifications) {
                    // Both branches land on prevFireDate plus the minimum gap. At 12:00 with a
                    // 3600 s item and a 14400 s minimum, 13:00 is only 3600 s after the previous
                    // date (now), so delta is 10800 s and the notification moves to 16:00.
                    var delta = (timeBetweenNotifications <= 0) ? _minimumSecondsBetweenNotifications : _minimumSecondsBetweenNotifications - timeBetweenNotifications;
                    fireDate = (timeBetweenNotifications <= 0 ? prevFireDate : fireDate).AddSeconds(delta);
                    if (!IsValidFireDate(fireDate)) {
                        fireDate = ModifyFireDate(fireDate);
                    }
                }
                prevFireDate = fireDate;
                var body = ScriptLocalization.Get(notificationItem.BodyLocalizationKey);
                _notificationSystem.ScheduleNotification(fireDate, body);
            }

            FirstNotificationSentCondition.MarkAsSent();
        }

        void OnApplicationPause(bool pauseStatus) {
            if (!pauseStatus) {
                return;
            }

            Schedule();
        }

        bool IsValidFireDate(DateTime dateTime) {
            return dateTime.Hour >= _disableTimeTo && dateTime.Hour < _disableTimeFrom;
        }

        DateTime ModifyFireDate(DateTime fireDate) {
            // Hours up to and including _disableTimeTo move to that same morning: with 10, 03:00
            // becomes 10:00 the same day, while 23:15 becomes 10:00 the next day.
            if (fireDate.Hour >= 0 && fireDate.Hour <= _disableTimeTo) {
                return fireDate.Date.Add(new TimeSpan(_disableTimeTo, 0, 0));
            }
            var tomorrow = fireDate.AddDays(1);
            return tomorrow.Date.Add(new TimeSpan(_disableTimeTo, 0, 0));
        }
    }
}
