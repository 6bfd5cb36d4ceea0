/*
 * Sealed event that pairs a level id with a ball count. MessagingSystem dispatches it to handlers
 * registered under BallCountChanged.
 */
namespace Welvalin.EventSystem.Messages.LevelMessages
{
	public sealed class BallCountChangedMessage : IMessage
	{
		public BallCountChangedMessage(int levelId, int ballCount)
		{
			LevelId = levelId;
			BallCount = ballCount;
		}

		#region IMessage implementation

		public MessageType Type
		{
			get { return MessageType.BallCountChanged; }
		}

		public int LevelId { get; private set; }
		public int BallCount { get; private set; }

		#endregion
	}
}
