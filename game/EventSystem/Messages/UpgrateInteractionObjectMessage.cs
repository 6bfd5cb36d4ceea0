/*
 * Describes an interaction object by its type and alias, together with a target status. It is
 * dispatched to listeners registered under MessageType.UpgratInteractionObject.
 */
using Welvalin.Map.InteractionObjects.Enums;

namespace Welvalin.EventSystem.Messages
{
    public class UpgrateInteractionObjectMessage : IMessage
    {
        public UpgrateInteractionObjectMessage(
        InteractionObjectType objectType,
        InteractionObjectAlias objectAlias,
        InteractionObjectStatus objectTargetStatus)
        {
            ObjectType = objectType;
            ObjectAlias = objectAlias;
            // ObjectTargetStatus holds the status passed in by the caller. All three values are
            // assigned only here and are read-only afterwards.
            ObjectTargetStatus = objectTargetStatus;
        }

        #region IMessage implementation

        public MessageType Type
        {
            get { return MessageType.UpgratInteractionObject; }
        }

        public InteractionObjectType ObjectType { get; private set; }
        public InteractionObjectAlias ObjectAlias { get; private set; }
        public InteractionObjectStatus ObjectTargetStatus { get; private set; }

        #endregion   
    }
}
