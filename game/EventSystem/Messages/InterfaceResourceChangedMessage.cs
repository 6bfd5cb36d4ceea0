/*
 * Carries a resource type and an int value to InterfaceResourceChanged listeners. Both are set
 * once in the constructor and only read afterwards.
 */
using Welvalin.Shared.Scripts.Enums;

namespace Welvalin.EventSystem.Messages
{
	public class InterfaceResourceChangedMessage : IMessage
	{
		#region IMessage implementation

		public MessageType Type
		{
			get { return MessageType.InterfaceResourceChanged; }
		}

		public ResourceType ResourceType { get; private set; }
		public int Value { get; private set; }
		#endregion

		public InterfaceResourceChangedMessage(ResourceType resourceType, int value)
		{
			ResourceType = resourceType;
			Value = value;
		}
	}
}
