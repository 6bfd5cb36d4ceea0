/*
 * Serializable shop panel data giving, for each spell kind, purchase tiers of count, price and
 * in-app purchase name; GetSpellData picks the array for a category.
 */
using System;
using Welvalin.Services.DevToDevStatistic.Enums;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Settings;

namespace Welvalin.Purchasing {
    [Serializable]
    public class SpellsShopPanelData {
        [Serializable]
        public class SpellItemData {
            public int Count;
            public PriceItem Price;
            public InAppPurchaseName InAppPurchaseName;
        }
        
        public SpellItemData[] Bombing;
        public SpellItemData[] Wall;
        public SpellItemData[] SlowTime;
        public SpellItemData[] Earthshake;
        public SpellItemData[] FireBuff;

        /// <summary>
        /// None returns null rather than an empty array, and any category without a case here
        /// throws ArgumentOutOfRangeException. Callers that loop over every SpellCategory value
        /// must handle both outcomes.
        /// </summary>
        public SpellItemData[] GetSpellData(SpellCategory spellCategory) {
            switch (spellCategory) {
                case SpellCategory.None:
                    return null;
                case SpellCategory.Bombing:
                    return Bombing;
                case SpellCategory.Wall:
                    return Wall;
                case SpellCategory.SlowTime:
                    return SlowTime;
                case SpellCategory.Earthshake:
                    return Earthshake;
                default:
                    throw new ArgumentOutOfRangeException("spellCategory", spellCategory, null);
            }
        }
    }
}
