/*
 * Shared base for medium-running quests that mirrors the long-running base. It adds a Trigger and
 * a MiddleTimeQuestCategory to the Quest JSON and stores only the trigger's fired flag as
 * progress. FromJson picks the concrete subclass from the saved category before parsing.
 * UpdateQuest and CopyParams carry trigger state from another instance, IsEqual adds the category,
 * and subclasses must implement Activate.
 */
namespace Welvalin.Quests.MiddleTimeQuests
{
    using Welvalin.Quests.Enums;
    using Triggers;

    public abstract class MiddleTimeQuest : Quest
    {
        private const string CategoryKey = "Category";
        private const string TriggerKey = "Trigger";
        /// <summary>
        /// Holds the same "IsTriggered" string as the long-running base, so both quest kinds save
        /// the trigger flag under one field name.
        /// </summary>
        private const string IdTriggeredKey = "IsTriggered";
        public Trigger Trigger;
        public MiddleTimeQuestCategory Category;
        public abstract void Activate();

        protected MiddleTimeQuest()
        {
            // Default trigger, replaced by ParseJson when a saved quest loads.
            Trigger = new BallProducedTrigger();
            Type = QuestType.MiddleTime;
        }

        // Public methods
        public override JSONObject ToJson()
        {
            JSONObject jsonQuest = base.ToJson();
            jsonQuest.AddField(TriggerKey, Trigger.ToJson());
            jsonQuest.AddField(CategoryKey, (int) Category);
            return jsonQuest;
        }

        protected override void ParseJson(JSONObject jsonObject)
        {
            base.ParseJson(jsonObject);
            Trigger = Trigger.TriggerFromJson(jsonObject[TriggerKey]);
            // Category is read back as the integer ToJson wrote, so enum member order must stay
            // stable for saves.
            Category = (MiddleTimeQuestCategory) (int) jsonObject[CategoryKey].i;
        }

        public override JSONObject ProgressToJson()
        {
            JSONObject jsonQuest = base.ProgressToJson();
            jsonQuest.AddField(IdTriggeredKey, Trigger.IsTriggered);
            return jsonQuest;
        }

        public override void ParseJsonProgress(JSONObject jsonObject)
        {
            base.ParseJsonProgress(jsonObject);
            // Must run after ParseJson, because it updates the Trigger that ParseJson assigned.
            Trigger.SetTriggerStateFromSave(jsonObject[IdTriggeredKey].b);
        }

        public static MiddleTimeQuest FromJson(JSONObject jsonObject)
        {
            // Only UpgradeBuilding maps to a class; any other value returns null without parsing.
            MiddleTimeQuestCategory category = (MiddleTimeQuestCategory) (int) jsonObject[CategoryKey].i;
            MiddleTimeQuest quest = null;

            switch (category)
            {
                case MiddleTimeQuestCategory.UpgradeBuilding:
                    quest = new UpgradeBuildingQuest();
                    break;
                default:
                    break;
            }

            if (quest == null)
            {
                return null;
            }

            quest.ParseJson(jsonObject);
            return quest;
        }

        public override void UpdateQuest(Quest quest)
        {
            base.UpdateQuest(quest);
            MiddleTimeQuest middleTimeQuest = (MiddleTimeQuest) quest;
            // Merges state into the existing Trigger object instead of replacing it.
            Trigger.UpdateTrigger(middleTimeQuest.Trigger);
        }

        public override void CopyParams(Quest oldQuest)
        {
            base.CopyParams(oldQuest);
            MiddleTimeQuest oldMiddleTimeQuest = (MiddleTimeQuest) oldQuest;
            // Shares the old quest's Trigger object rather than copying its state.
            Trigger = oldMiddleTimeQuest.Trigger;
        }

        public override bool IsEqual(Quest quest)
        {
            if (!base.IsEqual(quest))
            {
                return false;
            }

            // Reached only after base.IsEqual succeeds; the cast throws for a quest that is not a
            // MiddleTimeQuest.
            MiddleTimeQuest middleTimeQuest = (MiddleTimeQuest) quest;
            return Category == middleTimeQuest.Category;
        }
    }
}
