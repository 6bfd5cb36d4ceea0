/*
 * A trigger that fires once the player holds enough of the consumable that an interaction object's
 * repair price requires. The object is found by alias through MapManager, and the needed
 * consumable type and count come from its repair settings. On load, GetRealIsTiggered compares
 * that price against the saved repair consumables. While the trigger is live,
 * ConsumableCountChanged messages are compared against the same price.
 */
using System.Linq;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.InteractiveObjects;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Models;
using Welvalin.Shared.Scripts.Save.Controllers;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Utils;

namespace Welvalin.Triggers
{
    public class EnoughConsumableTrigger : Trigger
    {
        private const string ObjectAliasKey = "ObjectAlias";
        
        public InteractionObjectAlias ObjectAlias;

        /// <summary>
        /// Cached result of the alias lookup; a null result is not cached, so the lookup repeats on
        /// every access until it finds an object.
        /// </summary>
        private InteractionBaseObject _interactionObject;
        private InteractionBaseObject InteractionObject
        {
            get { return _interactionObject ?? (_interactionObject = Game.MapManager.GetInteractionObjectByAlias(ObjectAlias)); }
        }
        
        public EnoughConsumableTrigger()
        {
            Type = TriggerType.EnoughConsumableTrigger;
        }

        public override JSONObject ToJson()
        {
            JSONObject json = base.ToJson();
            json.AddField(ObjectAliasKey, (int)ObjectAlias);
            return json;
        }
        
        protected override void FromJson(JSONObject @object)
        {
            base.FromJson(@object);
            ObjectAlias = (InteractionObjectAlias) (int) @object[ObjectAliasKey].i;
        }
        
        /// <summary>
        /// Example: the repair needs 5 units and the save holds 3, so the result is just the saved
        /// state; with 5 or more it is true. When the object or the save entry for that consumable
        /// is missing, the saved state is returned unchanged.
        /// </summary>
        public override bool GetRealIsTiggered(bool triggerStateFromSave)
        {
            if (InteractionObject == null)
                return triggerStateFromSave;
            // Reads the player save on each call rather than using any cached copy.
            var save = PlayerSaveController.Load();
            InteractionObjectConsumable neededConsumableType = InteractionObject.Settings.RepairPrice.Consumable.Consumable;
            int neededCount = InteractionObject.Settings.RepairPrice.Consumable.Count;

            var consumable = save.RepairConsumables.FirstOrDefault(x => x.Consumable == neededConsumableType);

            if (consumable == null)
                return triggerStateFromSave;
            
            return triggerStateFromSave ||(
                 neededCount <= consumable.Count);
        }

        public override void BindListener()
        {   
            if (IsTriggered)
                return;

            MonoSingleton<MessagingSystem>.Instance.AddListener(
                MessageType.ConsumableCountChanged, 
                HandleConsumableCountChangedMessage,
                ListenerPriority.HighLevel);
        }
        
        private bool HandleConsumableCountChangedMessage(IMessage msg)
        {
            if (IsTriggered)
                return false;

            var message = (ConsumableCountChangedMessage)msg;

            // Count changes for any other consumable are ignored, and so is every message while
            // the object cannot be found.
            if (InteractionObject == null || message.Consumable != InteractionObject.Settings.RepairPrice.Consumable.Consumable)
                return false;
            
            // Fires when the reported count reaches or exceeds the repair price count.
            if (message.Count >= InteractionObject.Settings.RepairPrice.Consumable.Count)
            {
                IsTriggered = true;
                MonoSingleton<MessagingSystem>.Instance.RemoveListener(
                    MessageType.ConsumableCountChanged, 
                    HandleConsumableCountChangedMessage,
                    ListenerPriority.HighLevel);
            }           
            
            return false;
        }

    }
}
