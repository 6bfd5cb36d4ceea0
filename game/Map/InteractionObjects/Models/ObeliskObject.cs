/*
 * Obelisk on the map that only tracks a status. It starts Disabled, restores its Status from the
 * Obelisks save entry with the same alias, can be damaged only from Disabled, and can be repaired
 * only from Damaged. A repair raises OnStatusChanged before base.SetWorking queues the built
 * message, and it does not ask for level statuses to be recalculated.
 */
using System.Linq;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Json;
using Welvalin.Map.InteractionObjects.Save;

namespace Welvalin.Map.InteractionObjects.Models
{
    public class ObeliskObject : InteractionBaseObject
    {
        public ObeliskObject()
        {
            Status = InteractionObjectStatus.Disabled;
        }

        public ObeliskObject(InteractionObjectBaseData obeliskSettings, InteractionObjectsSaveData interactionObjectsSaveData)
            : this()
        {
            // The cast throws unless the config is ObeliskObjectData. Settings still holds it as
            // the base type, so GetSettings casts it back.
            Settings = (ObeliskObjectData) obeliskSettings;

            if (interactionObjectsSaveData.Obelisks == null)
                return;

            var saveData = interactionObjectsSaveData.Obelisks
                .FirstOrDefault(o => o.Alias == Settings.Alias);

            if (saveData == null)
                return;

            Status = saveData.Status;
        }

        public override bool ShouldRecalculateLevelStatusesAfterBuilding
        {
            get
            {
                return false;
            }
        }

        public override InteractionObjectBaseSaveData CreateSaveData()
        {
            return new ObeliskSaveData(this);
        }

        public ObeliskObjectData GetSettings()
        {
            return (ObeliskObjectData) Settings;
        }

        public override void SetDamaged()
        {
            if (Status != InteractionObjectStatus.Disabled)
                return;

            Status = InteractionObjectStatus.Damaged;
            OnStatusChanged.Invoke(Status);
        }

        /// <summary>
        /// Calls in any status other than Damaged are ignored, so repairing twice sends no second
        /// event.
        /// </summary>
        public override void SetWorking()
        {
            if (Status != InteractionObjectStatus.Damaged)
                return;

            Status = InteractionObjectStatus.Working;
            OnStatusChanged.Invoke(Status);

            base.SetWorking();
        }
    }
}
