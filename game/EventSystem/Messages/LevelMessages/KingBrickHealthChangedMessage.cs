/*
 * Carries a single int to KingBrickHealthChanged listeners. The constructor argument becomes Value
 * unchanged.
 */
namespace Welvalin.EventSystem.Messages.LevelMessages
{
	public class KingBrickHealthChangedMessage : IMessage
	{
		public KingBrickHealthChangedMessage(int value)
		{
			Value = value;
		}

		#region IMessage implementation

		public MessageType Type
		{
			get { return MessageType.KingBrickHealthChanged; }
		}

		public int Value { get; private set; }

		#endregion

	}
}
