/*
 * Carries the id of a level to LevelLost listeners. Nothing else travels with it.
 */
namespace Welvalin.EventSystem.Messages.LevelMessages
{
	public class LevelLostMessage : IMessage
	{
		public LevelLostMessage(int levelId)
		{
			LevelId = levelId;
		}

		#region IMessage implementation

		public MessageType Type
		{
			get { return MessageType.LevelLost; }
		}

		public int LevelId { get; private set; }
		#endregion

	}
}
