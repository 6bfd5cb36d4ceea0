/*
 * One target level of a quest and whether it has been completed for that quest.
 */
using System.Collections.Generic;

namespace Welvalin.Quests
{
    /// <summary>
    /// Serialized as a two-field JSON object; Quest stores lists of these both in its definition
    /// and in its saved progress.
    /// </summary>
    public class QuestLevel
    {
        private const string LevelIdKey = "LevelId";
        private const string IsCompleteKey = "IsComplete";

        public int LevelId;

        public bool IsComplete { get; set; }

        public JSONObject ToJson()
        {
            var json = new JSONObject();
            json.AddField(LevelIdKey, LevelId);
            json.AddField(IsCompleteKey, IsComplete);
            return json;
        }

        public static List<QuestLevel> ListFromJson(JSONObject jsonObject)
        {
            // Each element needs LevelId, while a missing IsComplete reads as false. The result is
            // a new list in array order.
            return jsonObject.list.ConvertAll(j => new QuestLevel
            {
                LevelId = (int) j[LevelIdKey].i,
                IsComplete = j.HasField(IsCompleteKey) && j[IsCompleteKey].b
            });
        }
    }
}
