/*
 * Serializable shop panel data listing purchase tiers, each a count with its price, separately for
 * Wood, Elixir and Crystal.
 */
using System;
using Welvalin.Shared.Scripts.Settings;

namespace Welvalin.Purchasing {
    [Serializable]
    public sealed class ResourcesShopPanelData {
        [Serializable]
        public class ResourceItemData {
            public int Count;
            public PriceItem Price;
        }
        
        public ResourceItemData[] Wood;
        public ResourceItemData[] Elixir;
        public ResourceItemData[] Crystal;
    }
}
