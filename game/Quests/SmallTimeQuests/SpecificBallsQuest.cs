/*
 * Presets the balls for the quest's target level from the Balls list and locks the slots that
 * Balls does not fill. Balls round-trips through JSON as an array of integer category values.
 * Equality requires the same balls in the same order.
 */
using System.Linq;
using Welvalin.Balls.Enums;
using Welvalin.Quests.Enums;

namespace Welvalin.Quests.SmallTimeQuests
{
    public sealed class SpecificBallsQuest : SmallTimeQuest
    {
        private const string BallsKey = "Balls";
        
        public BallCategory[] Balls;

        public SpecificBallsQuest()
        {
            // Starts empty so ToJson and IsEqual work before any parsing.
            Balls = new BallCategory[0];
            Category = SmallTimeQuestCategory.SpecificBalls;
        }

        public override JSONObject ToJson()
        {
            var json = base.ToJson();
            var jsonBalls = new JSONObject(JSONObject.Type.ARRAY);
            foreach (var ball in Balls)
            {
                jsonBalls.Add((int) ball);
            }

            json.AddField(BallsKey, jsonBalls);
            return json;
        }

        protected override void ParseJson(JSONObject jsonObject)
        {
            base.ParseJson(jsonObject);
            var jsonBalls = jsonObject[BallsKey];
            // The Balls key must be present; the length of its array sets the array size.
            Balls = new BallCategory[jsonBalls.list.Count];
            for (var i = 0; i < jsonBalls.list.Count; i++)
            {
                var jsonBall = jsonBalls.list[i];
                var ball = (BallCategory) (int) jsonBall.i;
                Balls[i] = ball;
            }
        }

        public override bool IsEqual(Quest quest)
        {
            if (!base.IsEqual(quest))
            {
                return false;
            }

            var q = (SpecificBallsQuest) quest;
            // Length is checked first so the element loop cannot index past the shorter array.
            if (Balls.Length != q.Balls.Length)
            {
                return false;
            }

            for (var i = 0; i < Balls.Length; i++)
            {
                if (Balls[i] != q.Balls[i])
                {
                    return false;
                }
            }

            return true;
        }

        public override bool CheckQuestForLevel(int levelId, out BallCategory[] balls, out bool[] lockedSlots)
        {
            balls = null;
            lockedSlots = null;
            if (QuestState != QuestState.Opening && QuestState != QuestState.Started)
            {
                return false;
            }

            if (CurrentQuestLevel.LevelId == levelId)
            {
                balls = new BallCategory[3];
                lockedSlots = new bool[3];
                // Fills at most three slots from Balls; entries past the third are ignored, and
                // unfilled slots get None and are locked.
                for (var i = 0; i < 3; i++)
                {
                    if (i < Balls.Length)
                    {
                        balls[i] = Balls[i];
                        lockedSlots[i] = false;
                    }
                    else
                    {
                        balls[i] = BallCategory.None;
                        lockedSlots[i] = true;
                    }
                }

                // Reverses the ball order: with Balls A, B this returns balls None, B, A together
                // with lockedSlots true, false, false.
                balls = balls.Reverse().ToArray();
                lockedSlots = lockedSlots.Reverse().ToArray();

                return true;
            }

            return false;
        }
    }
}
