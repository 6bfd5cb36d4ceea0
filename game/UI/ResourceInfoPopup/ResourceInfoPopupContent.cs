/*
 * Each time it is enabled, fills the hourly yield and remaining stock of one resource, summed over
 * every working farm of that resource type. The texts are not refreshed while the object stays
 * enabled.
 */
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Models;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using TMPro;
using UnityEngine;

namespace Welvalin.UI.ResourceInfoPopup
{
    public class ResourceInfoPopupContent : MonoBehaviour
    {
        [SerializeField] private ResourceType _resourceType;
        [SerializeField] private TextMeshProUGUI _perHour;
        [SerializeField] private TextMeshProUGUI _left;

        private void OnEnable()
        {
            var farms = MapManager.GetInteractionObjectsByBuildingType(InteractionObjectType.Farm);

            var resourcePerHour = 0;
            var resourcesLeft = 0;
            for (var i = 0; i < farms.Count; i++)
            {
                InteractionBaseObject iObject = farms[i];
                // Every Farm-type interaction object is cast to FarmObject; a non-FarmObject would
                // throw InvalidCastException.
                var farm = (FarmObject) iObject;
                
                if (!farm.IsWorking() || farm.GetSettings().ResourceType != _resourceType)
                    continue;
                
                var settings = farm.GetSettings();
                // Each farm's per-minute rate is turned into an hourly figure and rounded up on
                // its own. For example, 0.25 per minute gives 15 per hour.
                resourcePerHour += Mathf.CeilToInt(settings.ResourcesPerMinute * 60);
                // Remaining stock per farm is rounded up and clamped to 0..MaxResourcesCount. For
                // example, a maximum of 100 with 30.5 farmed gives 70, and an over-farmed farm
                // adds 0.
                resourcesLeft += Mathf.Clamp(Mathf.CeilToInt(settings.MaxResourcesCount - farm.FarmedCount), 0, settings.MaxResourcesCount);
            }
            
            _perHour.text = string.Format(I2.Loc.ScriptLocalization.Main.resource_panel_per_hour, resourcePerHour);
            _left.text = string.Format(I2.Loc.ScriptLocalization.Main.resource_panel_left_count, resourcesLeft);
        }
    }
}
