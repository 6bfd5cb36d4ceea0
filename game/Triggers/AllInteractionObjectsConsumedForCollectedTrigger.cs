/*
 * A save-persisted trigger that fires once an AllInteractionObjectsConsumedForQuests message
 * arrives matching its quest id, its quest type and its consumable, all three together. The three
 * values are written to JSON as ints after the base fields and read back in the same way.
 * BindListener registers the handler only while the trigger has not fired, and the handler
 * unregisters itself on the first match.
 */
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Quests.Enums;
using Welvalin.Shared.Utils;

namespace Welvalin.Triggers
{
    public class AllInteractionObjectsConsumedForCollectedTrigger : Trigger
    {
        /// <summary>
        /// ToJson and FromJson share these keys; renaming one stops saved triggers from reading
        /// back.
        /// </summary>
        private const string QuestIdKey = "QuestId";
        private const string QuestTypeKey = "QuestType";
        private const string InteractionObjectConsumableKey = "InteractionObjectConsumable";
        
        public int QuestId;
        public QuestType QuestType;
        public InteractionObjectConsumable InteractionObjectConsumable;

        public AllInteractionObjectsConsumedForCollectedTrigger()
        {
            Type = TriggerType.AllInteractionObjectsConsumedForQuestsCollected;
        }
        
        public override JSONObject ToJson()
        {
            JSONObject json = base.ToJson();
            json.AddField(QuestIdKey, QuestId);
            // Enums are stored as their int values, so reordering or renumbering the enum changes
            // what already saved data decodes to.
            json.AddField(QuestTypeKey, (int)QuestType);
            json.AddField(InteractionObjectConsumableKey, (int)InteractionObjectConsumable);
            return json;
        }
        
        protected override void FromJson(JSONObject @object)
        {
            base.FromJson(@object);
            QuestId = (int) @object[QuestIdKey].i;
            QuestType = (QuestType) (int) @object[QuestTypeKey].i;
            InteractionObjectConsumable = (InteractionObjectConsumable) (int) @object[InteractionObjectConsumableKey].i;
        }
        
        public override void BindListener()
        {   
            // An already fired trigger, for example one restored from a save, never registers a
            // listener.
            if (IsTriggered)
                return;

            MonoSingleton<MessagingSystem>.Instance.AddListener(
                MessageType.AllInteractionObjectsConsumedForQuests, 
                HandleLevelCompleteMessage, 
                ListenerPriority.HighLevel);
        }
        
        private bool HandleLevelCompleteMessage(IMessage msg)
        {
            if (IsTriggered)
                return false;

            var message = (AllInteractionObjectsConsumedForQuestsMessage)msg;
            // A message that differs in any one of the three values leaves the trigger waiting and
            // the listener in place.
            if (message.QuestType == QuestType && 
                message.QuestId == QuestId && 
                message.InteractionObjectConsumable == InteractionObjectConsumable)
            {
                IsTriggered = true;
                MonoSingleton<MessagingSystem>.Instance.RemoveListener(
                    MessageType.AllInteractionObjectsConsumedForQuests, 
                    HandleLevelCompleteMessage, 
                    ListenerPriority.HighLevel);
            }           
            
            // Returns false on every path, whether or not the message matched.
            return false;
        }
    }
}
