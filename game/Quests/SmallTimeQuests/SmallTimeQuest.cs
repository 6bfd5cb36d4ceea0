/*
 * Models a quest that targets one level from LevelsList and pays one reward list from the
 * RewardsFromEpisodes entry whose episode matches that level's house. ActivateQuest sets three
 * indices: the level, the episode entry and the reward list inside that entry. CurrentQuestLevel,
 * Rewards, serialization and the level checks all read those indices. ToJson and ParseJson carry
 * the full definition including the reward table, while ProgressToJson and ParseJsonProgress carry
 * only the state and the three indices. BindListener registers a LevelComplete listener that moves
 * the quest to Finished when the target level is beaten, and subclasses override
 * CheckQuestForLevel to restrict balls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welvalin.Balls.Enums;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.LevelMessages;
using Welvalin.Map.Scripts.Controllers;
using Welvalin.Map.Scripts.Views;
using Welvalin.Quests.Behaviour;
using Welvalin.Quests.Enums;
using Welvalin.Quests.Rewards;
using Welvalin.Shared.Scripts;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Utils;
using Welvalin.UI;
using UnityEngine;

namespace Welvalin.Quests.SmallTimeQuests
{
    public abstract class SmallTimeQuest : Quest
    {
        private const string CategoryKey = "Category";
        private const string CurrentLevelKey = "CurrentLevel";
        private const string WeightKey = "Weight";
        private const string CurrentRewardIndex1Key = "CurrentRewardIndex1";
        private const string CurrentRewardIndex2Key = "CurrentRewardIndex2";
        private const string RewardsFromEpisodesKey = "RewardsFromEpisodes";

        public SmallTimeQuestCategory Category = SmallTimeQuestCategory.None;
        /// <summary>
        /// Reward table keyed by episode; each entry's Rewards holds alternative reward lists, and
        /// _currentRewardIndex2 picks one of them.
        /// </summary>
        public readonly List<RewardsFromEpisode> RewardsFromEpisodes = new List<RewardsFromEpisode>();

        private int _weight;
        /// <summary>
        /// Position in LevelsList, not a level id; it is persisted under CurrentLevelKey.
        /// </summary>
        private int _currentQuestIndex;
        /// <summary>
        /// _currentRewardIndex1 selects the RewardsFromEpisodes entry and _currentRewardIndex2
        /// selects the reward list inside it.
        /// </summary>
        private int _currentRewardIndex1;
        private int _currentRewardIndex2;

        protected SmallTimeQuest()
        {
            Type = QuestType.SmallTime;
            _currentQuestIndex = 0;
            _currentRewardIndex1 = 0;
            _currentRewardIndex2 = 0;
        }

        public override List<QuestRewardBase> Rewards
        {
            // Derived from the two reward indices, so the setter ignores assignments. Both indices
            // start at 0, so reading this before ActivateQuest or parsing returns the first
            // entry's first list, and it throws if the table is empty.
            get => RewardsFromEpisodes[_currentRewardIndex1].Rewards[_currentRewardIndex2];
            set { }
        }

        public int Weight
        {
            get => _weight;
            set
            {
                _weight = value;
                // Clamps negatives, e.g. setting -5 stores 0; ParseJson and UpdateQuest also go
                // through this setter.
                if (_weight < 0)
                {
                    _weight = 0;
                }
            }
        }

        protected QuestLevel CurrentQuestLevel => LevelsList[_currentQuestIndex];

        public int ActivateQuest(ICollection<int> maxLevelId)
        {
            // Keeps only levels whose id is in maxLevelId. At least one must match: with none,
            // random.Next(0, 0) returns 0 and indexing the empty array throws.
            var suitableIds = LevelsList.Where(l => maxLevelId.Contains(l.LevelId)).ToArray();
            var random = new System.Random();
            // Maps the random pick back to its position in LevelsList, e.g. LevelsList ids 4, 7, 9
            // with maxLevelId {7, 9} and the second suitable level picked gives index 2.
            _currentQuestIndex = LevelsList.IndexOf(suitableIds[random.Next(0, suitableIds.Length)]);

            // Looks up the house whose settings id equals the level id to get its episode. First
            // throws if no house matches, and FindIndex below gives -1 when no reward entry has
            // that episode, which makes the next line throw.
            var episodeId = Game.MapManager.Houses.Values.First(h => h.Settings.Id == CurrentQuestLevel.LevelId).Settings.EpisodeId;
            _currentRewardIndex1 = RewardsFromEpisodes.FindIndex(reward => reward.EpisodeId == episodeId);
            // The upper bound of Next is exclusive, so an entry with 3 reward lists yields 0, 1 or
            // 2.
            _currentRewardIndex2 = random.Next(0, RewardsFromEpisodes[_currentRewardIndex1].Rewards.Count);

            return CurrentQuestLevel.LevelId;
        }

        public override JSONObject ToJson()
        {
            var json = base.ToJson();
            json.AddField(CategoryKey, (int) Category);
            json.AddField(CurrentLevelKey, _currentQuestIndex);
            json.AddField(WeightKey, Weight);
            json.AddField(CurrentRewardIndex1Key, _currentRewardIndex1);
            json.AddField(CurrentRewardIndex2Key, _currentRewardIndex2);
            var jsonRewards = new JSONObject(JSONObject.Type.ARRAY);
            // Writes the whole reward table next to the indices so FromJson can rebuild a complete
            // quest.
            RewardsFromEpisodes.ForEach(r => jsonRewards.Add(r.ToJson()));
            json.AddField(RewardsFromEpisodesKey, jsonRewards);
            return json;
        }

        protected override void ParseJson(JSONObject jsonObject)
        {
            base.ParseJson(jsonObject);
            // Category, weight and level index must be present; the reward indices and the table
            // are optional and keep their current values when absent.
            Category = (SmallTimeQuestCategory) (int) jsonObject[CategoryKey].i;
            Weight = (int) jsonObject[WeightKey].i;
            _currentQuestIndex = (int) jsonObject[CurrentLevelKey].i;
            if (jsonObject.HasField(CurrentRewardIndex1Key))
            {
                _currentRewardIndex1 = (int) jsonObject[CurrentRewardIndex1Key].i;
            }

            if (jsonObject.HasField(CurrentRewardIndex2Key))
            {
                _currentRewardIndex2 = (int) jsonObject[CurrentRewardIndex2Key].i;
            }

            if (jsonObject.HasField(RewardsFromEpisodesKey))
            {
                var jsonRewards = jsonObject[RewardsFromEpisodesKey].list;
                // Appends to RewardsFromEpisodes, which is empty on the fresh instance that
                // FromJson creates.
                jsonRewards.ForEach(j => RewardsFromEpisodes.Add(RewardsFromEpisode.RewardsForEpisodeFromJson(j)));
            }
        }

        public override JSONObject ProgressToJson()
        {
            var json = base.ProgressToJson();
            // Drops the base level list, so progress data holds only the state and the three
            // indices, not the level definitions.
            json.RemoveField(LevelsListKey);
            json.AddField(CurrentLevelKey, _currentQuestIndex);
            json.AddField(CurrentRewardIndex1Key, _currentRewardIndex1);
            json.AddField(CurrentRewardIndex2Key, _currentRewardIndex2);
            return json;
        }

        public override void ParseJsonProgress(JSONObject jsonObject)
        {
            // Writes _state directly and does not call base.ParseJsonProgress; each index is
            // overwritten only when its key is present.
            _state = (QuestState) (int) jsonObject[StateKey].i;
            if (jsonObject.HasField(CurrentLevelKey))
            {
                _currentQuestIndex = (int) jsonObject[CurrentLevelKey].i;
            }

            if (jsonObject.HasField(CurrentRewardIndex1Key))
            {
                _currentRewardIndex1 = (int) jsonObject[CurrentRewardIndex1Key].i;
            }

            if (jsonObject.HasField(CurrentRewardIndex2Key))
            {
                _currentRewardIndex2 = (int) jsonObject[CurrentRewardIndex2Key].i;
            }
        }

        public static SmallTimeQuest FromJson(JSONObject @object)
        {
            // The category picks the concrete subclass; None or any unlisted value returns null
            // without parsing.
            var category = (SmallTimeQuestCategory) (int) @object[CategoryKey].i;
            SmallTimeQuest quest = null;
            switch (category)
            {
                case SmallTimeQuestCategory.None: break;
                case SmallTimeQuestCategory.Daily:
                    quest = new DailyQuest();
                    break;
                case SmallTimeQuestCategory.Antibonus:
                    quest = new AntibonusQuest();
                    break;
                case SmallTimeQuestCategory.SpecificBalls:
                    quest = new SpecificBallsQuest();
                    break;
                case SmallTimeQuestCategory.SpecificBallsCount:
                    quest = new SpecificBallsCountQuest();
                    break;
            }

            if (quest == null)
            {
                return null;
            }

            // Parsing runs after construction, so the subclass ParseJson override also reads its
            // own extra fields.
            quest.ParseJson(@object);
            return quest;
        }

        public override void CopyParams(Quest oldQuest)
        {
            base.CopyParams(oldQuest);
            SmallTimeQuest quest = (SmallTimeQuest) oldQuest;
            // Replaces the level list with the old quest's and takes its weight, level index and
            // reward indices.
            LevelsList.Clear();
            LevelsList.AddRange(quest.LevelsList);
            Weight = quest.Weight;
            _currentQuestIndex = quest._currentQuestIndex;
            _currentRewardIndex1 = quest._currentRewardIndex1;
            _currentRewardIndex2 = quest._currentRewardIndex2;
        }

        public override bool IsEqual(Quest quest)
        {
            if (base.IsEqual(quest))
            {
                var q = (SmallTimeQuest) quest;
                // Equality ignores weight and the reward indices, so same category and same level
                // index count as equal even with different rewards.
                return Category == q.Category && _currentQuestIndex == q._currentQuestIndex;
            }

            return false;
        }

        public override void UpdateQuest(Quest quest)
        {
            base.UpdateQuest(quest);
            var q = (SmallTimeQuest) quest;
            Weight = q.Weight;
            _currentQuestIndex = q._currentQuestIndex;
            _currentRewardIndex1 = q._currentRewardIndex1;
            _currentRewardIndex2 = q._currentRewardIndex2;
        }

        public override void Complete()
        {
            // Clears the completion flag on every level, the current one included, and returns the
            // quest to Pending.
            CurrentQuestLevel.IsComplete = false;
            foreach (var l in LevelsList)
            {
                l.IsComplete = false;
            }

            QuestState = QuestState.Pending;
        }

        public override bool ContainsLevels(List<int> levelIds, out int[] lockedLevels)
        {
            // Only the current target level is reported as locked.
            if (levelIds.Contains(CurrentQuestLevel.LevelId))
            {
                lockedLevels = new[] {CurrentQuestLevel.LevelId};
                return true;
            }

            lockedLevels = null;
            return false;
        }

        public override string GetQuestSpriteName()
        {
            return Category.ToString();
        }

        public override bool GetQuestProgressState(out float value, out float maxValue)
        {
            // Progress is all or nothing: 0 of 1 until Finished, then 1 of 1.
            value = QuestState == QuestState.Finished ? 1 : 0;
            maxValue = 1;
            return QuestState == QuestState.Finished;
        }

        public int GetCurrentLevelId()
        {
            return CurrentQuestLevel.LevelId;
        }

        public override void GoToTarget()
        {
        }

        public override void GoToTarget(EpisodeSceneController episode)
        {
            // When this episode has no controller for the target level, loads the episode of the
            // house looked up by that level id instead of moving the camera.
            if (!episode.LevelControllers.ContainsKey(CurrentQuestLevel.LevelId))
            {
                SceneManager.LoadEpisode(Game.MapManager.GetHouseById(CurrentQuestLevel.LevelId).Settings.EpisodeId);
            }
            else
            {
                var houseModel = episode.LevelControllers[CurrentQuestLevel.LevelId].HouseModel;
                // Camera and arrow act only when the level's house belongs to the episode shown,
                // while the selected quest is cleared in either case inside this branch.
                if (houseModel.Settings.EpisodeId == episode.EpisodeId)
                {
                    var scrollableCamera = UnityEngine.Object.FindObjectOfType<ScrollableCamera>();
                    // The quest pop-up is closed only after the camera finishes moving to the
                    // level.
                    scrollableCamera.MoveCameraToTarget(episode.LevelControllers[CurrentQuestLevel.LevelId].transform, () =>
                    {
                        var questPopUp = UnityEngine.Object.FindObjectOfType<QuestPopUpPanel>();
                        questPopUp.PanelCloseHandler();
                    });

                    var arrowPosition = episode.LevelControllers[CurrentQuestLevel.LevelId].View.GetIconAnchorPosition();
                    QuestArrow.Instance.Init(arrowPosition);
                    QuestArrow.Instance.Show();
                }

                QuestController.Instance.QuestManager.SelectedQuest = null;
            }
        }

        public override bool CheckQuestForLevel(int levelId, out BallCategory[] balls, out bool[] lockedSlots)
        {
            // Base small-time quests set no ball limits; both subclasses override this.
            lockedSlots = null;
            balls = null;
            return false;
        }

        public override bool InitLevel(Arkanoid.Level level)
        {
            // Applies only while Opening or Started, and only when the scene's current level is
            // the target.
            if (QuestState != QuestState.Opening && QuestState != QuestState.Started)
            {
                return false;
            }

            return SceneManager.CurrentLevelId == CurrentQuestLevel.LevelId;
        }

        public override void BindListener()
        {
            MessagingSystem.Instance.AddListener(MessageType.LevelComplete, HandleLevelCompleteMessage, ListenerPriority.MiddleLevel);
        }

        private bool HandleLevelCompleteMessage(IMessage msg)
        {
            // Completion messages are ignored while the quest is not active.
            if (QuestState == QuestState.Pending || QuestState == QuestState.Finished || QuestState == QuestState.Closed)
            {
                return false;
            }

            var levelCompleteMessage = (LevelCompleteMessage)msg;
            // Returns false on every path, whether or not the message matched.
            if (levelCompleteMessage.LevelId == CurrentQuestLevel.LevelId)
            {
                CurrentQuestLevel.IsComplete = true;
                QuestState = QuestState.Finished;
                return false;
            }

            return false;
        }

        public override string GetDescriptionText()
        {
            // The base description is used as a format string whose {0} receives the target level
            // id.
            return string.Format(base.GetDescriptionText(), CurrentQuestLevel.LevelId);
        }
    }
}
