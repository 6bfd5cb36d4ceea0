/*
 * Holds a message type and a value, sets no trigger Type, and binds no listener.
 */
using Welvalin.EventSystem.Messages;

namespace Welvalin.Triggers
{
    public class MessageListenerTrigger : Trigger
    {
        public MessageType MessageType;
        public int Value;

        public MessageListenerTrigger()
        {}

        public override void BindListener()
        {}
    }
}
