/*
 * Fires when a tutorial event message carries this trigger's TutorialType, and then stops
 * listening. It does not override GetRealIsTiggered. When a save is merged, only the saved flag
 * counts, because the base version returns false for live state.
 */
using System;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.Tutorial;
using Welvalin.Shared.Utils;
using Welvalin.Tutorial;

namespace Welvalin.Triggers
{
	public sealed class TutorialEventTrigger : Trigger
	{
		private const string TutorialTypeKey = "TutorialType";

		public TutorialType TutorialType;

		public TutorialEventTrigger()
		{
			Type = TriggerType.TutorialEvent;
		}

		public override JSONObject ToJson()
		{
			JSONObject json = base.ToJson();
			json.AddField(TutorialTypeKey, (int)TutorialType);
			return json;
		}

		protected override void FromJson(JSONObject @object)
		{
			base.FromJson(@object);
			TutorialType = (TutorialType)(int)@object[TutorialTypeKey].i;
		}

		public override void BindListener()
		{
			// Skips subscribing once fired, including the rebind that the IsTriggered setter does.
			if (IsTriggered)
				return;

			MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.TutorialEvent, HandleMessage, ListenerPriority.HighLevel);
		}

		private bool HandleMessage(IMessage msg)
		{
			if (IsTriggered)
			{
				return false;
			}
			TutorialEventMessage tutorialEventMessage = msg as TutorialEventMessage;
			// Events for other tutorial types leave the trigger and its listener unchanged.
			if (tutorialEventMessage.TutorialType == TutorialType)
			{
				IsTriggered = true;
				MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.TutorialEvent, HandleMessage, ListenerPriority.HighLevel);
			}
			return false;
		}
	}
}
