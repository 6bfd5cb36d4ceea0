/*
 * Names the modal panel that closed. ModalPanelType is a readonly field, so handlers cannot
 * reassign it after the constructor.
 */
using Welvalin.Shared.Scripts.Enums;

namespace Welvalin.EventSystem.Messages
{
	public class ModalPanelClosedMessage : IMessage
	{
        public readonly ModalPanelType ModalPanelType;

        public ModalPanelClosedMessage(ModalPanelType modalPanelType)
		{
            ModalPanelType = modalPanelType;
        }

		#region IMessage implementation

		public MessageType Type
		{
			get { return MessageType.ModalPanelClosed; }
		}

		#endregion
	}
}
