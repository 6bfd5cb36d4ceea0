/*
 * Shared base for map interaction objects: it holds the config in Settings and the current Status,
 * answers status queries, and declares the save and damage hooks that subclasses implement.
 * Subclasses change Status and raise OnStatusChanged themselves, then call base.SetWorking, which
 * queues the built message and reports the repair to the statistics controller.
 */
using Facebook.MiniJSON;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages.InteractiveObjects;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Json;
using Welvalin.Map.InteractionObjects.Save;
using Welvalin.Services.DevToDevStatistic;
using Welvalin.Shared.Utils;
using System;

namespace Welvalin.Map.InteractionObjects.Models
{
    public abstract class InteractionBaseObject : IInteractionObject
    {
        public InteractionObjectBaseData Settings;
        public InteractionObjectStatus Status;

        /// <summary>
        /// Starts as an empty delegate, so subclasses can Invoke it without a null check; listeners
        /// add to it with +=.
        /// </summary>
        public Action<InteractionObjectStatus> OnStatusChanged = a => { };

        protected InteractionBaseObject()
        {
        }

        public abstract bool ShouldRecalculateLevelStatusesAfterBuilding { get; }

        public abstract InteractionObjectBaseSaveData CreateSaveData();

        /// <summary>
        /// Delay passed to the messaging system when SetWorking queues the built message; it is
        /// zero unless set.
        /// </summary>
        public float BuildEventDelay { get; set; }

        public abstract void SetDamaged();


        /// <summary>
        /// Changes no status on its own: subclasses call it after they set Working, and it only
        /// queues the built message and sends the repaired statistic.
        /// </summary>
        public virtual void SetWorking()
        {
            MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new InteractiveObjectBuildedMessage(Settings.Alias), BuildEventDelay);
            MonoSingleton<DevToDevController>.Instance.SendMge_ObjectRepaired(Settings.Alias);
        }

        public bool IsWorking()
        {
            return Status == InteractionObjectStatus.Working;
        }
        public bool IsDisabled()
        {
            return Status == InteractionObjectStatus.Disabled;
        }
        public bool IsDamaged()
        {
            return Status == InteractionObjectStatus.Damaged;
        }
    }
}
