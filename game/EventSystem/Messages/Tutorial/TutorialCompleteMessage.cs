/*
 * Same TutorialType payload as TutorialActivatedMessage, but dispatched under TutorialComplete
 * instead.
 */
using Welvalin.Tutorial;

namespace Welvalin.EventSystem.Messages.Tutorial
{
	public class TutorialCompleteMessage : IMessage
	{
		public TutorialCompleteMessage(TutorialType tutorialType)
		{
			TutorialType = tutorialType;
		}

		#region IMessage implementation

		public MessageType Type
		{
			get { return MessageType.TutorialComplete; }
		}

		public TutorialType TutorialType { get; private set; }
		#endregion
    }
}
