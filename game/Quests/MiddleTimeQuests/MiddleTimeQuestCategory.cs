/*
 * Middle-time quest kinds; the only member, UpgradeBuilding, is 0.
 */
namespace Welvalin.Quests.MiddleTimeQuests
{
    public enum MiddleTimeQuestCategory
    {
        UpgradeBuilding,
    }
}
