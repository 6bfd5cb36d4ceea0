/*
 * Sends a quest id and a QuestType under MessageType.QuestTakeMessage. It has the same shape as
 * the started and complete quest messages and differs only in its key.
 */
using Welvalin.Quests.Enums;

namespace Welvalin.EventSystem.Messages
{
    public class QuestTakeMessage : IMessage
    {

        public QuestTakeMessage(int questsId, QuestType questType)
        {
            QuestId = questsId;
            QuestType = questType;
        }

        #region IMessage implementation

        public MessageType Type
        {
            get { return MessageType.QuestTakeMessage; }
        }


        public int QuestId { get; private set; }
        public QuestType QuestType { get; private set; }

        #endregion
    }
}
