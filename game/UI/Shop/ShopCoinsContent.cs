/*
 * Builds the coins page once, one card per coin pack showing its count, resource type, index and
 * price, and sends a tapped card's product id through the purchase helper. PrepareConfigs must run
 * first so the helper has its callbacks. If purchasing is not ready, nothing is built and the flag
 * stays false, so the next Show tries again.
 */
using System;
using Welvalin.Purchasing;
using static Welvalin.Shared.Scripts.Game;
using UnityEngine;

namespace Welvalin.UI.Shop
{
    public class ShopCoinsContent : ShopBaseContent
    {
        public override ShopPanel.ContentType Type => ShopPanel.ContentType.Coins;

        [SerializeField] private ShopResourceItem _prefabToClone;
        [SerializeField] private RectTransform _parentForCards;
        [SerializeField] private PurchaseHelper _purchaseHelper;

        private bool _isInitialized = false;

        public void Show(bool fromLeft, Action closeWindowCallback)
        {
            Show(fromLeft);
            
            Initialize();
        }

        public void PrepareConfigs(Action closeWindowCallback, Action onBuyOkCallback = null)
        {
            _purchaseHelper.Init(onBuyOkCallback, closeWindowCallback);
        }

        private void OnCardTap(string productId, RectTransform flyFrom)
        {
            // Product ids with no matching pack are ignored.
            PackItemData packItem = PurchaseManager.GetPackById(productId);

            if (packItem == null)
            {
                return;
            }

            _purchaseHelper.OnBuyItem(packItem);
        }
        
        private void Initialize()
        {
            if (_isInitialized) return;
            
            if (PurchaseManager.ResourceItems != null && PurchaseManager.IsPurchasingInitialized())
            {
                for (var i = 0; i < PurchaseManager.CoinsItems.Length; i++)
                {
                    var shopPositionData = PurchaseManager.CoinsItems[i];
                    // The lambda captures this iteration's shopPositionData and card, both
                    // declared inside the loop, so each card buys its own pack.
                    var card = Instantiate(_prefabToClone, _parentForCards);
                    var price = PurchaseManager.GetPriceAsString(shopPositionData.AppleProductId);
                    // The cast requires every coin pack's Item to be a ResourceContentItem.
                    card.Initialize(shopPositionData.Item.Count, ((ResourceContentItem) shopPositionData.Item).ResourceType, i, price,
                        () => OnCardTap(shopPositionData.AppleProductId, card.Transform));
                }

                _isInitialized = true;
            }
        }
    }
}
