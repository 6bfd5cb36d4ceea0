/*
 * Payload-free signal dispatched under MessageType.SplashScreeOpen.
 */
namespace Welvalin.EventSystem.Messages 
{
	public class SpalashScreeOpenMessage : IMessage
	{
		#region IMessage implementation

		public MessageType Type
		{
			get { return MessageType.SplashScreeOpen; }
		}

		#endregion
	}
}
