/*
 * Sealed event holding the category of a destroyed brick for BrickDestroyed listeners. The
 * category cannot change after construction.
 */
using Welvalin.Bricks;

namespace Welvalin.EventSystem.Messages.LevelMessages
{
	public sealed class BrickDestroyedMessage : IMessage
	{
		public BrickDestroyedMessage(BrickCategory brickCategory)
		{
			BrickCategory = brickCategory;
		}

		#region IMessage implementation

		public MessageType Type
		{
			get { return MessageType.BrickDestroyed; }
		}

		public BrickCategory BrickCategory { get; private set; }

		#endregion
	}
}
