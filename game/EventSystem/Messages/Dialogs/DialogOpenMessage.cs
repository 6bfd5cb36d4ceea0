/*
 * Assembly-internal message carrying a dialog id, identified by MessageType.DialogOpen and fixed
 * at construction.
 */
namespace Welvalin.EventSystem.Messages.Dialogs
{
    internal class DialogOpenMessage : IMessage
    {
        public MessageType Type => MessageType.DialogOpen;
        public int DialogId { get; private set; }

        public DialogOpenMessage(int dialogId)
        {
            DialogId = dialogId;
        }
    }
}
