/*
 * Carries a TutorialType to TutorialActivated listeners. The type is fixed at construction and
 * handlers can only read it.
 */
using Welvalin.Tutorial;

namespace Welvalin.EventSystem.Messages.Tutorial
{
	public class TutorialActivatedMessage : IMessage
	{
		public TutorialActivatedMessage(TutorialType tutorialType)
		{
			TutorialType = tutorialType;
		}

		#region IMessage implementation

		public MessageType Type
		{
			get { return MessageType.TutorialActivated; }
		}

		public TutorialType TutorialType { get; private set; }
       
        #endregion
    }
}
