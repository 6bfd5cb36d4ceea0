/*
 * Episode blocker object with the same Disabled, Damaged, Working progression as the other
 * interaction objects, restored by alias from the EpisodeBlockers save list.
 */
using System.Linq;
using Welvalin.EventSystem.Messages.InteractiveObjects;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Json;
using Welvalin.Map.InteractionObjects.Save;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Utils;
using UnityEngine;

namespace Welvalin.Map.InteractionObjects.Models
{
    public class EpisodeBlockerObject : InteractionBaseObject
    {
        private EpisodeBlockerObject()
        {
            Status = InteractionObjectStatus.Disabled;
        }
        
        /// <summary>
        /// Settings are stored without a cast, and a null save list or a missing alias leaves the
        /// default Disabled status.
        /// </summary>
        public EpisodeBlockerObject(InteractionObjectBaseData episodeBlockerSettings, InteractionObjectsSaveData interactionObjectsSaveData) : this()
        {
            Settings = episodeBlockerSettings;

            if (interactionObjectsSaveData.EpisodeBlockers == null)
                return;
            
            var saveData = interactionObjectsSaveData.EpisodeBlockers.FirstOrDefault(o => o.Alias == Settings.Alias);
            
            if (saveData == null)
                return;
            
            Status = saveData.Status;
        } 
       # region Internal Methods

        /// <summary>
        /// Unlike farms and decorations, working blockers ask for level statuses to be recalculated
        /// after building.
        /// </summary>
        public override bool ShouldRecalculateLevelStatusesAfterBuilding => true;

        public override InteractionObjectBaseSaveData CreateSaveData()
        {
            return new EpisodeBlockerSaveData(this);
        }

        /// <summary>
        /// Only a Disabled blocker can become Damaged; calls in any other status are ignored.
        /// </summary>
        public override void SetDamaged()
        {
            if (!IsDisabled())
                return;
            
            Status = InteractionObjectStatus.Damaged;
            OnStatusChanged(Status);
        }

        /// <summary>
        /// Only a Damaged blocker can become Working. The status change is announced before the
        /// base SetWorking runs.
        /// </summary>
        public override void SetWorking()
        {
            if (!IsDamaged())
                return;

            Status = InteractionObjectStatus.Working;
            OnStatusChanged(Status);
            base.SetWorking();
        }

        #endregion
    }
}
