/*
 * Fires when a tutorial-activated message names this trigger's TutorialType. It listens only while
 * not yet triggered and removes its listener after firing. The tutorial type is saved under its
 * own key next to the base fields. When a save is merged, an already completed tutorial counts as
 * triggered.
 */
using System;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.Tutorial;
using Welvalin.Shared.Utils;
using Welvalin.Tutorial;

namespace Welvalin.Triggers
{
	public class TutorActivatedTrigger : Trigger
	{
		private const string TutorialStepKey = "TutorialStep";

		public TutorialType TutorialType;

		public TutorActivatedTrigger()
		{
			Type = TriggerType.TutorActivated;
		}

		public override void BindListener()
		{
			// The IsTriggered setter calls BindListener again right after firing, and this check
			// stops that call from re-subscribing.
			if (IsTriggered)
				return;

			MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.TutorialActivated, HandleTutorActivatedMessage, ListenerPriority.HighLevel);
		}

		public override JSONObject ToJson()
		{
			JSONObject json = base.ToJson();
			json.AddField(TutorialStepKey, (int)TutorialType);
			return json;
		}

		protected override void FromJson(JSONObject @object)
		{
			base.FromJson(@object);
			TutorialType = (TutorialType)(int)@object[TutorialStepKey].i;
		}

		public override bool GetRealIsTiggered(bool triggerStateFromSave)
		{
			TutorialInfo tutorialInfo = MonoSingleton<TutorialController>.Instance.FindTutorialByType(TutorialType);
			if (tutorialInfo == null)
			{
				return triggerStateFromSave;
			}
			bool isComplete = tutorialInfo.IsComplete;
			// This equals isComplete || triggerStateFromSave. Examples: saved false with the
			// tutorial complete gives true, and saved true always gives true. A tutorial that
			// can't be found returns the saved value unchanged.
			return (isComplete && !triggerStateFromSave) || triggerStateFromSave;
		}

		private bool HandleTutorActivatedMessage(IMessage msg)
		{
			if (IsTriggered)
			{
				return false;
			}
			TutorialActivatedMessage tutorialActivatedMessage = msg as TutorialActivatedMessage;
			// Activations of other tutorials are ignored, and the listener stays in place for the
			// right one.
			if (tutorialActivatedMessage.TutorialType != TutorialType)
			{
				return false;
			}
			// The setter enqueues the activation message first; only then is the listener removed.
			IsTriggered = true;
			MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.TutorialActivated, HandleTutorActivatedMessage, ListenerPriority.HighLevel);
			return false;
		}
	}
}
