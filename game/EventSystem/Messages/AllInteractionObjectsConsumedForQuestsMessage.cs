/*
 * Message with a quest id, quest type and consumable, identified by
 * MessageType.AllInteractionObjectsConsumedForQuests.
 */
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Quests.Enums;

namespace Welvalin.EventSystem.Messages
{
    public sealed class AllInteractionObjectsConsumedForQuestsMessage: IMessage
    {
        public MessageType Type => MessageType.AllInteractionObjectsConsumedForQuests;
        public int QuestId { get; private set; }
        public QuestType QuestType { get; private set; }
        public InteractionObjectConsumable InteractionObjectConsumable { get; private set; }
        
        /// <summary>
        /// The arguments are stored as given with no checks. The properties have private setters
        /// and are assigned only here.
        /// </summary>
        public AllInteractionObjectsConsumedForQuestsMessage(int questsId, QuestType questType, InteractionObjectConsumable objectConsumable)
        {
            QuestId = questsId;
            QuestType = questType;
            InteractionObjectConsumable = objectConsumable;
        }
    }
}
