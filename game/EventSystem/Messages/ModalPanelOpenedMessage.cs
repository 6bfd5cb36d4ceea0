/*
 * Names the modal panel that opened, dispatched under ModalPanelOpened. Its readonly field is set
 * only in the constructor.
 */
using Welvalin.Shared.Scripts.Enums;

namespace Welvalin.EventSystem.Messages
{
	public class ModalPanelOpenedMessage : IMessage
	{
        public readonly ModalPanelType ModalPanelType;

        public ModalPanelOpenedMessage(ModalPanelType modalPanelType)
		{
            ModalPanelType = modalPanelType;
        }

		#region IMessage implementation

		public MessageType Type
		{
			get { return MessageType.ModalPanelOpened; }
		}

		#endregion
	}
}
