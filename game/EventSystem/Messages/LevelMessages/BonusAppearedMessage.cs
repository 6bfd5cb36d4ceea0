/*
 * Announces a bonus mode to listeners of BonusAppeared. The mode is fixed at construction, and
 * handlers can only read it.
 */
using Welvalin.Enums;

namespace Welvalin.EventSystem.Messages.LevelMessages
{
	public class BonusAppearedMessage : IMessage
	{
		public BonusAppearedMessage(BonusMode bonusMode)
		{
			BonusMode = bonusMode;
		}

		#region IMessage implementation

		public MessageType Type
		{
			get { return MessageType.BonusAppeared; }
		}

		public BonusMode BonusMode { get; private set; }

		#endregion

	}
}
