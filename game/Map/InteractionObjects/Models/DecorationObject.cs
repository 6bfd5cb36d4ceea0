/*
 * Decoration object with a status that moves one way: Disabled, then Damaged, then Working. Each
 * step fires OnStatusChanged. The saved status is restored from the save entry whose alias matches
 * the settings.
 */
using System.Linq;
using Welvalin.EventSystem.Messages.InteractiveObjects;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Json;
using Welvalin.Map.InteractionObjects.Save;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Settings;
using Welvalin.Shared.Utils;
using UnityEngine;

namespace Welvalin.Map.InteractionObjects.Models
{
    public class DecorationObject : InteractionBaseObject
    {
        /// <summary>
        /// Every instance starts Disabled, and the other constructor chains here so a missing save
        /// entry keeps that default.
        /// </summary>
        public DecorationObject()
        {
            Status = InteractionObjectStatus.Disabled;
        }
        
        /// <summary>
        /// The cast requires DecorationObjectData; other settings types throw InvalidCastException.
        /// A null save list or a missing alias leaves the status Disabled.
        /// </summary>
        public DecorationObject(InteractionObjectBaseData decorationSettings, InteractionObjectsSaveData interactionObjectsSaveData) : this()
        {
            Settings = (DecorationObjectData) decorationSettings;

            if (interactionObjectsSaveData.DecorationObjects == null)
                return;
            
            var saveData = interactionObjectsSaveData.DecorationObjects.FirstOrDefault(o => o.Alias == Settings.Alias);
            
            if (saveData == null)
                return;
            
            Status = saveData.Status;
        } 
       # region Internal Methods

        /// <summary>
        /// Finishing a decoration does not ask for level statuses to be recalculated.
        /// </summary>
        public override bool ShouldRecalculateLevelStatusesAfterBuilding => false;

        public override InteractionObjectBaseSaveData CreateSaveData()
        {
            return new DecorationObjectSaveData(this);
        }

        /// <summary>
        /// Only a Disabled object can become Damaged; calls in any other status are ignored.
        /// </summary>
        public override void SetDamaged()
        {
            if (Status != InteractionObjectStatus.Disabled)
                return;
            
            Status = InteractionObjectStatus.Damaged;
            OnStatusChanged(Status);
        }

        /// <summary>
        /// Only a Damaged object can become Working. The status change is announced before the base
        /// SetWorking runs.
        /// </summary>
        public override void SetWorking()
        {
            if (Status != InteractionObjectStatus.Damaged)
                return;

            Status = InteractionObjectStatus.Working;
            OnStatusChanged(Status);
            base.SetWorking();
        }

        #endregion
    }
}
