/*
 * A trigger that fires on a LevelCleaned message whose house settings id equals its LevelId. On
 * load, GetRealIsTiggered also counts a house that is allowed to play or is being cleaned. The id
 * round-trips through JSON, and the listener is removed after firing.
 */
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.Levels;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Utils;

namespace Welvalin.Triggers
{
    public sealed class LevelUnlockedTrigger : Trigger
    {
        private const string LevelIdKey = "LevelId";
       
        public int LevelId;

        public LevelUnlockedTrigger()
        {
            Type = TriggerType.LevelUnlocked;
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

            // Subscribes to LevelCleaned, not to a message type named for unlocking.
            MonoSingleton<MessagingSystem>.Instance.AddListener(
                MessageType.LevelCleaned, 
                HandleLevelUnlockMessage, 
                ListenerPriority.HighLevel);
        }

        public override bool GetRealIsTiggered(bool triggerStateFromSave)
        {
            var houseModel = Game.MapManager.GetHouseById(LevelId);
            // Amounts to saved OR (house found AND (allowed to play OR cleaning)); a missing house
            // leaves only the saved state.
            return (houseModel != null && (houseModel.IsAllowedToPlay() || houseModel.IsCleaning()) && !triggerStateFromSave) || triggerStateFromSave;
        }

        private bool HandleLevelUnlockMessage(IMessage msg)
        {
            if (IsTriggered)
                return false;

            var message = (LevelCleanedMessage)msg;
            // Matches on the id inside the message's house settings rather than on a separate
            // level id field.
            if (message.HouseModel.Settings.Id == LevelId)
            {
                IsTriggered = true;
                MonoSingleton<MessagingSystem>.Instance.RemoveListener(
                    MessageType.LevelCleaned, 
                    HandleLevelUnlockMessage, 
                    ListenerPriority.HighLevel);
            }
            
            return false;
        }
    }
}
