/*
 * Pairs a serialized condition kind with the expected bool for it. IsConditionSatisfied creates
 * the matching condition object on each call with _value as its positive flag. It returns that
 * object's IsSatisfied result, or false for a kind it does not handle.
 */
using System;
using Welvalin.App.Notifications.Local.Conditions;
using Welvalin.App.Notifications.Local.Enums;
using UnityEngine;

namespace Welvalin.App.Notifications.Local {
    [Serializable]
    public class ConditionItem {
        [SerializeField]
        LocalNotificationCondition _type;
        [SerializeField]
        bool _value;

        public bool IsConditionSatisfied() {
            switch (_type) {
                case LocalNotificationCondition.Level1Completed:
                    return new Level1CompletedCondition(_value).IsSatisfied();
                case LocalNotificationCondition.ResourceBuildingsWorking:
                    var condition = new ResourceBuildingsWorkingCondition(_value);
                    return condition.IsSatisfied();
                case LocalNotificationCondition.ChestAvailable:
                    // For example, ChestAvailable with _value false is satisfied only while no
                    // daily chest is available.
                    return new ChestAvailableCondition(_value).IsSatisfied();
                case LocalNotificationCondition.FirstNotificationSent:
                    return new FirstNotificationSentCondition(_value).IsSatisfied();
                default:
                    return false;
            }
        }
    }
}
