/*
 * A trigger that fires when a DialogComplete message names its dialog id. On load,
 * GetRealIsTiggered also treats a dialog that DialogsController already reports as complete as
 * fired. The id round-trips through JSON, and the listener is removed after the first match.
 */
using Welvalin.Dialogs;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.Dialogs;
using Welvalin.Shared.Utils;

namespace Welvalin.Triggers
{
    public sealed class DialogCompleteTrigger : Trigger
    {
        private const string DialogIdKey = "DialogId";
    
        public int DialogId;

        public DialogCompleteTrigger()
        {
            Type = TriggerType.DialogComplete;
        }
        
        public override JSONObject ToJson()
        {
            JSONObject json = base.ToJson();
            json.AddField(DialogIdKey, DialogId);
            return json;
        }
        
        protected override void FromJson(JSONObject @object)
        {
            base.FromJson(@object);
            DialogId = (int) @object[DialogIdKey].i;
        }
        
        public override void BindListener()
        {
            if (IsTriggered)
                return;
            
            MonoSingleton<MessagingSystem>.Instance.AddListener(
                MessageType.DialogComplete, 
                HandleMessage, 
                ListenerPriority.HighLevel);
        }

        /// <summary>
        /// Result is saved state OR dialog completeness. For example, saved false with a found,
        /// completed dialog gives true; a dialog id that is not found falls back to the saved
        /// state.
        /// </summary>
        public override bool GetRealIsTiggered(bool triggerStateFromSave)
        {
            Dialog dialog = MonoSingleton<DialogsController>.Instance.FindDialogById(DialogId);
            return triggerStateFromSave || (dialog != null && dialog.IsComplete);
        }

        private bool HandleMessage(IMessage msg)
        {
            if (IsTriggered)
                return false;

            var message = (DialogCompleteMessage)msg;
            // Completions of other dialogs are ignored and the listener stays registered.
            if (message.DialogId != DialogId)
                return false;
            
            IsTriggered = true;
            MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.DialogComplete, HandleMessage, ListenerPriority.HighLevel);

            return false;
        }
    }
}
