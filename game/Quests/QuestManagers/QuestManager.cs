/*
 * Keeps the quest pools and the active set. Middle- and long-time quests start once their trigger
 * has fired; free slots are filled with small-time quests picked by weight among those whose
 * target levels are opened and not held by another active quest. A timed refresh drops the
 * unfinished small-time quests and fills again. Taking a finished quest's reward credits it
 * (times the modifier), closes or recycles the quest and saves.
 */
using System.Collections.Generic;
using System.Linq;
using Welvalin.Quests.Enums;
using Welvalin.Quests.LongTimeQuests;
using Welvalin.Quests.MiddleTimeQuests;
using Welvalin.Quests.Rewards;
using Welvalin.Quests.SmallTimeQuests;
using Welvalin.Shared.Library;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Triggers;

namespace Welvalin.Quests.QuestManagers
{
    public class QuestManager
    {
        public QAction OnChanged = new QAction();
        public QAction<Quest> OnSelectedQuestChanged = new QAction<Quest>();

        public List<SmallTimeQuest> SmallTimeQuests { get; private set; }
        public List<MiddleTimeQuest> MiddleTimeQuests { get; private set; }
        public List<LongTimeQuest> LongTimeQuests { get; private set; }
        public List<Quest> ActiveQuests { get; private set; } = new List<Quest>();

        private Quest _selectedQuest;

        /// <summary>
        /// The setter raises OnSelectedQuestChanged on every assignment, even when the same quest
        /// is set again.
        /// </summary>
        public Quest SelectedQuest
        {
            get => _selectedQuest;
            set
            {
                _selectedQuest = value;
                OnSelectedQuestChanged.Invoke(value);
            }
        }

        public QuestManager(List<SmallTimeQuest> smallTimeQuests, List<MiddleTimeQuest> middleTimeQuests, List<LongTimeQuest> longTimeQuests)
        {
            SmallTimeQuests = smallTimeQuests;
            MiddleTimeQuests = middleTimeQuests;
            LongTimeQuests = longTimeQuests;
        }

        public void SetSmallTimeQuests(List<SmallTimeQuest> quests) => SmallTimeQuests = quests;

        public void SetMiddleTimeQuests(List<MiddleTimeQuest> quests) => MiddleTimeQuests = quests;

        public void SetLongTimeQuests(List<LongTimeQuest> quests) => LongTimeQuests = quests;

        /// <summary>
        /// Binds the listener of each quest in the given list; the list itself is stored, not
        /// copied.
        /// </summary>
        public void SetActiveQuests(List<Quest> quests)
        {
            ActiveQuests = quests;
            ActiveQuests.ForEach(q => q.BindListener());
        }

        public void UpdateActiveQuests(int maxCount)
        {
            // ToList evaluates the filter for all middle-time quests before any of them is
            // started. CanStart also binds the trigger listener of any quest whose trigger has not
            // fired yet.
            foreach (var quest in MiddleTimeQuests.Where(q => CanStart(q, q.Trigger)).ToList())
            {
                if (Start(quest))
                {
                    quest.Activate();
                }
            }

            foreach (var quest in LongTimeQuests.Where(q => CanStart(q, q.Trigger)).ToList())
            {
                if (Start(quest))
                {
                    quest.BindListener();
                }
            }

            var openedLevelIds = Game.MapManager.GetOpenedHouseIds();
            // Each pass either starts the picked quest or closes it as auto-finishable. Both leave
            // Pending, so the candidate list shrinks and the loop ends.
            while (ActiveQuests.Count < maxCount)
            {
                // Recomputed on every pass, because the quest started last may now hold some of
                // the opened levels.
                var freeLevelIds = openedLevelIds.Where(id => !ActiveQuests.Any(q => q.ContainsLevels(new List<int> {id}, out _))).ToList();
                var candidates = SmallTimeQuests
                    .Where(q => q.QuestState == QuestState.Pending && q.Weight > 0 && !ActiveQuests.Contains(q) && GetRewardedLevelIds(q, freeLevelIds).Any())
                    .ToList();
                if (candidates.Count == 0)
                {
                    break;
                }

                var quest = PickByWeight(candidates);
                // The quest is given only its rewarded free levels before it is started.
                quest.ActivateQuest(GetRewardedLevelIds(quest, freeLevelIds));
                if (Start(quest))
                {
                    quest.BindListener();
                }
            }

            OnChanged.Invoke();
        }

        public void UpdateActiveQuestsByTime(int maxCount, int smallQuestsAddCount)
        {
            // Finished small quests stay active so their reward can still be taken. The rest are
            // removed and closed, which also keeps them out of the refill because they are no
            // longer Pending.
            foreach (var quest in ActiveQuests.OfType<SmallTimeQuest>().Where(q => q.QuestState != QuestState.Finished).ToList())
            {
                ActiveQuests.Remove(quest);
                quest.Complete();
            }

            // Example: maxCount 3 and smallQuestsAddCount 1 fill the active list up to 4 quests.
            UpdateActiveQuests(maxCount + smallQuestsAddCount);
        }

        public void TakeQuestReward(Quest quest, int rewardModifier = 1)
        {
            if (quest.QuestState != QuestState.Finished)
            {
                return;
            }

            foreach (var reward in quest.Rewards)
            {
                // Coins rewards credit coins and Resource rewards credit their own resource type;
                // other categories pay nothing here. Example: a value of 50 with modifier 2 adds
                // 100.
                switch (reward.Category)
                {
                    case RewardCategory.Coins:
                        Game.Player.AddResources(ResourceType.Coin, reward.GetValue() * rewardModifier, false);
                        break;
                    case RewardCategory.Resource:
                        Game.Player.AddResources(((ResourceQuestReward) reward).Type, reward.GetValue() * rewardModifier, false);
                        break;
                }
            }

            ActiveQuests.Remove(quest);
            quest.Complete();
            Game.SaveManager.SaveAll();
            OnChanged.Invoke();
        }

        public void InitLevel(Arkanoid.Level level)
        {
            ActiveQuests.ForEach(q => q.InitLevel(level));
        }

        private bool CanStart(Quest quest, Trigger trigger)
        {
            if (quest.QuestState != QuestState.Pending || ActiveQuests.Contains(quest))
            {
                return false;
            }

            if (!trigger.IsTriggered)
            {
                trigger.BindListener();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true only when the quest was added to ActiveQuests. An auto-finishable quest is
        /// closed instead, and the callers then do not bind its listener.
        /// </summary>
        private bool Start(Quest quest)
        {
            if (quest.IsCanBeAutofinished())
            {
                quest.QuestState = QuestState.Closed;
                return false;
            }

            quest.QuestState = QuestState.Started;
            ActiveQuests.Add(quest);
            return true;
        }

        /// <summary>
        /// Keeps the ids that are among the quest's target levels and whose house belongs to an
        /// episode the quest has a reward for. Example: with free ids 3 and 7, if only level 7 is a
        /// target and its house's episode has a reward, the result is [7].
        /// </summary>
        private static List<int> GetRewardedLevelIds(SmallTimeQuest quest, List<int> levelIds)
        {
            return levelIds
                .Where(id => quest.LevelsList.Any(l => l.LevelId == id) &&
                             quest.RewardsFromEpisodes.Any(r => r.EpisodeId == Game.MapManager.GetHouseById(id).Settings.EpisodeId))
                .ToList();
        }

        private static SmallTimeQuest PickByWeight(List<SmallTimeQuest> quests)
        {
            // Range with int arguments excludes the maximum, so the roll lies in 0..sum-1.
            // Example: weights 3 and 1 give a sum of 4; rolls 0 to 2 pick the first quest and roll
            // 3 picks the second.
            var roll = UnityEngine.Random.Range(0, quests.Sum(q => q.Weight));
            foreach (var quest in quests)
            {
                roll -= quest.Weight;
                if (roll < 0)
                {
                    return quest;
                }
            }

            // If the loop returns nothing, the last candidate is returned.
            return quests[quests.Count - 1];
        }
    }
}
