/*
 * Reads the quest definitions (Data/Settings/Quests: SmallTimeQuests, MiddleTimeQuests and
 * LongTimeQuests arrays) and writes or restores their progress as one array of per-quest
 * progress objects matched by Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welvalin.Quests.LongTimeQuests;
using Welvalin.Quests.MiddleTimeQuests;
using Welvalin.Quests.SmallTimeQuests;

namespace Welvalin.Quests
{
    /// <summary>
    /// Holds the three quest lists parsed from the settings JSON. Progress goes out through
    /// GetJsonObjectProgress and comes back through OverwriteQuestsProgress, and the two are
    /// matched by each quest's Id.
    /// </summary>
    public class QuestsSerializer
    {
        private const string SmallTimeQuestsKey = "SmallTimeQuests";
        private const string MiddleTimeQuestsKey = "MiddleTimeQuests";
        private const string LongTimeQuestsKey = "LongTimeQuests";
        /// <summary>
        /// Key read from each progress object to find its quest; its string must parse as a Guid.
        /// </summary>
        private const string IdKey = "Id";

        public List<SmallTimeQuest> SmallTimeQuests { get; private set; }
        public List<MiddleTimeQuest> MiddleTimeQuests { get; private set; }
        public List<LongTimeQuest> LongTimeQuests { get; private set; }

        /// <summary>
        /// Built fresh on every access, in small, middle, long order. Cast gives the sequence the
        /// type Quest so the other two lists can be appended. GetQuestByGuid returns the first
        /// match in this order.
        /// </summary>
        private IEnumerable<Quest> AllQuests =>
            SmallTimeQuests.Cast<Quest>().Concat(MiddleTimeQuests).Concat(LongTimeQuests);

        /// <summary>
        /// A missing key gives an empty list, so AllQuests never meets a null list.
        /// </summary>
        public QuestsSerializer(JSONObject jsonObject)
        {
            SmallTimeQuests = Parse(jsonObject, SmallTimeQuestsKey, SmallTimeQuest.FromJson);
            MiddleTimeQuests = Parse(jsonObject, MiddleTimeQuestsKey, MiddleTimeQuest.FromJson);
            LongTimeQuests = Parse(jsonObject, LongTimeQuestsKey, LongTimeQuest.FromJson);
        }

        /// <summary>
        /// Expects the array GetJsonObjectProgress writes. A malformed Id makes new Guid throw and
        /// ends the loop, with earlier entries already applied. An Id with no matching quest is
        /// skipped by the null-conditional call.
        /// </summary>
        public void OverwriteQuestsProgress(JSONObject jsonObject)
        {
            foreach (var jsonProgress in jsonObject.list)
            {
                var quest = GetQuestByGuid(new Guid(jsonProgress[IdKey].str));
                quest?.ParseJsonProgress(jsonProgress);
            }
        }

        /// <summary>
        /// Linear search over all three lists; returns null when no quest has the id.
        /// </summary>
        public Quest GetQuestByGuid(Guid id)
        {
            return AllQuests.FirstOrDefault(q => q.Id == id);
        }

        /// <summary>
        /// Writes one progress object per quest in AllQuests order. OverwriteQuestsProgress reads
        /// Id from each object, so each quest's ProgressToJson has to write it.
        /// </summary>
        public JSONObject GetJsonObjectProgress()
        {
            var json = new JSONObject(JSONObject.Type.ARRAY);
            foreach (var quest in AllQuests)
            {
                json.Add(quest.ProgressToJson());
            }

            return json;
        }

        /// <summary>
        /// Maps each array element with the given factory and drops null results, so a factory can
        /// reject an entry by returning null. For example, three entries with one rejected give a
        /// list of two. The key must hold an array, since .list is read directly.
        /// </summary>
        private static List<T> Parse<T>(JSONObject jsonObject, string key, Func<JSONObject, T> fromJson) where T : Quest
        {
            if (!jsonObject.HasField(key))
            {
                return new List<T>();
            }

            return jsonObject[key].list.Select(fromJson).Where(q => q != null).ToList();
        }
    }
}
