/*
 * Names a modal panel under the ModalPanelStartShow key, separate from the opened and closed
 * messages, so each stage reaches its own listeners.
 */
using Welvalin.Shared.Scripts.Enums;

namespace Welvalin.EventSystem.Messages
{
	public class ModalPanelStartShowMessage : IMessage
	{
		public readonly ModalPanelType ModalPanelType;

		public ModalPanelStartShowMessage(ModalPanelType modalPanelType)
		{
			ModalPanelType = modalPanelType;
		}

		#region IMessage implementation

		public MessageType Type
		{
			get { return MessageType.ModalPanelStartShow; }
		}

		#endregion
	}
}
