/*
 * MessagingSystem builds this from Unity's OnApplicationPause and dispatches it at once, skipping
 * the queue.
 */
namespace Welvalin.EventSystem.Messages
{
	public class OnApplicationPauseMessage : IMessage
	{
		public OnApplicationPauseMessage(bool isPaused)
		{
			IsPaused = isPaused;
		}

		public bool IsPaused { get; private set; }

		#region IMessage implementation

		public MessageType Type
		{
			get { return MessageType.OnApplicationPause; }
		}

		#endregion
	}
}
