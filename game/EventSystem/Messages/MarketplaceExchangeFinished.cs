/*
 * Payload-free signal: listeners learn only that a MarketplaceExchangeFinished event happened.
 */
namespace Welvalin.EventSystem.Messages
{
	public class MarketplaceExchangeFinished : IMessage
	{
		#region IMessage implementation

		public MessageType Type
		{
			get { return MessageType.MarketplaceExchangeFinished; }
		}

		#endregion
	}
}
