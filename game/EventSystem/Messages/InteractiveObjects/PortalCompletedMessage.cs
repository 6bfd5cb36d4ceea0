/*
 * Immutable event holding one episode id, routed to listeners registered for
 * MessageType.PortalCompleted.
 */
namespace Welvalin.EventSystem.Messages.InteractiveObjects
{
	public class PortalCompletedMessage : IMessage
	{
		public readonly int EpisodeId;

		public PortalCompletedMessage(int episodeId)
		{
			EpisodeId = episodeId;
		}

		#region IMessage implementation

		public MessageType Type
		{
			get { return MessageType.PortalCompleted; }
		}

		#endregion
	}
}
