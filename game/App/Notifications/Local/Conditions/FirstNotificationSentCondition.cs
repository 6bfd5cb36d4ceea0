/*
 * Records the first sent notification as a PlayerPrefs key. MarkAsSent stores the current Unix
 * timestamp under it, while IsSatisfied only checks whether the key exists and compares that with
 * the expected flag.
 */
using Welvalin.App.Notifications.Local.Enums;
using Welvalin.App.Notifications.Local.Interfaces;
using UnityEngine;

namespace Welvalin.App.Notifications.Local.Conditions {
    public class FirstNotificationSentCondition : INotificationCondition {
        const string Key = "First_Notification_Sent";

        public LocalNotificationCondition Condition => LocalNotificationCondition.FirstNotificationSent;
        public bool IsPositiveCondition { get; private set; }

        public FirstNotificationSentCondition(bool isPositiveCondition) {
            IsPositiveCondition = isPositiveCondition;
        }

        public bool IsSatisfied() {
            // Only the key's presence matters; the stored timestamp is never read here.
            var sendBefore = PlayerPrefs.HasKey(Key);
            return (IsPositiveCondition && sendBefore) || (!IsPositiveCondition && !sendBefore);
        }

        public static void MarkAsSent() {
            PlayerPrefs.SetInt(Key, Shared.Scripts.Game.CurrentUnixTimestamp());
        }
    }
}
