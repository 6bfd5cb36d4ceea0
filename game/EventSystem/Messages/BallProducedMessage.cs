/*
 * Message carrying the category of a produced ball, identified by MessageType.BallProduced and
 * fixed at construction.
 */
using Welvalin.Balls.Enums;

namespace Welvalin.EventSystem.Messages
{
    public class BallProducedMessage : IMessage
    {
        public MessageType Type => MessageType.BallProduced;
        public BallCategory BallCategory { get; private set; }

        public BallProducedMessage(BallCategory category)
        {
            BallCategory = category;
        }
    }
}
