/*
 * Small-time quest that asks to complete its target level, shown under the antibonus category.
 */
namespace Welvalin.Quests.SmallTimeQuests
{
    public sealed class AntibonusQuest : SmallTimeQuest
    {
        public AntibonusQuest()
        {
            Category = SmallTimeQuestCategory.Antibonus;
        }
    }
}
