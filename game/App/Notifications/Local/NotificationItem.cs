/*
 * Serializable notification entry, filled from Unity serialized data, holding a start interval, a
 * localization key for the body text and conditions that decide whether the entry may be used.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Welvalin.App.Notifications.Local
{
    [Serializable]
    public class NotificationItem
    {
        [SerializeField] private int _startInterval;
        [SerializeField] private string _bodyLocalizationKey;
        [SerializeField] private ConditionItem[] _conditionItems;

        public int StartInterval
        {
            get { return _startInterval; }
        }

        public string BodyLocalizationKey
        {
            get { return _bodyLocalizationKey; }
        }

        /// <summary>
        /// Returns true when there are no conditions or every condition reports satisfied; All
        /// stops at the first unsatisfied condition.
        /// </summary>
        public bool IsValid()
        {
            return _conditionItems.Length == 0 || _conditionItems.All(x => x.IsConditionSatisfied());
        }
    }
}
