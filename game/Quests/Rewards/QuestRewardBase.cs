/*
 * A quest reward: its category and amount. Resource rewards carry their resource type
 * (ResourceQuestReward); FromJson picks the class from the category.
 */
namespace Welvalin.Quests.Rewards
{
    /// <summary>
    /// Plain reward of a category and amount. FromJson picks ResourceQuestReward for the Resource
    /// category so that its extra Type field is read too.
    /// </summary>
    public class QuestRewardBase
    {
        protected const string CategoryKey = "Category";
        protected const string ValueKey = "Value";

        public RewardCategory Category;
        public int Value;

        public int GetValue()
        {
            return Value;
        }

        /// <summary>
        /// Overridden where the icon is named after something other than the category.
        /// </summary>
        public virtual string GetIconName()
        {
            return Category.ToString();
        }

        public string GetValueString()
        {
            return Value.ToString();
        }

        /// <summary>
        /// Category is written as its int value, so the number each RewardCategory member has
        /// decides how saved rewards read back.
        /// </summary>
        public virtual JSONObject ToJson()
        {
            var json = new JSONObject();
            json.AddField(CategoryKey, (int) Category);
            json.AddField(ValueKey, Value);
            return json;
        }

        protected virtual void ParseJson(JSONObject jsonObject)
        {
            Category = (RewardCategory) (int) jsonObject[CategoryKey].i;
            Value = (int) jsonObject[ValueKey].i;
        }

        /// <summary>
        /// Reads Category once to choose the class. ParseJson is virtual, so a resource reward also
        /// reads its Type.
        /// </summary>
        public static QuestRewardBase FromJson(JSONObject jsonObject)
        {
            var reward = (RewardCategory) (int) jsonObject[CategoryKey].i == RewardCategory.Resource
                ? new ResourceQuestReward()
                : new QuestRewardBase();
            reward.ParseJson(jsonObject);
            return reward;
        }
    }
}
