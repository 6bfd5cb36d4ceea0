/*
 * A trigger that fires when an EnterToEpisode message, read as an OpenEpisodeMessage, carries its
 * episode id, or for any episode when its id is 0. The id round-trips through JSON, and the
 * listener is removed after firing.
 */
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.Shared.Utils;

namespace Welvalin.Triggers
{
    public sealed class OpenEpisodeTrigger : Trigger
    {
        private const string EpisodeIdkey = "EpisodeId";
        
        public int EpisodeId;

        public OpenEpisodeTrigger()
        {
            Type = TriggerType.OpenEpisode;
        }

        public override JSONObject ToJson()
        {
            JSONObject json = base.ToJson();
            json.AddField(EpisodeIdkey, EpisodeId);
            return json;
        }
        
        protected override void FromJson(JSONObject @object)
        {
            base.FromJson(@object);
            EpisodeId = (int) @object[EpisodeIdkey].i;
        }
        
        public override void BindListener()
        {   
            if (IsTriggered)
                return;

            MonoSingleton<MessagingSystem>.Instance.AddListener(
                MessageType.EnterToEpisode, 
                HandleOpenEpisodeMessage, 
                ListenerPriority.HighLevel);
        }
        
        private bool HandleOpenEpisodeMessage(IMessage msg)
        {
            if (IsTriggered)
                return false;

            var message = (OpenEpisodeMessage)msg;
            // Only exactly 0 is a wildcard here; a negative EpisodeId matches only a message with
            // that same id.
            if (message.EpisodeId == EpisodeId || EpisodeId == 0)
            {
                IsTriggered = true;
                MonoSingleton<MessagingSystem>.Instance.RemoveListener(
                    MessageType.EnterToEpisode, 
                    HandleOpenEpisodeMessage, 
                    ListenerPriority.HighLevel);
            }           
            
            // Returns false whether or not the trigger fired.
            return false;
        }
    }
}
