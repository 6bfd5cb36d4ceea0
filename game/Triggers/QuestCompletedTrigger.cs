/*
 * A trigger that fires when a QuestComplete message matches both its quest id and its quest type.
 * Both values are written to JSON as ints after the base fields and read back in the same order.
 * The listener is registered only while unfired and is removed on the first match.
 */
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.Quests.Enums;
using Welvalin.Shared.Utils;

namespace Welvalin.Triggers
{
    public sealed class QuestCompletedTrigger : Trigger
    {
        private const string QuestIdKey = "QuestId";
        private const string QuestTypeKey = "QuestType";

        public int QuestId;
        public QuestType QuestType;

        public QuestCompletedTrigger()
        {
            Type = TriggerType.QuestCompleted;
        }

        public override JSONObject ToJson()
        {
            JSONObject json = base.ToJson();
            json.AddField(QuestIdKey, QuestId);
            // QuestType is stored as an int, so renumbering the enum changes how saved triggers
            // decode.
            json.AddField(QuestTypeKey, (int)QuestType);
            return json;
        }
        
        protected override void FromJson(JSONObject @object)
        {
            base.FromJson(@object);
            QuestId = (int) @object[QuestIdKey].i;
            QuestType = (QuestType) (int) @object[QuestTypeKey].i;
        }
        
        public override void BindListener()
        {   
            if (IsTriggered)
                return;

            MonoSingleton<MessagingSystem>.Instance.AddListener(
                MessageType.QuestComplete, 
                HandleQuestCompleteMessage, 
                ListenerPriority.HighLevel);
        }
        
        private bool HandleQuestCompleteMessage(IMessage msg)
        {
            if (IsTriggered)
                return false;

            var message = (QuestCompleteMessage)msg;
            // The same id under a different quest type does not match, so the id alone does not
            // identify the quest.
            if (message.QuestType == QuestType && message.QuestId == QuestId)
            {
                IsTriggered = true;
                MonoSingleton<MessagingSystem>.Instance.RemoveListener(
                    MessageType.QuestComplete, 
                    HandleQuestCompleteMessage, 
                    ListenerPriority.HighLevel);
            }           
            
            // Returns false on every path.
            return false;
        }
    }
}
