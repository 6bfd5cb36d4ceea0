/*
 * Completes when the interaction object with the given alias reaches Working status, checked at
 * startup and after each InteractiveObjectBuilded message.
 */
using Welvalin.EventSystem.Messages;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Models;
using static Welvalin.Shared.Scripts.Game;

namespace Welvalin.App.Achievments
{
    public class RepairAchievment : BaseAchievment
    {
        public RepairAchievment(AchievmentId id, InteractionObjectAlias objectAlias) : base(id)
        {
            ObjectAlias = objectAlias;
            Messeges.Add(MessageType.InteractiveObjectBuilded);
        }

        public InteractionObjectAlias ObjectAlias { get; private set; }

        protected override void CheckCondition()
        {
            var interactionBaseObject = MapManager.GetInteractionObjectByAlias(ObjectAlias);
            // An alias with no object on the map leaves the achievement pending until a later
            // message.
            if (interactionBaseObject == null)
            {
                return;
            }

            if (interactionBaseObject.Status == InteractionObjectStatus.Working)
            {
                CompleteAchievement();
            }
        }

        /// <summary>
        /// Among the achievements shown, only this one asks to be shared.
        /// </summary>
        public override bool NeedShare()
        {
            return true;
        }
    }
}
