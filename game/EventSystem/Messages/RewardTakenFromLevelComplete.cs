/*
 * Payload-free signal dispatched to RewardTakenFromLevelComplete listeners.
 */
namespace Welvalin.EventSystem.Messages
{
	public class RewardTakenFromLevelComplete : IMessage
	{
		#region IMessage implementation

		public MessageType Type
		{
			get { return MessageType.RewardTakenFromLevelComplete; }
		}

		#endregion
	}
}
