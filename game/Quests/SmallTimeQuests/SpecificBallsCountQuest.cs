/*
 * Limits how many of the three ball slots can be used on the quest's target level. The limit is
 * stored as BallsCount in the quest JSON and counts toward equality.
 */
using Welvalin.Balls.Enums;
using Welvalin.Quests.Enums;

namespace Welvalin.Quests.SmallTimeQuests
{
    public sealed class SpecificBallsCountQuest : SmallTimeQuest
    {
        private const string BallsKey = "BallsCount";
        
        public int BallsCount;
        
        public SpecificBallsCountQuest()
        {
            Category = SmallTimeQuestCategory.SpecificBallsCount;
        }

        public override JSONObject ToJson()
        {
            var json = base.ToJson();
            json.AddField(BallsKey, BallsCount);
            return json;
        }

        protected override void ParseJson(JSONObject jsonObject)
        {
            base.ParseJson(jsonObject);
            BallsCount = (int) jsonObject[BallsKey].i;
        }

        public override bool IsEqual(Quest quest)
        {
            if (!base.IsEqual(quest))
            {
                return false;
            }

            var q = (SpecificBallsCountQuest) quest;
            return BallsCount == q.BallsCount;
        }

        public override bool CheckQuestForLevel(int levelId, out BallCategory[] balls, out bool[] lockedSlots)
        {
            balls = null;
            lockedSlots = null;
            // Outside Opening and Started the level gets no restriction.
            if (QuestState != QuestState.Opening && QuestState != QuestState.Started)
            {
                return false;
            }

            if (CurrentQuestLevel.LevelId == levelId)
            {
                balls = null;

                // Slots at or past BallsCount are locked, e.g. BallsCount 2 gives false, false,
                // true; 0 locks all three and 3 or more locks none. balls stays null, so no
                // specific balls are preset.
                lockedSlots = new bool[3];
                for (var i = 0; i < 3; i++)
                {
                    lockedSlots[i] = i >= BallsCount;
                }

                return true;
            }

            return false;
        }
    }
}
