/*
 * Market place on the map with an upgrade Level that indexes its configured Levels array. It
 * follows the same path from Disabled to Damaged to Working as the other interaction objects, and
 * it restores Level and Status from the MarketPlaces save entry with the same alias.
 * MarketExchangePositionManager reads Level and Status to decide which exchange positions to
 * offer.
 */
using System.Linq;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Json;
using Welvalin.Map.InteractionObjects.Save;

namespace Welvalin.Map.InteractionObjects.Models
{
    [System.Serializable]
    public class MarketPlaceObject : InteractionBaseObject
    {
        /// <summary>
        /// Zero-based index into GetSettings().Levels; levels 0 through Level are unlocked.
        /// </summary>
        public int Level;

        public MarketPlaceObject()
        {
            Level = 0;
            Status = InteractionObjectStatus.Disabled;
        }

        public MarketPlaceObject(InteractionObjectBaseData marketPlaceData, InteractionObjectsSaveData interactionObjectsSaveData)
            : this()
        {
            // The cast throws unless the config is MarketPlaceData. When no alias matches, Level
            // stays 0 and Status stays Disabled.
            Settings = (MarketPlaceData) marketPlaceData;

            if (interactionObjectsSaveData.MarketPlaces == null)
                return;

            var saveData = interactionObjectsSaveData.MarketPlaces
                .FirstOrDefault(o => o.Alias == Settings.Alias);

            if (saveData == null)
                return;

            Level = saveData.Level;
            Status = saveData.Status;
        }

        public override bool ShouldRecalculateLevelStatusesAfterBuilding
        {
            get
            {
                return false;
            }
        }

        public MarketPlaceData GetSettings()
        {
            return (MarketPlaceData) Settings;
        }

        public override InteractionObjectBaseSaveData CreateSaveData()
        {
            return new MarketPlaceSaveData(this);
        }

        public override void SetDamaged()
        {
            if (Status != InteractionObjectStatus.Disabled)
                return;

            Status = InteractionObjectStatus.Damaged;
            OnStatusChanged.Invoke(Status);
        }

        public override void SetWorking()
        {
            if (Status != InteractionObjectStatus.Damaged)
                return;

            Status = InteractionObjectStatus.Working;
            OnStatusChanged.Invoke(Status);

            base.SetWorking();
        }

        public bool HasAvailableUpgrade()
        {
            // Example: with 3 configured levels, Levels 0 and 1 can upgrade and Level 2 cannot.
            return Level + 1 < GetSettings().Levels.Length;
        }


        public void UpgradeLevel()
        {
            // Has no bound check; test HasAvailableUpgrade before calling.
            Level += 1;
        }
    }
}
