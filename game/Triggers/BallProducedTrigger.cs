/*
 * A trigger that fires on the first BallProduced message whose ball category equals its own. The
 * category round-trips through JSON as an int, and the listener is removed once the trigger fires.
 */
using Welvalin.Balls.Enums;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.Shared.Utils;

namespace Welvalin.Triggers
{
    public sealed class BallProducedTrigger : Trigger
    {
        private const string BallCategoryKey = "BallCategory";

        public BallCategory BallCategory;

        public BallProducedTrigger()
        {
            Type = TriggerType.BallProduced;
        }

        public override JSONObject ToJson()
        {
            JSONObject json = base.ToJson();
            // Stored as an int, so renumbering BallCategory changes how saved triggers decode.
            json.AddField(BallCategoryKey, (int)BallCategory);
            return json;
        }
        
        protected override void FromJson(JSONObject @object)
        {
            base.FromJson(@object);
            BallCategory = (BallCategory) (int) @object[BallCategoryKey].i;
        }
        
        public override void BindListener()
        {
            if (IsTriggered)
                return;
            
            MonoSingleton<MessagingSystem>.Instance.AddListener(
                MessageType.BallProduced, 
                HandleBallProducedMessage, 
                ListenerPriority.HighLevel);
        }

        private bool HandleBallProducedMessage(IMessage msg)
        {
            if (IsTriggered)
                return false;

            var message = (BallProducedMessage)msg;
            if (message.BallCategory == BallCategory)
            {
                IsTriggered = true;
                MonoSingleton<MessagingSystem>.Instance.RemoveListener(
                    MessageType.BallProduced, 
                    HandleBallProducedMessage, 
                    ListenerPriority.HighLevel);
            }
            
            // Returns true only on the call that matched; a non-matching message returns false.
            return IsTriggered;
        }

    }
}
