/*
 * Small-time quest that asks to complete its target level.
 */
namespace Welvalin.Quests.SmallTimeQuests
{
    public sealed class DailyQuest : SmallTimeQuest
    {
        public DailyQuest()
        {
            Category = SmallTimeQuestCategory.Daily;
        }
    }
}
