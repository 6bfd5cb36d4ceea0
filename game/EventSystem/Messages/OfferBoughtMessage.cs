/*
 * Carries the ChestPackItemData of a bought offer to listeners registered for
 * MessageType.OfferBoughtMessage. The field is readonly once constructed.
 */
using Welvalin.Purchasing;

namespace Welvalin.EventSystem.Messages
{
	public class OfferBoughtMessage : IMessage
	{
        public readonly ChestPackItemData ChestPackItemData;

		public OfferBoughtMessage(ChestPackItemData chestPackItemData)
		{
            ChestPackItemData = chestPackItemData;
        }

		#region IMessage implementation

		public MessageType Type
		{
			get { return MessageType.OfferBoughtMessage; }
		}

		#endregion
	}
}
