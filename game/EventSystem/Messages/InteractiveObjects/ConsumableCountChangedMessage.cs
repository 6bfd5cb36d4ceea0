/*
 * Message carrying a consumable and a count, identified by MessageType.ConsumableCountChanged.
 */
using Welvalin.Map.InteractionObjects.Enums;

namespace Welvalin.EventSystem.Messages.InteractiveObjects
{
    public class ConsumableCountChangedMessage : IMessage
    {
        public MessageType Type => MessageType.ConsumableCountChanged;
        /// <summary>
        /// Plain public fields, unlike the private-set or readonly members of the other messages,
        /// so they can be changed after construction.
        /// </summary>
        public InteractionObjectConsumable Consumable;
        public int Count;
        
        public ConsumableCountChangedMessage(InteractionObjectConsumable consumable, int count)
        {
            Consumable = consumable;
            Count = count;
        }
    }
}
