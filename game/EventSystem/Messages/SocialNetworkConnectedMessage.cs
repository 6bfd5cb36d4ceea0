/*
 * Tells SocialNetworkConnected listeners which social network connected. The value is set only by
 * the constructor.
 */
using System;
using Welvalin.Enums;

namespace Welvalin.EventSystem.Messages
{
	public class SocialNetworkConnectedMessage : IMessage
	{
		#region IMessage implementation

		public MessageType Type
		{
			get { return MessageType.SocialNetworkConnected; }
		}

		public SocialNetworkType SocialNetwork { get; private set; }
		#endregion

		public SocialNetworkConnectedMessage(SocialNetworkType socialNetwork)
		{
			SocialNetwork = socialNetwork;
		}
	}
}
