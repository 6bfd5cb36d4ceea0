/*
 * Short quest kinds; None is -1 and 1 is unassigned.
 */
namespace Welvalin.Quests.SmallTimeQuests
{
    public enum SmallTimeQuestCategory
    {
        None = -1,
        Daily = 0,
        Antibonus = 2,
        SpecificBalls = 3,
        SpecificBallsCount = 4
    }
}
