/*
 * Codes for map interaction buildings: their kind, status, identity in each episode, consumable
 * identity, marketplace exchange progress, portal conditions and chest bonus source. Alias and
 * consumable codes are explicit integers grouped by episode, so any stored or compared value
 * depends on each member keeping its number.
 */
namespace Welvalin.Map.InteractionObjects.Enums
{
    /// <summary>
    /// Numbered 1 to 6, so 0 names no kind.
    /// </summary>
    public enum InteractionObjectType
    {
        Farm = 1,
        MarketPlace = 2,
        LevelBlocker = 3,
        EpisodeBlocker = 4,
        Decoration = 5,
        Obelisk = 6
    }

    public enum InteractionObjectStatus
    {
        /// <summary>
        /// Disabled is 0, the value an unset status takes.
        /// </summary>
        Disabled = 0,
        Damaged = 1,
        Working = 2,
    }

    public enum InteractionObjectAlias
    {
        /// <summary>
        /// Alias codes run in episode blocks: 1 to 3 for episode 1, 4 to 10 for episode 2, 11 to 20
        /// for episode 3, and 21 to 31 for episode 4.
        /// </summary>
        None = 0,

        ElixirFarmEpisode1 = 1,
        MarketPlaceEpisode1 = 2,
        EpisodeBlockerEpisode1 = 3,

        ElixirFarmEpisode2 = 4,
        WoodFarmEpisode2 = 5,
        MarketPlaceEpisode2 = 6,
        EpisodeBlockerEpisode2 = 7,
        DecorationBuildingEpisode2 = 8,
        ObeliskEpisode2 = 9,
        LevelBlocker1Episode2 = 10,

        EpisodeBlockerEpisode3 = 11,
        LevelBlocker1Episode3 = 12,
        LevelBlocker2Episode3 = 13,
        LevelBlocker3Episode3 = 14,
        ElixirFarmEpisode3 = 15,
        WoodFarmEpisode3 = 16,
        DecorationBuilding1Episode3 = 17,
        DecorationBuilding2Episode3 = 18,
        MarketPlaceEpisode3 = 19,
        ObeliskEpisode3 = 20,

        EpisodeBlockerEpisode4 = 21,
        LevelBlocker1Episode4 = 22,
        LevelBlocker2Episode4 = 23,
        LevelBlocker3Episode4 = 24,
        ElixirFarmEpisode4 = 25,
        WoodFarmEpisode4 = 26,
        DecorationBuilding1Episode4 = 27,
        DecorationBuilding2Episode4 = 28,
        DecorationBuilding3Episode4 = 29,
        MarketPlaceEpisode4 = 30,
        ObeliskEpisode4 = 31,
    }

    /// <summary>
    /// Numbering differs from InteractionObjectAlias even where names match: WoodFarmEpisode2 is 5
    /// there and 3 here, so map between the two by name.
    /// </summary>
    public enum InteractionObjectConsumable
    {
        None = 0,
        ElixirFarmEpisode1 = 1,
        MarketPlaceEpisode1 = 2,
        WoodFarmEpisode2 = 3,
        ElixirFarmEpisode2 = 4,
        LevelBlockerEpisode2 = 5,
        FireObeliskEpisode2 = 6,
        Decoration1Episode2 = 7,
        MarketPlaceEpisode2 = 8,

        ElixirFarmEpisode3 = 9,
        WoodFarmEpisode3 = 10,
        LevelBlocker1Episode3 = 11,
        LevelBlocker2Episode3 = 12,
        LevelBlocker3Episode3 = 13,
        MarketPlaceEpisode3 = 14,
        /// <summary>
        /// 15 is skipped, so Decoration1Episode3 is 16.
        /// </summary>
        Decoration1Episode3 = 16,
        Decoration2Episode3 = 17,

        ElixirFarmEpisode4 = 18,
        WoodFarmEpisode4 = 19,
        LevelBlocker1Episode4 = 20,
        LevelBlocker2Episode4 = 21,
        LevelBlocker3Episode4 = 22,
        MarketPlaceEpisode4 = 23,
        Decoration1Episode4 = 24,
        Decoration2Episode4 = 25,
        Decoration3Episode4 = 26,
    }

    public enum MarketPlaceExchangeStatus
    {
        None = 0,
        Exchanging = 1,
        Finished = 2
    }

    /// <summary>
    /// Starts at 1, so 0 names no condition.
    /// </summary>
    public enum PortalStateConditionType
    {
        LevelCleaned = 1,
        InteractionBuildingWorking = 2,
    }

    public enum ChestBonusType
    {
        Adv = 0,
        Daily = 1,
    }
}
