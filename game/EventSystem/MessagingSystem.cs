using System;
using System.Collections;
using System.Collections.Generic;
using Welvalin.EventSystem.Messages;
using Welvalin.Shared.Utils;
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace Welvalin.EventSystem
{
	public class MessagingSystem : MonoSingleton<MessagingSystem>
	{
		[SerializeField] private float _maxQueueProcessingTime = 0.16667f;

		private readonly Dictionary<MessageType, List<MessageHandlerDelegate>> _lowLevelListenerDict = new Dictionary<MessageType, List<MessageHandlerDelegate>>();

		private readonly Dictionary<MessageType, List<MessageHandlerDelegate>> _middleLevelListenerDict = new Dictionary<MessageType, List<MessageHandlerDelegate>>();

		private readonly Dictionary<MessageType, List<MessageHandlerDelegate>> _highLevelListenerDict = new Dictionary<MessageType, List<MessageHandlerDelegate>>();

		private readonly Queue<IMessage> _messageQueue = new Queue<IMessage>();

		protected override void OnReset()
		{
			_lowLevelListenerDict.Clear();
			_middleLevelListenerDict.Clear();
			_highLevelListenerDict.Clear();
			_messageQueue.Clear();
		}

		public bool EnqueueMessage(IMessage msg, float delay = 0f)
		{
			if(!_highLevelListenerDict.ContainsKey(msg.Type) &&
					!_middleLevelListenerDict.ContainsKey(msg.Type) &&
					!_lowLevelListenerDict.ContainsKey(msg.Type))
			{
#if UNITY_EDITOR
				Debug.LogWarningFormat("No listeners to dispatch message of sype {0}", msg.Type);
#endif
				return false;
			}

			if(delay > 0)
				StartCoroutine(EnqueueMessageWithDelay(msg, delay));
			else
				_messageQueue.Enqueue(msg);

			return true;
		}

		IEnumerator EnqueueMessageWithDelay(IMessage msg, float delay)
		{
			yield return new WaitForSeconds(delay);
			_messageQueue.Enqueue(msg);
		}

		public bool AddListener(MessageType type, MessageHandlerDelegate handler, ListenerPriority priority = ListenerPriority.MiddleLevel)
		{
			if(type == MessageType.None)
			{
				Debug.LogWarningFormat("AttachListener failde due to no massage type specified");
				return false;
			}

			List<MessageHandlerDelegate> handlers;

			switch(priority)
			{
				case ListenerPriority.LowLevel:
					if(!_lowLevelListenerDict.ContainsKey(type))
						_lowLevelListenerDict.Add(type, new List<MessageHandlerDelegate>());

					handlers = _lowLevelListenerDict[type];
					break;
				case ListenerPriority.MiddleLevel:
					if(!_middleLevelListenerDict.ContainsKey(type))
						_middleLevelListenerDict.Add(type, new List<MessageHandlerDelegate>());

					handlers = _middleLevelListenerDict[type];
					break;
				case ListenerPriority.HighLevel:
					if(!_highLevelListenerDict.ContainsKey(type))
						_highLevelListenerDict.Add(type, new List<MessageHandlerDelegate>());

					handlers = _highLevelListenerDict[type];
					break;
				default:
					throw new ArgumentOutOfRangeException("priority", priority, null);
			}

			if(handlers.Contains(handler))
				return false;

			handlers.Add(handler);
			return true;
		}

		public bool RemoveListener(MessageType type, MessageHandlerDelegate handler, ListenerPriority priority = ListenerPriority.MiddleLevel)
		{
			if(type == MessageType.None)
			{
				Debug.Log("MessagingSystem: DetachListener failed due to no message type specified");
				return false;
			}

			List<MessageHandlerDelegate> handlers;

			switch(priority)
			{
				case ListenerPriority.LowLevel:
					if(!_lowLevelListenerDict.ContainsKey(type))
						return false;

					handlers = _lowLevelListenerDict[type];
					break;
				case ListenerPriority.MiddleLevel:
					if(!_middleLevelListenerDict.ContainsKey(type))
						return false;

					handlers = _middleLevelListenerDict[type];
					break;
				case ListenerPriority.HighLevel:
					if(!_highLevelListenerDict.ContainsKey(type))
						return false;

					handlers = _highLevelListenerDict[type];
					break;
				default:
					throw new ArgumentOutOfRangeException("priority", priority, null);
			}

			if(!handlers.Contains(handler))
				return false;

			handlers.Remove(handler);
			return true;
		}

		void Update()
		{
			if(_isResetting)
				return;

			var elapsedTime = 0.0f;
			var startTime = Time.realtimeSinceStartup;

			while(_messageQueue.Count > 0)
			{
				if(_maxQueueProcessingTime > 0.0f)
				{
					if(elapsedTime > _maxQueueProcessingTime)
						return;
				}

				var message = _messageQueue.Dequeue();

				if(!TriggerMessage(message))
					Debug.LogWarningFormat("Error when processing message: {0}", message.Type);
				if(_maxQueueProcessingTime > 0.0f)
					elapsedTime = Time.realtimeSinceStartup - startTime;
			}
		}

		bool TriggerMessage(IMessage msg)
		{
			if(_highLevelListenerDict.ContainsKey(msg.Type))
			{
				foreach(var handler in _highLevelListenerDict[msg.Type].ToArray())
				{
					var result = handler.Invoke(msg);

					if(result)
						return true;
				}
			}

			if(_middleLevelListenerDict.ContainsKey(msg.Type))
			{
				foreach(var handler in _middleLevelListenerDict[msg.Type].ToArray())
				{
					var result = handler.Invoke(msg);

					if(result)
						return true;
				}
			}

			if(_lowLevelListenerDict.ContainsKey(msg.Type))
			{
				foreach(var handler in _lowLevelListenerDict[msg.Type].ToArray())
				{
					var result = handler.Invoke(msg);

					if(result)
						return true;
				}
			}

			return true;
		}

		void OnApplicationPause(bool pauseStatus)
		{
			TriggerMessage(new OnApplicationPauseMessage(pauseStatus));
		}
	}
}
