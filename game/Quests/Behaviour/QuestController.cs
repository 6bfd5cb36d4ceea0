/*
 * Loads the quest definitions from a JSON resource and builds a QuestManager from its small,
 * middle and long time quest lists. Saved progress and the saved active quests are applied on top
 * through UpdateQuestsProgress. Quest and trigger messages make the manager refill its active
 * quests up to MaxQuestCount. Once the saved state is applied, Update refreshes the quests by time
 * whenever RefreshTime has passed since LastUpdateDateTime. Changes in the manager are passed on
 * through OnChanged.
 */
using System;
using System.Collections.Generic;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.Quests.LongTimeQuests;
using Welvalin.Quests.MiddleTimeQuests;
using Welvalin.Quests.QuestManagers;
using Welvalin.Quests.SmallTimeQuests;
using Welvalin.Shared.Library;
using Welvalin.Shared.Scripts.Save.JsonStructures.Player;
using Welvalin.Shared.Utils;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Welvalin.Quests.Behaviour
{
	public class QuestController : MonoSingleton<QuestController>
	{
		/// <summary>
		/// Set in the inspector and 240 by default, which is four hours between timed refreshes.
		/// </summary>
		public int RefreshTimeInMinutes => _refreshTimeInMinutes;

		public QuestsSerializer QuestsSerializer { get; private set; }

		public QuestManager QuestManager { get; private set; }

		public DateTime LastUpdateDateTime { get; private set; }

		/// <summary>
		/// Listeners subscribe here rather than to QuestManager, because the manager is replaced
		/// after OnReset and Init.
		/// </summary>
		public QAction OnChanged = new QAction();

		/// <summary>
		/// Resource path without a file extension, as Resources.Load expects.
		/// </summary>
		private const string Path = "Data/Settings/Quests";
		private TimeSpan RefreshTime => TimeSpan.FromMinutes(_refreshTimeInMinutes);
		private int MaxQuestCount => _maxQuestCount;
        /// <summary>
        /// Becomes true only at the end of UpdateQuestsProgress, so Update never runs a timed
        /// refresh before the saved state is applied.
        /// </summary>
        private bool _isInited;

		[SerializeField] private int _refreshTimeInMinutes = 240;
        [SerializeField] private int _maxQuestCount = 6;
        
		/// <summary>
		/// LoadQuests must run first, because the manager's lists come from the serializer. When
		/// the resource is missing or empty, the manager starts with three empty lists.
		/// </summary>
		protected override void Init()
        {
	        base.Init();
	        
	        LoadQuests();

	        List<SmallTimeQuest> smallTimeQuests;
	        List<MiddleTimeQuest> middleTimeQuests;
	        List<LongTimeQuest> longTimeQuests;
	        
	        if (QuestsSerializer != null)
	        {
		        smallTimeQuests = QuestsSerializer.SmallTimeQuests;
		        middleTimeQuests = QuestsSerializer.MiddleTimeQuests;
		        longTimeQuests = QuestsSerializer.LongTimeQuests;
	        }
	        else
	        {
		        smallTimeQuests = new List<SmallTimeQuest>();
		        middleTimeQuests = new List<MiddleTimeQuest>();
		        longTimeQuests = new List<LongTimeQuest>();
	        }

	        QuestManager = new QuestManager(smallTimeQuests, middleTimeQuests, longTimeQuests);
	        QuestManager.OnChanged += HandleQuestManagerChanged;
	        
			// All four message types go to the same handler, which refills the active quests up to
			// MaxQuestCount.
			MessagingSystem.Instance.AddListener(MessageType.TriggerActiveted, HandleTriggerActivetedMessage, ListenerPriority.MiddleLevel);
	        MessagingSystem.Instance.AddListener(MessageType.QuestComplete, HandleTriggerActivetedMessage, ListenerPriority.MiddleLevel);
	        MessagingSystem.Instance.AddListener(MessageType.EnterToEpisode, HandleTriggerActivetedMessage, ListenerPriority.MiddleLevel);
	        MessagingSystem.Instance.AddListener(MessageType.QuestTakeMessage, HandleTriggerActivetedMessage, ListenerPriority.MiddleLevel);
        }

		/// <summary>
		/// Unsubscribes before dropping the manager, so a stale manager can no longer raise
		/// OnChanged. OnChanged keeps its own subscribers.
		/// </summary>
		protected override void OnReset()
		{
			base.OnReset();
			
			if (QuestManager != null)
			{
				QuestManager.OnChanged -= HandleQuestManagerChanged;
			}
			
			QuestsSerializer = null;
			QuestManager = null;
		}

		public List<Quest> GetActiveQuests()
		{
			return QuestManager.ActiveQuests;
		}
		
        public void SetLastUpdateDateTime(DateTime dateTime)
        {
	        LastUpdateDateTime = dateTime;
        }

		/// <summary>
		/// dataLastRefreshDate is a DateTime.ToBinary value. The order matters: saved progress is
		/// written into the serializer's quests first, then the lists are pushed to the manager,
		/// then the active quests are resolved by guid.
		/// </summary>
		public void UpdateQuestsProgress(long dataLastRefreshDate, PlayerData playerData)
		{
			LastUpdateDateTime = DateTime.FromBinary(dataLastRefreshDate);

			if (playerData.QuestsJsonData != null)
			{
				QuestsSerializer.OverwriteQuestsProgress(playerData.QuestsJsonData);
			}

			if (QuestsSerializer == null)
			{
				throw new Exception("QuestsSerializer is null");
			}

			if (QuestsSerializer.SmallTimeQuests  == null)
			{
				throw new Exception("QuestsSerializer.SmallTimeQuests is null");
			}

			if (QuestManager == null)
			{
				throw new Exception("QuestManager is null");
			}
			
			if (QuestsSerializer.SmallTimeQuests != null)
			{
				QuestManager.SetSmallTimeQuests(QuestsSerializer.SmallTimeQuests);
			}

			if (QuestsSerializer.MiddleTimeQuests != null)
			{
				QuestManager.SetMiddleTimeQuests(QuestsSerializer.MiddleTimeQuests);
			}

			if (QuestsSerializer.LongTimeQuests != null)
			{
				QuestManager.SetLongTimeQuests(QuestsSerializer.LongTimeQuests);
			}

			List<Quest> quests = new List<Quest>();
			if (playerData.ActiveQuestsJsonData != null)
			{
				foreach (var questJson in playerData.ActiveQuestsJsonData.list)
				{
					Quest quest = QuestsSerializer.GetQuestByGuid(questJson.GetGuid());
					// A saved guid that the serializer does not know is dropped without error.
					if (quest != null)
					{
						quests.Add(quest);
					}
				}
			}
			
			QuestManager.SetActiveQuests(quests);
			// Tops the restored active quests up to MaxQuestCount, 6 by default.
			QuestManager.UpdateActiveQuests(MaxQuestCount);

			_isInited = true;
		}

		public void UpdateQuestsAndChangeLastUpdate(int smallQuestsAddCount = 0)
		{
			// Stamping the time first makes CanUpdateQuests false on the following frames until
			// RefreshTime passes again.
			LastUpdateDateTime = DateTime.Now;
			QuestManager.UpdateActiveQuestsByTime(MaxQuestCount, smallQuestsAddCount);
		}

		public void GoToSelectedQuest(Quest quest)
		{
			QuestManager.SelectedQuest = quest;
			quest.GoToTarget();
		}

		/// <summary>
		/// The reward goes through the manager first. The queued QuestTakeMessage is one of the
		/// types this controller listens to, so handling it later refills the active quests.
		/// </summary>
		public void TakeQuestReward(Quest quest, int rewardModifier = 1)
		{
			QuestManager.TakeQuestReward(quest, rewardModifier);
            MessagingSystem.Instance.EnqueueMessage(new QuestTakeMessage(quest.SortId, quest.Type), 0);

        }

        /// <summary>
        /// With 240 minutes and the last update at 10:00, the first frame at or after 14:00 runs a
        /// refresh, and that refresh stamps the new time.
        /// </summary>
        private void Update()
		{
			if (!_isInited || !CanUpdateQuests() || _isResetting)
			{
				return;
			}
			
			UpdateQuestsAndChangeLastUpdate(0);
		}

		/// <summary>
		/// Listeners are removed with the same arguments they were added with.
		/// </summary>
		private void OnDisable()
		{
			if (MessagingSystem.Instance != null)
			{
				MessagingSystem.Instance.RemoveListener(MessageType.TriggerActiveted, HandleTriggerActivetedMessage, ListenerPriority.MiddleLevel);
				MessagingSystem.Instance.RemoveListener(MessageType.QuestComplete, HandleTriggerActivetedMessage, ListenerPriority.MiddleLevel);
				MessagingSystem.Instance.RemoveListener(MessageType.EnterToEpisode, HandleTriggerActivetedMessage, ListenerPriority.MiddleLevel);
				MessagingSystem.Instance.RemoveListener(MessageType.QuestTakeMessage, HandleTriggerActivetedMessage, ListenerPriority.MiddleLevel);
			}
		}

		private bool CanUpdateQuests()
		{
			if (DateTime.Now - LastUpdateDateTime >= RefreshTime)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Returns false for every message type.
		/// </summary>
		private bool HandleTriggerActivetedMessage(IMessage message)
		{
			QuestManager.UpdateActiveQuests(MaxQuestCount);
			return false;
		}

		private void HandleQuestManagerChanged()
		{
			OnChanged.Invoke();
		}
		
		private void LoadQuests()
		{
			string content = String.Empty;
			var json = Resources.Load(Path, typeof(TextAsset)) as TextAsset;

			if (json != null && !string.IsNullOrEmpty(json.text))
			{
				content = json.text;
			}

			if (!string.IsNullOrEmpty(content))
			{
				JSONObject jsonObject = new JSONObject(content);

				// The root may wrap the definitions in a "Quests" field or may be the definitions
				// themselves.
				QuestsSerializer = jsonObject.HasField("Quests") ? new QuestsSerializer(jsonObject["Quests"]) : new QuestsSerializer(jsonObject);
			}
			else
			{
				QuestsSerializer = null;
			}
		}
	}
}
