/*
 * Payload-free signal dispatched to listeners registered for MessageType.WrongBallLaunch.
 */
namespace Welvalin.EventSystem.Messages.Tutorial
{
    public class WrongBallLaunchMessage : IMessage
    {
        #region IMessage implementation

        public MessageType Type
        {
            get { return MessageType.WrongBallLaunch; }
        }

        #endregion
	}
}
