/*
 * A trigger that fires on an EnterToLevel message for its level id, or for any level when its id
 * is zero or negative. The id round-trips through JSON, and the listener is removed after firing.
 */
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.LevelMessages;
using Welvalin.Shared.Utils;

namespace Welvalin.Triggers
{
    public class EnterToLevelTrigger : Trigger
    {
        private const string LevelIdKey = "LevelId";
        public int LevelId;

        public EnterToLevelTrigger() 
        {
            Type = TriggerType.EnterToLevel;
        }

        public override JSONObject ToJson()
        {
            JSONObject json = base.ToJson();
            json.AddField(LevelIdKey, LevelId);
            return json;
        }
        
        protected override void FromJson(JSONObject @object)
        {
            base.FromJson(@object);
            LevelId = (int) @object[LevelIdKey].i;
        }
        
        public override void BindListener()
        {   
            if (IsTriggered)
                return;

            MonoSingleton<MessagingSystem>.Instance.AddListener(
                MessageType.EnterToLevel, 
                HandleEnterToLevelMessage, 
                ListenerPriority.HighLevel);
        }
        
        private bool HandleEnterToLevelMessage(IMessage msg)
        {
            if (IsTriggered)
                return false;

            var message = (EnterToLevelMessage)msg;
            // A LevelId of 0 or below acts as a wildcard; for example, with LevelId 0, entering
            // level 7 fires the trigger.
            if (message.LevelId == LevelId || LevelId <= 0)
            {
                IsTriggered = true;
                MonoSingleton<MessagingSystem>.Instance.RemoveListener(
                    MessageType.EnterToLevel, 
                    HandleEnterToLevelMessage, 
                    ListenerPriority.HighLevel);
            }           
            
            // Returns false whether or not the trigger fired.
            return false;
        }
    }
}
