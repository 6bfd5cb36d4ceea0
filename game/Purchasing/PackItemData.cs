/*
 * Common price and store product data for shop packs; contents and pack kind are left to
 * subclasses.
 */
using Welvalin.Shared.Scripts;

namespace Welvalin.Purchasing {
    public abstract class PackItemData {
        public string AppleProductId { get; set; }

        public float Price { get; set; }

        public abstract PackContentItem[] Items { get; }

        public bool IsOffer { get; set; }
        
        public abstract ShopPackType PackType { get; }

        protected PackItemData()
        {
        
        }
        /// <summary>
        /// A suffix field takes precedence: the id becomes the configured prefix plus the suffix,
        /// otherwise apple_product_id is used as is. IsOffer only checks that is_offer exists, not
        /// its value.
        /// </summary>
        protected PackItemData(JSONObject jObject) {
            if (jObject.HasField("apple_product_id_suffix")) {
                AppleProductId = Game.Config.ShopProductIdPrefix + jObject["apple_product_id_suffix"].str;
            } else {
                AppleProductId = jObject["apple_product_id"].str;
            }

            Price = jObject["price"].f;
            IsOffer = jObject.HasField("is_offer");
        }
    }
}
