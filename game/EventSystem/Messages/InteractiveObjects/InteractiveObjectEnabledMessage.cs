/*
 * Message naming an interaction object alias that became enabled, identified by
 * MessageType.InteractiveObjectEnabled and fixed at construction.
 */
using Welvalin.Map.InteractionObjects.Enums;

namespace Welvalin.EventSystem.Messages.InteractiveObjects
{
    public class InteractiveObjectEnabledMessage : IMessage
    {
        public MessageType Type => MessageType.InteractiveObjectEnabled;
        public InteractionObjectAlias ObjectAlias { get; private set; }
        
        public InteractiveObjectEnabledMessage(InteractionObjectAlias objectAlias)
        {
            ObjectAlias = objectAlias;
        }
    }
}
