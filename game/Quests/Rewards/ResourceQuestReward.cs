/*
 * A quest reward paid in one resource type (Elixir, Wood, Crystal, Coin).
 */
using Welvalin.Shared.Scripts.Enums;

namespace Welvalin.Quests.Rewards
{
    /// <summary>
    /// Adds a ResourceType to the base reward, and names the icon after the resource instead of the
    /// category.
    /// </summary>
    public class ResourceQuestReward : QuestRewardBase
    {
        private const string TypeKey = "Type";

        public ResourceType Type;

        public override string GetIconName()
        {
            return Type.ToString();
        }

        public override JSONObject ToJson()
        {
            // Base fields come first, then Type, so one object holds Category, Value and Type, and
            // ParseJson reads them back in the same order.
            var json = base.ToJson();
            json.AddField(TypeKey, (int) Type);
            return json;
        }

        protected override void ParseJson(JSONObject jsonObject)
        {
            base.ParseJson(jsonObject);
            Type = (ResourceType) (int) jsonObject[TypeKey].i;
        }
    }
}
