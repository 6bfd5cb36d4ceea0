/*
 * Market place settings: a list of levels, each with its exchange offers and the price to upgrade.
 */
using System;
using Welvalin.Shared.Scripts.Settings;

namespace Welvalin.Map.InteractionObjects.Json
{
    [Serializable]
    public class MarketPlaceData : InteractionObjectBaseData
    {
        public MarketPlaceLevel[] Levels;
    }

    [Serializable]
    public class MarketPlaceLevel
    {
        public MarketPlaceExchangePosition[] Positions;
        public PriceItem[] UpgradePrice;
    }

    [Serializable]
    public class MarketPlaceExchangePosition
    {
        public string Name;
        /// <summary>
        /// The offer's input (From) and output (To) as price items; Time is an int whose unit is
        /// not shown.
        /// </summary>
        public PriceItem From;
        public PriceItem To;
        public int Time;
        public bool Revolving;
    }
}
