/*
 * Drives one row of the quest list UI. Init fills the row's widgets according to the quest's
 * state. The owner's SetBounds and ToggleVisibility calls show or hide the row's container, and
 * the row listens for progress changes only while it is shown. Taking the reward spawns flying
 * resources and raises OnTakeQuest. The rewarded-video button repeats that with a doubled amount.
 * Every RewardedAdvWatched message rechecks whether that button may still be offered.
 */
using System;
using Welvalin.App.Advertising;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.FlyingResources;
using Welvalin.Shared.Library;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Utils;
using Welvalin.Map.CookingSlots.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.Quests.Behaviour
{
	public class QuestItem : MonoBehaviour
	{
		public QAction<Quest> OnGoToQuest = new QAction<Quest>();
		/// <summary>
		/// Passes this row along with the quest, so a handler can read RewardModifier.
		/// </summary>
		public QAction<Quest, QuestItem> OnTakeQuest = new QAction<Quest, QuestItem>();
		
		public Quest Quest { get; private set; }

		/// <summary>
		/// Set just before OnTakeQuest fires: 1 for a normal take and AdvRewardModifier after a
		/// watched video.
		/// </summary>
		public int RewardModifier { get; private set; } = 1;

        private const int AdvRewardModifier = 2;

		[SerializeField] private Transform _container;
		[SerializeField] private TextMeshProUGUI _takeButtonText;
		[SerializeField] private GameObject _toQuestButton;
		[SerializeField] private Image _questIcon;
		[SerializeField] private Slider _progressBar;
		[SerializeField] private TextMeshProUGUI _progressBarText;
		[SerializeField] private Image _completeProgressBarImage;
		[SerializeField] private TextMeshProUGUI _questsDescriptionText;
		[SerializeField] private GameObject _questsDescription;
		[SerializeField] private GameObject _activeQuestRewardPanel;
		[SerializeField] private GameObject _completeQuestsButtons;
		[SerializeField] private GameObject _completeQuestsRewardsPanel;
        [SerializeField] private GameObject _completeOutline;
        [SerializeField] private GameObject _dailyQuestRewardPanel;
		[SerializeField] private QuestReward[] _questRewards;
		[SerializeField] private QuestReward _completeQuestReward;
		[SerializeField] private Animator _newQuestAnimator;
		[SerializeField] private AdvButtonSimple _advButton;

		/// <summary>
		/// Blocks a second take from repeated clicks. Only Init clears it again.
		/// </summary>
		private bool _onTakeButtonClicked;
		
		private RectTransform _transform;
		/// <summary>
		/// The row's top and bottom, given by the owner through SetBounds and used only by
		/// IsVisible.
		/// </summary>
		private float _topBound;
		private float _bottomBound;
        private bool _isInited;
        private bool _isShowing;
		private static readonly int BlinkTrigger = Animator.StringToHash("Blink");

		public void SetBounds(float top, float bottom)
		{
			_topBound = top;
			_bottomBound = bottom;
		}

        /// <summary>
        /// Must be called after Init, since Show and Hide subscribe to and unsubscribe from the
        /// current Quest.
        /// </summary>
        public void ToggleVisibility(float from, float to)
        {
	        if (IsVisible(from, to))
	        {
		        Show();
	        }
	        else
	        {
		        Hide();
	        }
        }

        /// <summary>
        /// Without forceReinit, a second call keeps the first quest. A Finished quest shows the
        /// outline, the action buttons, the complete rewards and the ad button. Any other state
        /// shows the go-to button, the description and the start reward panel. The daily reward
        /// panel is always hidden.
        /// </summary>
        public void Init(Quest quest, bool forceReinit = false)
		{
			if (_isInited && !forceReinit)
			{
				return;
			}

			_isInited = true;
			_onTakeButtonClicked = false;
			Quest = quest;
			
			// кнопка можно запустить квест
			_toQuestButton.SetActive(Quest.QuestState != Enums.QuestState.Finished);
			_completeOutline.SetActive(Quest.QuestState == Enums.QuestState.Finished);
			
			// описание квеста
			_questsDescription.SetActive(Quest.QuestState != Enums.QuestState.Finished);
			
			// награда при начале квеста
			_activeQuestRewardPanel.gameObject.SetActive(Quest.QuestState != Enums.QuestState.Finished);
			
			// награда за выполнение квеста
			_dailyQuestRewardPanel.gameObject.SetActive(false);
			
			// кнопки действий в выполненом квесте
			_completeQuestsButtons.gameObject.SetActive(Quest.QuestState == Enums.QuestState.Finished);
			
			// панель наград в выполненом квесте
			_completeQuestsRewardsPanel.gameObject.SetActive(Quest.QuestState == Enums.QuestState.Finished);
			_questIcon.sprite = MonoSingleton<SpriteManager>.Instance.LoadSprite(quest);
			
			// panels
			_completeProgressBarImage.gameObject.SetActive(Quest.QuestState == Enums.QuestState.Finished);

            // Quest description
			_questsDescriptionText.text = quest.GetDescriptionText();
			
			// NEW панель квеста
			_newQuestAnimator.gameObject.SetActive(quest.QuestState == Enums.QuestState.Started);

            foreach (var reward in _questRewards)
			{
				// Every reward widget receives the same reward list.
				reward.SetRewards(quest.Rewards);
			}

			UpdateProgressBar(Quest);

			InitAdvButton(Quest.QuestState == Enums.QuestState.Finished);
		}

		public void OpenQuests()
		{
			// Moves the quest to Opening and plays the Blink animation on the NEW marker.
			Quest.QuestState = Enums.QuestState.Opening;
			_newQuestAnimator.SetTrigger(BlinkTrigger);
		}

		public void GoToTaskButtonClick()
		{
			FMODUnity.RuntimeManager.PlayOneShot("event:/UI/button_press");
			OnGoToQuest.Invoke(Quest);
		}

        public void OnTakeButtonClick()
		{
			if (_onTakeButtonClicked)
			{
				return;
			}

			_onTakeButtonClicked = true;
			FMODUnity.RuntimeManager.PlayOneShot("event:/UI/button_press");
            
			TakeReward();
        }

		/// <summary>
		/// The quest reports negative values when it has no bar to show. With progress 3 of 5 and
		/// not finished, the bar is at 3 and the text reads "3/5". With a finished quest at 7 of 5,
		/// the bar is full but the text reads "7/5".
		/// </summary>
		public void UpdateProgressBar(Quest quest)
		{
			if (_progressBar == null)
			{
				Debug.LogError(Quest.Name + " _progressBar is NULL!!!");
				return;
			}
			
			var winProgress = 0f;
			var progress = 0f;
			var isFinished = quest.GetQuestProgressState(out progress, out winProgress);

			if (progress < 0 || winProgress < 0)
			{
				_progressBar.gameObject.SetActive(false);
				return;
			}
			else
			{
				_progressBar.gameObject.SetActive(true);
			}

			_progressBar.maxValue = winProgress;
			_progressBar.value = isFinished ? winProgress : progress;
			_progressBarText.text = $"{progress}/{winProgress}";
		}

		private void Hide()
		{
			// Show and Hide do nothing when already in the target state, so the progress
			// subscription is added and removed at most once each.
			if (!_isShowing)
			{
				return;
			}
			_isShowing = false;
			
			Quest.OnProgressChanged -= OnProgressChanged;
			_container.gameObject.SetActive(false);
        }
		
		private void Show()
		{
			if (_isShowing)
			{
				return;
			}
			_isShowing = true;
			
			Quest.OnProgressChanged += OnProgressChanged;
			_container.gameObject.SetActive(true);
        }

        private void TakeBoostedReward()
        {
            TakeReward(AdvRewardModifier);
        }

        private void OnProgressChanged()
        {
            UpdateProgressBar(Quest);
        }

		private bool IsVisible(float from, float to)
		{
			// For a range from 0 to 500, a row with top 100 and bottom 200 passes, since 200 >= 0
			// and 100 <= 500. With a top of 600 it fails, since 600 <= 500 is false.
			return _bottomBound >= from && _topBound <= to;
		}

        private void InitAdvButton(bool questIsFinished)
        {
			_advButton.gameObject.SetActive(questIsFinished);

            if (!questIsFinished)
                return;

            // The button stays hidden when the placement is off for the episode or its video limit
            // is used up.
            var isAdvButtonAvailable = Game.AdvertisingManager.IsPlacementEnabledOnEpisode(EpisodeAdvPlacement.QuestDoubleReward) &&
                                       !Game.AdvertisingManager.IsVideoAdvLimitExceededOnEpisode(EpisodeAdvPlacement.QuestDoubleReward);
		    if (!isAdvButtonAvailable)
		    {
			    _advButton.gameObject.SetActive(false);
			    return;
		    }

		    // A click shows a video. On success the reward is taken doubled; on failure the button
		    // switches to its not-available state.
		    _advButton.Init(() =>
		    {
			    var advCallbacks = new AdvCallbacks
			    {
				    OnSuccessShowed = TakeBoostedReward,
				    OnFailed = () => { _advButton.InitNotAvailable(); }
			    };
			    Game.AdvertisingManager.ShowVideoOnEpisode(advCallbacks, EpisodeAdvPlacement.QuestDoubleReward);
		    }, I2.Loc.ScriptLocalization.Main.modal_end_level_double_bonus);
        }

        private void TakeReward(int rewardModifier = 1)
		{
			// Only Coins and Resource rewards spawn. Other categories are skipped, but they still
			// use up an index.
			for (int i = 0; i < Quest.Rewards.Count; i++)
			{
				ResourceType type;
				int amount;
			
				switch (Quest.Rewards[i].Category)
				{
					case Quests.Rewards.RewardCategory.Coins:
						type = ResourceType.Coin;
						amount = Quest.Rewards[i].GetValue();
						break;
					case Quests.Rewards.RewardCategory.Resource:
						type = ((Quests.Rewards.ResourceQuestReward)Quest.Rewards[i]).Type;
						amount = Quest.Rewards[i].GetValue();
						break;
					default:
						continue;
				}

				amount *= rewardModifier;
				// Index 0 spawns at the first point and every later index at the second. For
				// example, Coins 50 and a resource 10 with modifier 2 fly 100 coins from the first
				// point and 20 resources from the second.
				var creationPoint = i == 0 ? _completeQuestReward.FistRewardRectTransform : _completeQuestReward.SecondRewardRectTransform;
				MonoSingleton<FlyingResourcesManager>.Instance.Spawn(amount, type, creationPoint);
			}
			
			// Set after spawning and before the event, so handlers see the multiplier that was
			// applied.
			RewardModifier = rewardModifier;
			OnTakeQuest.Invoke(Quest, this);
		}

        void OnEnable()
        {
	        // The listener lives from OnEnable to OnDisable, so a disabled row ignores watched
	        // videos.
	        MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.RewardedAdvWatched, OnAdvWatched, ListenerPriority.MiddleLevel);
        }
        
        void Start()
        {
	        _takeButtonText.text = I2.Loc.ScriptLocalization.Main.button_take;
        }

        private void OnDisable()
        {
	        if (MonoSingleton<MessagingSystem>.Instance != null)
	        {
		        MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.RewardedAdvWatched, OnAdvWatched, ListenerPriority.MiddleLevel);
	        }
		}

        private bool OnAdvWatched(IMessage message)
        {
            // Rechecks availability after any rewarded video, so the button hides once the
            // episode's limit is reached.
            InitAdvButton(Quest.QuestState == Enums.QuestState.Finished);
            return false;
        }
	}
}
