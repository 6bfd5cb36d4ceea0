/*
 * Analytics codes for purchase item names, purchase types and the way a level ended.
 */
namespace Welvalin.Services.DevToDevStatistic.Enums
{
    public enum InAppPurchaseName
    {
        /// <summary>
        /// Four spell groups of three packs each fill 0 to 11, and extra balls, an added step and
        /// ball packs take 12 to 19.
        /// </summary>
        SpellBombingPack1 = 0,
        SpellBombingPack2 = 1,
        SpellBombingPack3 = 2,
        SpellWallPack1 = 3,
        SpellWallPack2 = 4,
        SpellWallPack3 = 5,
        SpellEarthshakePack1 = 6,
        SpellEarthshakePack2 = 7,
        SpellEarthshakePack3 = 8,
        SpellSlowTimePack1 = 9,
        SpellSlowTimePack2 = 10,
        SpellSlowTimePack3 = 11,
        ExtraBallSimple = 12,
        ExtraBallFire = 13,
        ExtraBallIce = 14,
        BuyAddStep = 15,
        SimpleBall = 16,
        FireBallPack1 = 17,
        FireBallPack2 = 18,
        FireBallPack3 = 19,
    }

    public enum InAppPurchaseType
    {
        Spell = 0,
        ExtraTurn = 1,
        SpeedUp = 2,
        Buy = 3
    }

    public enum FinishLevelStatus
    {
        /// <summary>
        /// True is 0 and False is 1, the reverse of what Convert.ToInt32 gives for a bool.
        /// </summary>
        True = 0,
        False = 1,
        Exit = 2
    }
}
