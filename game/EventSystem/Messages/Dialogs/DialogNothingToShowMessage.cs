/*
 * Message with no payload; its only content is its type, MessageType.DialogNothingToShow.
 */
namespace Welvalin.EventSystem.Messages.Dialogs
{
    public class DialogNothingToShowMessage : IMessage
    {
        public MessageType Type => MessageType.DialogNothingToShow;
    }
}
