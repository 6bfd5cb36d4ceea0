/*
 * Message carrying a dialog text key string, identified by MessageType.DialogItemOpened; the key
 * is stored as given.
 */
namespace Welvalin.EventSystem.Messages.Dialogs
{
    public class DialogItemOpenedMessage : IMessage
    {
        public MessageType Type => MessageType.DialogItemOpened;
        public string DialogTextKey { get; private set; }

        public DialogItemOpenedMessage(string dialogTextKey)
        {
            DialogTextKey = dialogTextKey;
        }
    }
}
