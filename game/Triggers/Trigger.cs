/*
 * A persistent condition that a tutorial waits on. Each subclass subscribes to one kind of message
 * through BindListener and sets IsTriggered when its condition is met, and that setter then
 * enqueues a trigger-activated message. Triggers are saved as JSON with a numeric category.
 * TriggerFromJson reads that category, builds the matching subclass (EmptyTrigger for unknown
 * values) and lets it read its own fields. Saved state is merged back through
 * SetTriggerStateFromSave, which asks the subclass through GetRealIsTiggered whether the live game
 * state already satisfies it.
 */
using System;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.Shared.Utils;
using Welvalin.Tutorial;
using UnityEngine;

namespace Welvalin.Triggers
{
	public abstract class Trigger
	{
		private const string CategoryKey = "Category";

		private const string IsTriggeredKey = "IsTriggered";

		private const string IsResetableTriggerKey = "IsResetableTrigger";

		public TriggerType Type;

		/// <summary>
		/// A resetable trigger is always saved as not triggered (see ToJson), so it starts over
		/// after every load.
		/// </summary>
		public bool IsResetableTrigger;

		protected bool _isTriggered;

		public bool IsTriggered
		{
			get
			{
				return _isTriggered;
			}
			// Setting this rebinds the listener, which the shown subclasses turn into a no-op once
			// triggered. A message is enqueued only when the value is true. Writing _isTriggered
			// directly, as the save and force methods do, skips both steps.
			protected set
			{
				_isTriggered = value;
				BindListener();
				if (_isTriggered)
				{
					MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new TriggerActivetedMessage(this));
				}
			}
		}

		public void SetTriggerStateFromSave(bool isTriggeredInSave)
		{
			// Passing false asks the subclass only about live game state, and the base version
			// returns false. Example: saved false, but the subclass sees its tutorial already
			// complete, so the result is true.
			_isTriggered = isTriggeredInSave || GetRealIsTiggered(false);
		}

		public abstract void BindListener();

		public virtual JSONObject ToJson()
		{
			JSONObject json = new JSONObject();
			json.AddField(CategoryKey, (int)Type);
			// For example, a resetable trigger that has fired is still written with IsTriggered
			// false.
			json.AddField(IsTriggeredKey, !IsResetableTrigger && _isTriggered);
			json.AddField(IsResetableTriggerKey, IsResetableTrigger);
			return json;
		}

		protected virtual void FromJson(JSONObject @object)
		{
			Type = (TriggerType)(int)@object[CategoryKey].i;
			_isTriggered = @object[IsTriggeredKey].b;
			// Saves without this key leave the field as it was, which is false on a freshly built
			// trigger.
			if (@object.HasField(IsResetableTriggerKey))
			{
				IsResetableTrigger = @object[IsResetableTriggerKey].b;
			}
		}

		public static Trigger TriggerFromJson(JSONObject @object)
		{
			TriggerType triggerType = (TriggerType)(int)@object[CategoryKey].i;
			Trigger trigger;
			switch (triggerType)
			{
			case TriggerType.BallProduced:
				trigger = new BallProducedTrigger();
				break;
			case TriggerType.LevelUnlocked:
				trigger = new LevelUnlockedTrigger();
				break;
			case TriggerType.LevelCompleted:
				trigger = new LevelCompletedTrigger();
				break;
			case TriggerType.QuestStarting:
				trigger = new QuestStartedTrigger();
				break;
			case TriggerType.QuestCompleted:
				trigger = new QuestCompletedTrigger();
				break;
			case TriggerType.OpenEpisode:
				trigger = new OpenEpisodeTrigger();
				break;
			case TriggerType.EnterToLevel:
				trigger = new EnterToLevelTrigger();
				break;
			case TriggerType.AllInteractionObjectsConsumedForQuestsCollected:
				trigger = new AllInteractionObjectsConsumedForCollectedTrigger();
				break;
			case TriggerType.InteractionObjectBuilded:
				trigger = new InteractionObjectBuildedTrigger();
				break;
			case TriggerType.SocialNetworkConnected:
				trigger = new SocialNetworkConnectedTrigger();
				break;
			case TriggerType.EnoughConsumableTrigger:
				trigger = new EnoughConsumableTrigger();
				break;
			case TriggerType.TutorActivated:
				trigger = new TutorActivatedTrigger();
				break;
			case TriggerType.DialogComplete:
				trigger = new DialogCompleteTrigger();
				break;
			case TriggerType.TutorialEvent:
				trigger = new TutorialEventTrigger();
				break;
			case TriggerType.False:
				trigger = new FalseTrigger();
				break;
			// Unknown categories still get a trigger object, and FromJson then sets its Type to
			// the saved number.
			default:
				trigger = new EmptyTrigger();
				break;
			}
			trigger.FromJson(@object);
			return trigger;
		}

		public void UpdateTrigger(Trigger trigger)
		{
			// Copies only the flag, with no listener binding and no activation message.
			_isTriggered = trigger._isTriggered;
		}

		public virtual bool GetRealIsTiggered(bool triggerFromSave)
		{
			return triggerFromSave;
		}

		/// <summary>
		/// Bypasses the IsTriggered setter, so no message is enqueued and no listener is bound.
		/// </summary>
		public void ForceTrigger()
		{
			_isTriggered = true;
		}
	}
}
