/*
 * Message reporting a chest's bonus type and whether it was opened for the first time, identified
 * by MessageType.ChestOpened.
 */
using Welvalin.Map.InteractionObjects.Enums;

namespace Welvalin.EventSystem.Messages.InteractiveObjects
{
    public class  ChestOpenedMessage: IMessage
    {
        public MessageType Type => MessageType.ChestOpened;

        /// <summary>
        /// Public readonly fields, so both values are fixed once the constructor has run.
        /// </summary>
        public readonly bool IsFirstTimeOpened;
        public readonly ChestBonusType ChestType;
        
        public ChestOpenedMessage(ChestBonusType chestbonusType, bool isFirstTimeOpened)
        {
            IsFirstTimeOpened = isFirstTimeOpened;
            ChestType = chestbonusType;
        }
    }
}
