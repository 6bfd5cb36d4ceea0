/*
 * Message carrying a dialog id, identified by MessageType.DialogComplete; only the constructor
 * sets the id.
 */
namespace Welvalin.EventSystem.Messages.Dialogs
{
    public class DialogCompleteMessage : IMessage
    {
        public MessageType Type => MessageType.DialogComplete;
        public int DialogId { get; private set; }

        public DialogCompleteMessage(int dialogId)
        {
            DialogId = dialogId;
        }
    }
}
