/*
 * Map object that blocks a level. It starts Disabled, can move only from Disabled to Damaged and
 * from Damaged to Working, and restores its Status from the LevelBlockers save list entry with the
 * same alias. Unlike market places and obelisks, it asks for level statuses to be recalculated
 * after it is built.
 */
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Json;
using Welvalin.Map.InteractionObjects.Save;
using System.Linq;

namespace Welvalin.Map.InteractionObjects.Models
{
    public class LevelBlockerObject : InteractionBaseObject
    {
        public LevelBlockerObject()
        {
            Status = InteractionObjectStatus.Disabled;
        }

        public LevelBlockerObject(InteractionObjectBaseData levelBlockerSettings, InteractionObjectsSaveData interactionObjectsSaveData)
            : this()
        {
            // The cast throws unless the config is LevelBlockerData. Status stays Disabled when
            // there is no saved list or no entry with this alias.
            Settings = (LevelBlockerData) levelBlockerSettings;

            if (interactionObjectsSaveData.LevelBlockers == null)
                return;

            var saveData = interactionObjectsSaveData.LevelBlockers
                .FirstOrDefault(o => o.Alias == Settings.Alias);

            if (saveData == null)
                return;

            Status = saveData.Status;
        }

        public override bool ShouldRecalculateLevelStatusesAfterBuilding
        {
            get
            {
                return true;
            }
        }

        public override InteractionObjectBaseSaveData CreateSaveData()
        {
            return new LevelBlockerSaveData(this);
        }

        /// <summary>
        /// Only a Disabled blocker becomes Damaged; in any other status the call does nothing and
        /// no event fires.
        /// </summary>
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
    }

}
