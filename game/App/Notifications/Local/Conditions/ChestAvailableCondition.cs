/*
 * Compares daily chest availability with the expected flag. A positive condition holds while a
 * chest is available, and a negative one holds while none is.
 */
using Welvalin.App.Notifications.Local.Enums;
using Welvalin.App.Notifications.Local.Interfaces;
using static Welvalin.Shared.Scripts.Game;

namespace Welvalin.App.Notifications.Local.Conditions {
    public class ChestAvailableCondition : INotificationCondition {
        public LocalNotificationCondition Condition => LocalNotificationCondition.ChestAvailable;
        public bool IsPositiveCondition { get; private set; }

        public ChestAvailableCondition(bool isPositiveCondition) {
            IsPositiveCondition = isPositiveCondition;
        }

        public bool IsSatisfied() {
            var chestAvailable = MapManager.DailyChest.IsAvalilable();
            // Equivalent to chestAvailable == IsPositiveCondition.
            return (IsPositiveCondition && chestAvailable) || (!IsPositiveCondition && !chestAvailable);
        }
    }
}
