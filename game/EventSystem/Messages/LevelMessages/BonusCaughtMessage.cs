/*
 * Same shape as BonusAppearedMessage but keyed BonusCaught, so handlers registered for one never
 * receive the other.
 */
using Welvalin.Enums;

namespace Welvalin.EventSystem.Messages.LevelMessages
{
	public class BonusCaughtMessage : IMessage
	{
		public BonusCaughtMessage(BonusMode bonusMode)
		{
			BonusMode = bonusMode;
		}

		#region IMessage implementation

		public MessageType Type
		{
			get { return MessageType.BonusCaught; }
		}

		public BonusMode BonusMode { get; private set; }

		#endregion

	}
}
