/*
 * Shop pack holding exactly one resource entry, built from the content field of a JSON shop entry;
 * Item returns that entry.
 */
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Settings;
using UnityEngine;

namespace Welvalin.Purchasing {
    public class SingleContentPackItemData : PackItemData {
        private readonly PackContentItem[] _items;

        public override PackContentItem[] Items {
            get { return _items; }
        }

        public override ShopPackType PackType {
            get { return ShopPackType.SingleCurrency; }
        }

        public SingleContentPackItemData(JSONObject jObject) : base(jObject) {
            _items = new PackContentItem[1];
            // The content sub-object is written back to text and read by Unity's JsonUtility as a
            // PriceItem, so its keys must match PriceItem's serialized field names.
            var resource = JsonUtility.FromJson<PriceItem>(jObject["content"].ToString());
            _items[0] = new ResourceContentItem {
                Count = resource.Count,
                ResourceType = resource.Resource
            };
        }

        public PackContentItem Item {
            get { return _items[0]; }
        }
    }
}
