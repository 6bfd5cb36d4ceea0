/*
 * Carries a TutorialType under the TutorialEvent key, which keeps it apart from the activated and
 * complete tutorial messages.
 */
using Welvalin.Tutorial;

namespace Welvalin.EventSystem.Messages.Tutorial
{
	public class TutorialEventMessage : IMessage
	{
		public TutorialEventMessage(TutorialType tutorialType)
		{
			TutorialType = tutorialType;
		}

		#region IMessage implementation

		public MessageType Type
		{
			get { return MessageType.TutorialEvent; }
		}

		public TutorialType TutorialType { get; private set; }
        #endregion
    }
}
