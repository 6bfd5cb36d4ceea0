/*
 * Describes a chest pack whose contents can come in several variations; SelectedIndex chooses one,
 * and it is returned as Items. Variations come from a single array given in code, from a list of
 * prices converted to resource items, or from a JSON shop entry. That entry holds name, chest_type
 * and a nested allContentVariations array. Every constructor starts with SelectedIndex 0.
 */
using System;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Settings;
using Welvalin.UI.Shop.Enums;

namespace Welvalin.Purchasing {
    public class ChestPackItemData : PackItemData {
        /// <summary>
        /// The outer index is the variation and the inner index is the item within it. It stays
        /// null when a JSON entry has no allContentVariations field.
        /// </summary>
        private PackContentItem[][] AllContentVariations { get; set; }

        public int VariationsCount {
            get { return (AllContentVariations != null) ? AllContentVariations.Length : 0; }
        }

        /// <summary>
        /// Resolved on each read through GetContentByVariationIndex, so changing SelectedIndex
        /// changes Items immediately.
        /// </summary>
        public override PackContentItem[] Items {
            get { return GetContentByVariationIndex(SelectedIndex); }
        }

        public override ShopPackType PackType {
            get { return ShopPackType.Chest; }
        }

        public int SelectedIndex { get; set; }
        
        public string Name { get; set; }

        public ChestType ChestType;

        /// <summary>
        /// No variations gives null. An out-of-range index falls back to variation 0 rather than
        /// throwing. Example: with 2 variations, index 1 returns the second, while index 5 or -1
        /// returns the first.
        /// </summary>
        public PackContentItem[] GetContentByVariationIndex(int index) {
            if (AllContentVariations == null || AllContentVariations.Length == 0) {
                return null;
            }

            if (index < 0 || index >= AllContentVariations.Length) {
                return AllContentVariations[0];
            }

            return AllContentVariations[index];
        }

        public ChestPackItemData(ChestType type, PackContentItem[] packContentItems) {
            ChestType = type;
            AllContentVariations = new [] { packContentItems };
            SelectedIndex = 0;
        }

        /// <summary>
        /// Each price entry becomes one ResourceContentItem with the same Count and resource, all
        /// in a single variation.
        /// </summary>
        public ChestPackItemData(ChestType type, PriceItem[] priceItems) {
            ChestType = type;
            AllContentVariations = new PackContentItem[1][];
            
            var packContentItems = new PackContentItem[priceItems.Length];
            
            for (var i = 0; i < priceItems.Length; i++) {
                packContentItems[i] = new ResourceContentItem {
                    Count = priceItems[i].Count,
                    ResourceType = priceItems[i].Resource
                };
            }

            AllContentVariations[0] = packContentItems;
            SelectedIndex = 0;
        }

        public ChestPackItemData(JSONObject jObject) : base(jObject) {
            SelectedIndex = 0;
            Name = jObject["name"].str;
            // Enum.Parse throws when chest_type is not a ChestType member name, so a bad entry
            // fails the whole construction.
            ChestType = (ChestType) Enum.Parse(typeof(ChestType), jObject["chest_type"].str);

            if (jObject["allContentVariations"] != null) {
                AllContentVariations = new PackContentItem[jObject["allContentVariations"].Count][];
                for (var index = 0; index < AllContentVariations.Length; index++) {
                    var varJObject = jObject["allContentVariations"][index];
                    AllContentVariations[index] = new PackContentItem[varJObject.Count];
                    for (var i = 0; i < AllContentVariations[index].Length; i++) {
                        var itemJObject = varJObject[i];
                        var type = itemJObject["type"].str;
                        // Only the type strings Resource and Spell are handled; any other type
                        // leaves that slot null in the variation array.
                        switch (type) {
                            case "Resource":
                                AllContentVariations[index][i] = new ResourceContentItem {
                                    Count = (int) itemJObject["count"].i,
                                    ResourceType = (ResourceType) Enum.Parse(typeof(ResourceType),
                                        itemJObject["category"].str)
                                };
                                break;
                            case "Spell":
                                AllContentVariations[index][i] = new SpellContentItem {
                                    Count = (int) itemJObject["count"].i,
                                    SpellCategory = (SpellCategory) Enum.Parse(typeof(SpellCategory),
                                        itemJObject["category"].str)
                                };
                                break;
                        }
                    }
                }
            }
        }
    }
}
