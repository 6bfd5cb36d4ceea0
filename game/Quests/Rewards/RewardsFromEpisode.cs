/*
 * The reward lists a small-time quest can pay in one episode; one list is picked when the quest
 * is activated.
 */
using System.Collections.Generic;

namespace Welvalin.Quests.Rewards
{
    public class RewardsFromEpisode
    {
        private const string EpisodeIdKey = "EpisodeId";
        private const string RewardsKey = "Rewards";

        public int EpisodeId;
        /// <summary>
        /// Each inner list is one candidate set of rewards paid together; the outer list holds the
        /// alternatives.
        /// </summary>
        public List<List<QuestRewardBase>> Rewards = new List<List<QuestRewardBase>>();

        /// <summary>
        /// Mirrors the nested lists as an array of arrays. For example, two sets holding one and
        /// two rewards are written as [[r],[r,r]].
        /// </summary>
        public JSONObject ToJson()
        {
            var json = new JSONObject();
            json.AddField(EpisodeIdKey, EpisodeId);
            var jsonRewards = new JSONObject(JSONObject.Type.ARRAY);
            foreach (var rewards in Rewards)
            {
                var jsonList = new JSONObject(JSONObject.Type.ARRAY);
                rewards.ForEach(r => jsonList.Add(r.ToJson()));
                jsonRewards.Add(jsonList);
            }

            json.AddField(RewardsKey, jsonRewards);
            return json;
        }

        /// <summary>
        /// Reads the nested arrays back with QuestRewardBase.FromJson, so resource rewards return
        /// as ResourceQuestReward. The Rewards key must be present and hold arrays of arrays.
        /// </summary>
        public static RewardsFromEpisode RewardsForEpisodeFromJson(JSONObject jsonObject)
        {
            return new RewardsFromEpisode
            {
                EpisodeId = (int) jsonObject[EpisodeIdKey].i,
                Rewards = jsonObject[RewardsKey].list.ConvertAll(j => j.list.ConvertAll(QuestRewardBase.FromJson))
            };
        }
    }
}
