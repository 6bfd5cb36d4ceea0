/*
 * Same payload as QuestCompleteMessage, a quest id and a QuestType, but dispatched under
 * QuestStarted so start and completion handlers stay apart.
 */
using Welvalin.Quests.Enums;

namespace Welvalin.EventSystem.Messages
{
    public class QuestStartedMessage : IMessage
    {
        public QuestStartedMessage(int questsId, QuestType questType)
        {
            QuestId = questsId;
            QuestType = questType;
        }

        #region IMessage implementation

        public MessageType Type
        {
            get { return MessageType.QuestStarted; }
        }

        public int QuestId { get; private set; }
        public QuestType QuestType { get; private set; }

        #endregion
    }
}
