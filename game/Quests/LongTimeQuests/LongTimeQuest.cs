/*
 * Shared base for long-running quests that adds a Trigger and a LongTimeQuestCategory on top of
 * Quest. Definition data (trigger and category) and progress data (only whether the trigger fired)
 * are saved separately, each layered on the base JSON. FromJson reads the category first to pick
 * the concrete subclass, then lets that subclass's ParseJson fill in its own fields. UpdateQuest
 * and CopyParams carry trigger state over from another instance, and IsEqual adds the category to
 * the base comparison.
 */
namespace Welvalin.Quests.LongTimeQuests
{
    using Welvalin.Quests.Behaviour;
    using Welvalin.Quests.Enums;
    using Triggers;
    using UnityEngine;

    public abstract class LongTimeQuest : Quest
    {
        // Fields
        private const string TriggerKey = "Trigger";
        /// <summary>
        /// These keys and TriggerKey name the fields that ToJson and ProgressToJson write and the
        /// parse methods read back, so renaming one stops existing saves from loading.
        /// </summary>
        private const string CategoryKey = "Category";
        private const string IsTriggeredKey = "IsTriggered";
        public Trigger Trigger;
        public LongTimeQuestCategory Category;

        public LongTimeQuest()
        {
            // Every new quest starts with a BallProducedTrigger; ParseJson replaces it with the
            // saved trigger.
            Trigger = new BallProducedTrigger();
            Type = QuestType.LongTimeQuest;
        }

        // Public methods
        public override JSONObject ToJson()
        {
            JSONObject jsonQuest = base.ToJson();
            jsonQuest.AddField(TriggerKey, Trigger.ToJson());
            // Category is stored as its integer value, so reordering LongTimeQuestCategory members
            // changes what saved numbers mean.
            jsonQuest.AddField(CategoryKey, (int) Category);
            return jsonQuest;
        }

        public override JSONObject ProgressToJson()
        {
            JSONObject jsonQuest = base.ProgressToJson();
            jsonQuest.AddField(IsTriggeredKey, Trigger.IsTriggered);
            return jsonQuest;
        }

        protected override void ParseJson(JSONObject jsonObject)
        {
            // Protected because loading goes through FromJson, which has already read the category
            // to choose the subclass.
            base.ParseJson(jsonObject);
            Trigger = Trigger.TriggerFromJson(jsonObject[TriggerKey]);
            Category = (LongTimeQuestCategory) (int) jsonObject[CategoryKey].i;
        }

        public override void ParseJsonProgress(JSONObject jsonObject)
        {
            base.ParseJsonProgress(jsonObject);
            // Must run after ParseJson, since it writes into the Trigger instance that ParseJson
            // created.
            Trigger.SetTriggerStateFromSave(jsonObject[IsTriggeredKey].b);
        }

        public static LongTimeQuest FromJson(JSONObject jsonObject)
        {
            // Example: a saved Category matching WatchRewardedVideo builds a
            // WatchRewardedVideoQuest whose ParseJson then also reads VideoCount; an integer
            // matching no case returns null and parses nothing.
            LongTimeQuestCategory category = (LongTimeQuestCategory) (int) jsonObject[CategoryKey].i;
            LongTimeQuest quest = null;
            switch (category)
            {
                case LongTimeQuestCategory.UplockEpisodeBlocker:
                    quest = new CompleteLevelAndBuildBuildingQuest();
                    break;
                case LongTimeQuestCategory.ConnectFacebook:
                    quest = new ConnectFacebookQuest();
                    break;
                case LongTimeQuestCategory.WatchRewardedVideo:
                    quest = new WatchRewardedVideoQuest();
                    break;
            }

            if (quest == null)
            {
                return null;
            }

            quest.ParseJson(jsonObject);
            return quest;
        }

        public override bool IsEqual(Quest quest)
        {
            if (!base.IsEqual(quest))
            {
                return false;
            }

            // Reached only after base.IsEqual succeeds; the cast throws if the other quest is not
            // a LongTimeQuest.
            LongTimeQuest longTimeQuest = (LongTimeQuest) quest;
            return Category == longTimeQuest.Category;
        }

        public override void UpdateQuest(Quest quest)
        {
            base.UpdateQuest(quest);
            LongTimeQuest longTimeQuest = (LongTimeQuest) quest;
            // Trigger state is merged into this quest's existing Trigger object rather than
            // replacing it.
            Trigger.UpdateTrigger(longTimeQuest.Trigger);
        }

        public override void CopyParams(Quest oldQuest)
        {
            base.CopyParams(oldQuest);
            LongTimeQuest oldLongTimeQuest = (LongTimeQuest) oldQuest;
            // Copies the reference, so both quests share one Trigger object afterwards.
            Trigger = oldLongTimeQuest.Trigger;
        }

        // Public methods
        public bool IsFacebookRelatedQuest()
        {
            return Category == LongTimeQuestCategory.ConnectFacebook;
        }
    }
}
