/*
 * Base of every quest: identity (Id, Name, SortId, Description), state, target levels and
 * rewards. ToJson/ParseJson carry the definition, ProgressToJson/ParseJsonProgress the state and
 * the level flags. Setting QuestState to Started or Finished announces the change with a
 * QuestStartedMessage or QuestCompleteMessage carrying SortId and Type.
 */
using System;
using System.Collections.Generic;
using Welvalin.Balls.Enums;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.Map.Scripts.Controllers;
using Welvalin.Quests.Enums;
using Welvalin.Quests.Rewards;
using Welvalin.Shared.Utils;

namespace Welvalin.Quests
{
    /// <summary>
    /// Subclasses supply the sprite name, progress values, navigation to the target and listener
    /// binding. The virtual hooks here default to no levels, nothing to check and not
    /// auto-finishable.
    /// </summary>
    public abstract class Quest
    {
        protected const string IdKey = "Id";
        protected const string NameKey = "Name";
        protected const string SortIdKey = "SortId";
        protected const string DescriptionKey = "Description";
        protected const string RewardsKey = "Rewards";
        protected const string StateKey = "State";
        protected const string LevelsListKey = "LevelsList";

        public Guid Id;
        public string Name;
        public int SortId;
        public string Description;
        /// <summary>
        /// Starts as an empty delegate, so invoking it needs no null check.
        /// </summary>
        public Action OnProgressChanged = () => { };

        protected QuestState _state;
        private List<QuestRewardBase> _rewards = new List<QuestRewardBase>();

        public QuestType Type { get; protected set; }

        public List<QuestLevel> LevelsList { get; set; } = new List<QuestLevel>();

        public virtual List<QuestRewardBase> Rewards
        {
            get => _rewards;
            set => _rewards = value;
        }

        public QuestState QuestState
        {
            get => _state;
            set
            {
                // Setting the same state again returns early, so no duplicate started or complete
                // message is queued.
                if (_state == value)
                {
                    return;
                }

                _state = value;
                // Only Started and Finished are announced; any other state, such as Closed from
                // Complete, changes silently.
                if (_state == QuestState.Started)
                {
                    MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new QuestStartedMessage(SortId, Type));
                }
                else if (_state == QuestState.Finished)
                {
                    MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new QuestCompleteMessage(SortId, Type));
                }
            }
        }

        public virtual JSONObject ToJson()
        {
            var json = new JSONObject();
            json.AddField(IdKey, Id.ToString());
            // A null Name or Description is written as an empty string.
            json.AddField(NameKey, Name ?? string.Empty);
            json.AddField(SortIdKey, SortId);
            json.AddField(DescriptionKey, Description ?? string.Empty);
            var jsonRewards = new JSONObject(JSONObject.Type.ARRAY);
            _rewards.ForEach(r => jsonRewards.Add(r.ToJson()));
            json.AddField(RewardsKey, jsonRewards);
            json.AddField(LevelsListKey, LevelsToJson());
            return json;
        }

        protected virtual void ParseJson(JSONObject jsonObject)
        {
            Id = new Guid(jsonObject[IdKey].str);
            Name = jsonObject[NameKey].str;
            SortId = (int) jsonObject[SortIdKey].i;
            // Description, Rewards and LevelsList are optional when parsing. A missing Description
            // becomes empty, while a missing Rewards or LevelsList leaves the list already held in
            // place.
            Description = jsonObject.HasField(DescriptionKey) ? jsonObject[DescriptionKey].str : string.Empty;
            if (jsonObject.HasField(RewardsKey))
            {
                // Each array element becomes a reward through QuestRewardBase.FromJson, and the
                // result replaces the whole list.
                _rewards = jsonObject[RewardsKey].list.ConvertAll(QuestRewardBase.FromJson);
            }

            if (jsonObject.HasField(LevelsListKey))
            {
                LevelsList = QuestLevel.ListFromJson(jsonObject[LevelsListKey]);
            }
        }

        public virtual JSONObject ProgressToJson()
        {
            var json = new JSONObject();
            json.AddField(IdKey, Id.ToString());
            json.AddField(StateKey, (int) _state);
            json.AddField(LevelsListKey, LevelsToJson());
            return json;
        }

        /// <summary>
        /// Restores the state straight into the field and bypasses the QuestState setter, so
        /// loading progress queues no messages. The Id written by ProgressToJson is not read here.
        /// </summary>
        public virtual void ParseJsonProgress(JSONObject jsonObject)
        {
            _state = (QuestState) (int) jsonObject[StateKey].i;
            if (jsonObject.HasField(LevelsListKey))
            {
                LevelsList = QuestLevel.ListFromJson(jsonObject[LevelsListKey]);
            }
        }

        public virtual bool IsEqual(Quest quest)
        {
            // Two quests match only if both Type and Id agree, so the same Id under different
            // quest types does not match.
            return quest != null && Type == quest.Type && Id == quest.Id;
        }

        /// <summary>
        /// Copies only the state field, again without queueing messages; levels and rewards are
        /// left unchanged.
        /// </summary>
        public virtual void UpdateQuest(Quest quest)
        {
            _state = quest._state;
        }

        public virtual void CopyParams(Quest oldQuest)
        {
            _state = oldQuest._state;
        }

        public virtual string GetDescriptionText()
        {
            return I2.Loc.ScriptLocalization.Get(Description);
        }

        /// <summary>
        /// Base quests claim no levels, so QuestManager treats every opened level as free of them.
        /// </summary>
        public virtual bool ContainsLevels(List<int> levelIds, out int[] lockedLevels)
        {
            lockedLevels = null;
            return false;
        }

        /// <summary>
        /// QuestManager checks this before starting a quest, and a true result closes the quest
        /// instead of starting it.
        /// </summary>
        public virtual bool IsCanBeAutofinished()
        {
            return false;
        }

        public virtual void Complete()
        {
            // QuestManager calls this when a reward is taken or when an unfinished small quest is
            // dropped on refresh.
            QuestState = QuestState.Closed;
        }

        public virtual bool CheckQuestForLevel(int levelId, out BallCategory[] balls, out bool[] lockedSlots)
        {
            balls = null;
            lockedSlots = null;
            return false;
        }

        /// <summary>
        /// Returns false by default; QuestManager.InitLevel calls it on every active quest and
        /// ignores the result.
        /// </summary>
        public virtual bool InitLevel(Arkanoid.Level level)
        {
            return false;
        }

        public abstract string GetQuestSpriteName();

        public abstract bool GetQuestProgressState(out float value, out float maxValue);

        public abstract void GoToTarget();

        public abstract void GoToTarget(EpisodeSceneController episode);

        public abstract void BindListener();

        /// <summary>
        /// Shared by ToJson and ProgressToJson, so both carry each level's id and completion flag.
        /// </summary>
        private JSONObject LevelsToJson()
        {
            var jsonLevels = new JSONObject(JSONObject.Type.ARRAY);
            LevelsList.ForEach(l => jsonLevels.Add(l.ToJson()));
            return jsonLevels;
        }
    }
}
