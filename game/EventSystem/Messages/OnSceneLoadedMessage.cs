/*
 * Carries the name of a loaded scene to listeners registered under MessageType.SceneLoaded.
 */
using UnityEngine;
namespace Welvalin.EventSystem.Messages
{
	public class OnSceneLoadedMessage : IMessage
	{
		public OnSceneLoadedMessage(string sceneName)
		{
			SceneName = sceneName;
		}

		public string SceneName { get; private set; }

		#region IMessage implementation

		public MessageType Type
		{
			get { return MessageType.SceneLoaded; }
		}

		#endregion
	}

}
