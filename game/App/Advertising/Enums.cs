/*
 * Integer codes for the ad provider, the map and level placements that request ads, the ad types
 * offered on a level, and the rewarded video mode.
 */
namespace Welvalin.App.Advertising
{
    public enum AdvertisingPlatformType
    {
        /// <summary>
        /// Numbering starts at 2, so a field left at its default value of 0 names no provider.
        /// </summary>
        TapDaq  = 2,
        PolySdk = 3,
        Appodeal = 4,
    }

    public enum EpisodeAdvPlacement
    {
        /// <summary>
        /// Value 1 is not assigned, so Marketplace is 2.
        /// </summary>
        NotEnoughEnergy = 0,
        Marketplace     = 2,
        SkipLevel       = 3,
        AdvChest        = 4,
        DoubleChestReward = 5,
        DoubleLevelReward = 6,
        Quest               = 7,
        QuestDoubleReward   = 8,
    }

    public enum LevelAdvPlacement
    {
        LevelFail           = 0,
        EarthQueake         = 1,
        JellyCloud          = 2,
        Fence               = 3,
        BigBoom             = 4,
    }

    public enum AdvTypeOnLevel
    {
        ExtraStep   = 1,
        SpellBombing = 2,
        SpellWall = 3,
        SpellEarthshake = 4,
        SpellSlowTime = 5,
        FireBuff = 6,
    }

    public enum RewardedVideoMode
    {
        Episode = 0,
        Level   = 1,
    }
}
