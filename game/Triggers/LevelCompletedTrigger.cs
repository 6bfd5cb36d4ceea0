/*
 * A trigger that fires when a LevelComplete message names its level id. On load, GetRealIsTiggered
 * uses that same id to look up a house and counts an opened house as completion. The id
 * round-trips through JSON, and the handler unregisters itself on the first match.
 */
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.LevelMessages;
using Welvalin.Map.Houses.Models;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Utils;

namespace Welvalin.Triggers
{
    public class LevelCompletedTrigger : Trigger
    {
        private const string LevelIdKey = "LevelId";
        public int LevelId;

        public LevelCompletedTrigger()
        {
            Type = TriggerType.LevelCompleted;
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
                MessageType.LevelComplete, 
                HandleLevelCompleteMessage, 
                ListenerPriority.HighLevel);
        }
        
        /// <summary>
        /// LevelId is used as a house id here. No house gives the saved state; otherwise the result
        /// amounts to saved OR house opened. For example, saved false with an opened house gives
        /// true.
        /// </summary>
        public override bool GetRealIsTiggered(bool triggerStateFromSave)
        {
            HouseModel houseModel = Game.MapManager.GetHouseById(LevelId);
            if (houseModel == null) 
                return triggerStateFromSave;
            
            bool levelCompleted = houseModel.IsOpened();
            return (levelCompleted && !triggerStateFromSave) || triggerStateFromSave;
        }

        private bool HandleLevelCompleteMessage(IMessage msg)
        {
            if (IsTriggered)
                return false;

            var message = (LevelCompleteMessage)msg;
            // Completions of other levels are ignored and the listener stays.
            if (message.LevelId == LevelId)
            {
                IsTriggered = true;
                MonoSingleton<MessagingSystem>.Instance.RemoveListener(
                    MessageType.LevelComplete, 
                    HandleLevelCompleteMessage, 
                    ListenerPriority.HighLevel);
            }
            
            return false;
        }
    }
}
