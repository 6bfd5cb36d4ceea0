/*
 * A trigger that fires when an InteractiveObjectBuilded message carries its object alias. On load,
 * GetRealIsTiggered also counts an object that MapManager finds and reports as working. The alias
 * is stored in JSON as an int, and the listener is removed after the first match.
 */
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.InteractiveObjects;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Utils;

namespace Welvalin.Triggers
{
    public class InteractionObjectBuildedTrigger : Trigger
    {
        private const string ObjectAliasKey = "ObjectAlias";
        
        public InteractionObjectAlias ObjectAlias;

        public InteractionObjectBuildedTrigger()
        {
            Type = TriggerType.InteractionObjectBuilded;
        }

        public override JSONObject ToJson()
        {
            JSONObject json = base.ToJson();
            // The alias enum is stored as an int, so renumbering it changes how saved triggers
            // decode.
            json.AddField(ObjectAliasKey, (int)ObjectAlias);
            return json;
        }
        
        protected override void FromJson(JSONObject @object)
        {
            base.FromJson(@object);
            ObjectAlias = (InteractionObjectAlias) (int) @object[ObjectAliasKey].i;
        }        
       
        public override void BindListener()
        {   
            if (IsTriggered)
                return;

            MonoSingleton<MessagingSystem>.Instance.AddListener(
                MessageType.InteractiveObjectBuilded, 
                HandleInteractiveObjectBuilded,
                ListenerPriority.HighLevel);
        }

        /// <summary>
        /// Result is saved state OR (object found AND working); an alias with no object on the map
        /// leaves only the saved state.
        /// </summary>
        public override bool GetRealIsTiggered(bool triggerStateFromSave)
        {
            var interactionObject = Game.MapManager.GetInteractionObjectByAlias(ObjectAlias);
            return triggerStateFromSave || (interactionObject != null && interactionObject.IsWorking());
        }
        
        private bool HandleInteractiveObjectBuilded(IMessage message)
        {
            if (IsTriggered)
                return false;

            var msg = (InteractiveObjectBuildedMessage)message;
            // Builds of other objects leave the trigger waiting and the listener registered.
            if (msg.ObjectAlias == ObjectAlias)
            {
                IsTriggered = true;
                MonoSingleton<MessagingSystem>.Instance.RemoveListener(
                    MessageType.InteractiveObjectBuilded, 
                    HandleInteractiveObjectBuilded,
                    ListenerPriority.HighLevel);
            }
            
            return false;
        }
    }
}
