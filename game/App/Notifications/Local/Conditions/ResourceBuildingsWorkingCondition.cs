/*
 * Checks whether any farm on the map is working with resources still left to collect, and compares
 * that with the expected flag.
 */
using System.Linq;
using Welvalin.App.Notifications.Local.Enums;
using Welvalin.App.Notifications.Local.Interfaces;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Models;
using static Welvalin.Shared.Scripts.Game;

namespace Welvalin.App.Notifications.Local.Conditions {
    public class ResourceBuildingsWorkingCondition : INotificationCondition {
        public LocalNotificationCondition Condition => LocalNotificationCondition.ResourceBuildingsWorking;
        public bool IsPositiveCondition { get; private set; }

        public ResourceBuildingsWorkingCondition(bool isPositiveCondition) {
            IsPositiveCondition = isPositiveCondition;
        }

        public bool IsSatisfied() {
            var farms = MapManager.GetInteractionObjectsByBuildingType(InteractionObjectType.Farm);
            var farmsWorking = false;
            // Cast throws InvalidCastException if an object returned for the Farm type is not a
            // FarmObject. The loop stops at the first farm that qualifies.
            foreach (var farmModel in farms.Cast<FarmObject>()) {
                if (farmModel.IsWorking() && !farmModel.AllResourcesCollected()) {
                    farmsWorking = true;
                    break;
                }
            }
            // With no farms, farmsWorking stays false, so only the negative condition holds.
            return (IsPositiveCondition && farmsWorking) || (!IsPositiveCondition && !farmsWorking);
        }
    }
}
