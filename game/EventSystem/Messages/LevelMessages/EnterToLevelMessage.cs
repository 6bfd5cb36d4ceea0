/*
 * Sealed event carrying one level id, dispatched to listeners registered for the EnterToLevel
 * message type.
 */
namespace Welvalin.EventSystem.Messages.LevelMessages
{
	public sealed class EnterToLevelMessage : IMessage
	{
		public EnterToLevelMessage(int levelId)
		{
			LevelId = levelId;
		}

		#region IMessage implementation

		public MessageType Type
		{
			get { return MessageType.EnterToLevel; }
		}

		public int LevelId { get; private set; }

		#endregion
	}
}
