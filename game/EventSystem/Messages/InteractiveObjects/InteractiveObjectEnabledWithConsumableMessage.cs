/*
 * Message naming an enabled interaction object with its consumable and a list of level ids,
 * identified by MessageType.InteractiveObjectEnabledWithConsumable.
 */
using Welvalin.Map.InteractionObjects.Enums;

namespace Welvalin.EventSystem.Messages.InteractiveObjects
{
    public class InteractiveObjectEnabledWithConsumableMessage : IMessage
    {
        public MessageType Type => MessageType.InteractiveObjectEnabledWithConsumable;
        public int[] LevelIds { get; private set; }
        public InteractionObjectConsumable InteractionObjectConsumable { get; private set; }
        public InteractionObjectAlias ObjectAlias { get; private set; }
        
        public InteractiveObjectEnabledWithConsumableMessage(int[] levelIds, InteractionObjectConsumable objectConsumable, InteractionObjectAlias objectAlias)
        {
            // The caller's array reference is stored, not copied, so later changes to that array
            // show through LevelIds. A null array is accepted as is.
            LevelIds = levelIds;
            InteractionObjectConsumable = objectConsumable;
            ObjectAlias = objectAlias;
        }
    }
}
