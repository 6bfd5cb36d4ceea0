/*
 * Carries a resource type to ResourceAppeared listeners. Unlike InterfaceResourceChangedMessage,
 * it has no amount.
 */
using Welvalin.Shared.Scripts.Enums;

namespace Welvalin.EventSystem.Messages.LevelMessages
{
	public class ResourceAppearedMessage : IMessage
	{
		public ResourceAppearedMessage(ResourceType resourceType)
		{
			ResourceType = resourceType;
		}

		#region IMessage implementation

		public MessageType Type
		{
			get { return MessageType.ResourceAppeared; }
		}

		public ResourceType ResourceType { get; private set; }
		#endregion
	}
}
