/*
 * A trigger that fires when a SocialNetworkConnected message names its social network. On load,
 * GetRealIsTiggered also consults RequestsManager's local data, but only for Facebook. The network
 * is stored in JSON as an int, and the listener is removed after the first match.
 */
using Welvalin.App.Server.Managers;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.InteractiveObjects;
using Welvalin.Shared.Utils;

namespace Welvalin.Triggers
{
    public class SocialNetworkConnectedTrigger : Trigger
    {
        private const string SocialNetworkKey = "SocialNetwork";
        
        public Enums.SocialNetworkType SocialNetwork;

        public SocialNetworkConnectedTrigger()
        {
            Type = TriggerType.SocialNetworkConnected;
        }

        public override JSONObject ToJson()
        {
            JSONObject json = base.ToJson();
            // The network enum is stored as an int, so renumbering SocialNetworkType changes how
            // saved triggers decode.
            json.AddField(SocialNetworkKey, (int)SocialNetwork);
            return json;
        }
        
        protected override void FromJson(JSONObject @object)
        {
            base.FromJson(@object);
            SocialNetwork = (Enums.SocialNetworkType) (int) @object[SocialNetworkKey].i;
        }        
       
        public override void BindListener()
        {   
            if (IsTriggered)
                return;

            MonoSingleton<MessagingSystem>.Instance.AddListener(
                MessageType.SocialNetworkConnected, 
                HandleSocialNetworkConnected,
                ListenerPriority.HighLevel);
        }
        
        /// <summary>
        /// For Facebook the result amounts to saved OR currently connected according to local data;
        /// every other network returns only the saved state, so a connection made earlier is not
        /// detected on load.
        /// </summary>
        public override bool GetRealIsTiggered(bool triggerStateFromSave)
        {
            switch (SocialNetwork)
            {
                case Enums.SocialNetworkType.Facebook:
                    var isFacebookConnect = MonoSingleton<RequestsManager>.Instance.LocalDataManager.IsFbConnected();
                    return (isFacebookConnect && !triggerStateFromSave) || triggerStateFromSave;

                default:
                    return triggerStateFromSave;
            }
        }
        
        private bool HandleSocialNetworkConnected(IMessage message)
        {
            if (IsTriggered)
                return false;

            var msg = (SocialNetworkConnectedMessage)message;
            // Connections to other networks leave the trigger waiting and the listener registered.
            if (msg.SocialNetwork == SocialNetwork)
            {
                IsTriggered = true;
                MonoSingleton<MessagingSystem>.Instance.RemoveListener(
                    MessageType.SocialNetworkConnected, 
                    HandleSocialNetworkConnected,
                    ListenerPriority.HighLevel);
            }
            
            return false;
        }
    }
}
