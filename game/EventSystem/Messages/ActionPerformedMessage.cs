/*
 * Message reporting a user action, identified by MessageType.ActionPerformed; the action is fixed
 * at construction.
 */
using Welvalin.Enums;

namespace Welvalin.EventSystem.Messages
{
    public class ActionPerformedMessage : IMessage
    {
        public MessageType Type => MessageType.ActionPerformed;
        public UserAction UserAction { get; private set; }
        
        public ActionPerformedMessage(UserAction userAction)
        {
            UserAction = userAction;
        }
    }
}
