/*
 * Message naming the interaction object alias whose building finished, identified by
 * MessageType.AfterInteractionBuildingCompleted; only the constructor sets the alias.
 */
using Welvalin.Map.InteractionObjects.Enums;

namespace Welvalin.EventSystem.Messages
{
    public class AfterInteractionBuildingCompletedMessage : IMessage
    {
        public MessageType Type => MessageType.AfterInteractionBuildingCompleted;
        public InteractionObjectAlias ObjectAlias { get; private set; }

        public AfterInteractionBuildingCompletedMessage(InteractionObjectAlias objectAlias)
        {
            ObjectAlias = objectAlias;
        }
    }
}
