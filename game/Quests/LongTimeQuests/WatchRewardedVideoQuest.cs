/*
 * Long-running quest finished after the player watches VideoCount rewarded ads. VideoCount belongs
 * to the definition JSON and the watched tally to the progress JSON, so the target and the tally
 * are restored separately. BindListener subscribes to RewardedAdvWatched for every state except
 * Inactive, Finished and Closed. Each message raises the tally and reports progress; at the target
 * it finishes the quest and unsubscribes. GoToTarget starts a rewarded video on the quest
 * placement unless the episode's ad limit is reached.
 */
namespace Welvalin.Quests.LongTimeQuests
{
    using Welvalin.App.Advertising;
    using Welvalin.EventSystem;
    using Welvalin.EventSystem.Messages;
    using Welvalin.Map.Scripts.Controllers;
    using Welvalin.Quests.Behaviour;
    using Welvalin.Quests.Enums;
    using Welvalin.Shared.Scripts;
    using static Welvalin.Shared.Scripts.Game;
    using UnityEngine;
    using Welvalin.Shared.Utils;

    public class WatchRewardedVideoQuest : LongTimeQuest
    {
        // Fields
        private const string WatchedCountKey = "WatchedCount";
        private const string VideoCountKey = "VideoCount";
        public int VideoCount;
        /// <summary>
        /// Number of ads counted so far; starts at 0 and is restored by ParseJsonProgress.
        /// </summary>
        private int _watchedCount;

        // Constructors
        public WatchRewardedVideoQuest()
        {
            Category = LongTimeQuestCategory.WatchRewardedVideo;
        }

        // Public methods
        public override JSONObject ToJson()
        {
            JSONObject jsonQuest = base.ToJson();
            jsonQuest.AddField(VideoCountKey, VideoCount);
            return jsonQuest;
        }

        protected override void ParseJson(JSONObject jsonObject)
        {
            base.ParseJson(jsonObject);
            VideoCount = (int) jsonObject[VideoCountKey].i;
        }

        public override JSONObject ProgressToJson()
        {
            JSONObject jsonQuest = base.ProgressToJson();
            jsonQuest.AddField(WatchedCountKey, _watchedCount);
            return jsonQuest;
        }

        public override void ParseJsonProgress(JSONObject jsonObject)
        {
            base.ParseJsonProgress(jsonObject);
            _watchedCount = (int) jsonObject[WatchedCountKey].i;
        }

        public override bool GetQuestProgressState(out float value, out float maxValue)
        {
            value = _watchedCount;
            maxValue = VideoCount;
            // Example: 2 of 3 watched gives value 2 and maxValue 3; the result is true only once
            // the quest is Finished.
            return QuestState == QuestState.Finished;
        }

        public override void GoToTarget()
        {
            // With the limit for the Quest placement reached, nothing happens: no ad is shown.
            if (Game.AdvertisingManager.IsVideoAdvLimitExceededOnEpisode(EpisodeAdvPlacement.Quest))
            {
                return;
            }

            // A fresh AdvCallbacks is passed; the quest counts views only through the
            // RewardedAdvWatched message handled below.
            AdvCallbacks callbacks = new AdvCallbacks();
            Game.AdvertisingManager.ShowVideoOnEpisode(callbacks, EpisodeAdvPlacement.Quest);
        }

        public override void GoToTarget(EpisodeSceneController episode)
        {
            return;
        }

        public override string GetQuestSpriteName()
        {
            return Category.ToString();
        }

        public override void BindListener()
        {
            if (QuestState == QuestState.Pending ||
                QuestState == QuestState.Finished ||
                QuestState == QuestState.Closed)
            {
                return;
            }

            MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.RewardedAdvWatched,
                HandleRewardedAdvWatchedMessage);
        }

        public override string GetDescriptionText()
        {
            // The base text is a format string whose placeholder receives VideoCount; a null or
            // empty base text yields an empty string instead of being formatted.
            return !string.IsNullOrEmpty(base.GetDescriptionText())
                ? string.Format(base.GetDescriptionText(), VideoCount)
                : string.Empty;
        }

        // Private methods
        private bool HandleRewardedAdvWatchedMessage(IMessage message)
        {
            // The message itself is not read, so every rewarded ad counts, whatever its placement.
            _watchedCount++;
            // Example with VideoCount 3: counts 1 and 2 report progress and return; count 3
            // reports progress and falls through to finish. A count above VideoCount (for instance
            // 1 when VideoCount is 0) skips the progress report and finishes directly.
            if (_watchedCount <= VideoCount)
            {
                OnProgressChanged();
                if (_watchedCount < VideoCount)
                {
                    return false;
                }
            }

            QuestState = QuestState.Finished;
            MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.RewardedAdvWatched, 
                HandleRewardedAdvWatchedMessage);

            return false;
        }
    }
}
