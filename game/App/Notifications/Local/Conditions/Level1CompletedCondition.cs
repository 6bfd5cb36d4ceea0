/*
 * Checks whether the house with id 1 is opened and compares that with the expected flag.
 */
using Welvalin.App.Notifications.Local.Enums;
using Welvalin.App.Notifications.Local.Interfaces;
using static Welvalin.Shared.Scripts.Game;

namespace Welvalin.App.Notifications.Local.Conditions {
    public class Level1CompletedCondition : INotificationCondition {
        public LocalNotificationCondition Condition => LocalNotificationCondition.Level1Completed;
        public bool IsPositiveCondition { get; private set; }

        public Level1CompletedCondition(bool isPositiveCondition) {
            IsPositiveCondition = isPositiveCondition;
        }

        public bool IsSatisfied() {
            var house = MapManager.GetHouseById(1);
            // A missing house counts as not opened, so the negative condition holds and the
            // positive one does not.
            if (house == null) {
                return !IsPositiveCondition;
            }
            var opened = house.IsOpened();
            return (IsPositiveCondition && opened) || (!IsPositiveCondition && !opened);
        }
    }
}
