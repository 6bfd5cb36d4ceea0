/*
 * Broad reward categories; the specific quest reward types are declared below in a different
 * namespace.
 */
namespace Welvalin.Quests.Rewards
{
    public enum RewardCategory
    {
        Coins,
        Resource,
        Ball,
        Spell,
    }
}

namespace Welvalin.Quests.Enums
{
    public enum QuestRewardType
    {
        SoftCoins,
        BombingSpell,
        WallSpell,
        SlowTimeSpell,
        EarthshakeSpell,
    }
}
