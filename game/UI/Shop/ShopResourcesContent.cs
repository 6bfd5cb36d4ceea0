/*
 * Builds the resources tab of the shop once, with one card per elixir, wood and crystal offer from
 * the purchasing data, and handles taps on those cards. Show runs the build every time the tab
 * opens, but a flag stops it after the first success. If the offer data is missing or purchasing
 * is not yet initialized, nothing is built and the next Show tries again. A tap pays the card's
 * price from the player's resources. Only if that succeeds does it spawn flying resources from the
 * card and credit the amount; otherwise the not-enough callback runs.
 */
using Welvalin.FlyingResources;
using Welvalin.Purchasing;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Settings;
using Welvalin.Shared.Utils;
using System;
using UnityEngine;
using static Welvalin.Purchasing.ResourcesShopPanelData;

namespace Welvalin.UI.Shop
{
    public class ShopResourcesContent : ShopBaseContent
    {
        [SerializeField]
        private ShopResourceItem _prefabToClone;

        [SerializeField]
        private RectTransform _parentForCards;

        private bool _isInitialized;

        public override ShopPanel.ContentType Type => ShopPanel.ContentType.Resources;

        public void Show(bool fromLeft, Action closeWindowCallback, Action onNotEnoughCoins)
        {
            base.Show(fromLeft);

            Initialize(onNotEnoughCoins);
        }

        /// <summary>
        /// Player.TakeResources returns false when the price cannot be paid; then nothing is added
        /// and onNotEnoughCoins is invoked, with null tolerated.
        /// </summary>
        private void OnCardTap(Action onNotEnoughCoins, int count, ResourceType resourceType, PriceItem price, RectTransform flyFrom)
        {
            if (Player.TakeResources(price))
            {
                MonoSingleton<FlyingResourcesManager>.Instance.Spawn(count, resourceType, flyFrom);
                Player.AddResources(resourceType, count);
            }
            else
            {
                onNotEnoughCoins?.Invoke();
            }
        }

        private void Initialize(Action onNotEnoughCoins)
        {
            if (_isInitialized)
                return;

            if (PurchaseManager.ResourceItems != null && PurchaseManager.IsPurchasingInitialized())
            {
                for (var i = 0; i < PurchaseManager.ResourceItems.Elixir.Length; i++)
                {
                    ResourceItemData shopPositionData = PurchaseManager.ResourceItems.Elixir[i];
                    ShopResourceItem card = Instantiate(_prefabToClone, _parentForCards);
                    var resourceType = ResourceType.Elixir;
                    // The offer's index is passed as the size index that picks the shop sprite for
                    // that position. The lambda captures locals declared inside the loop body, so
                    // every card buys its own offer.
                    card.Initialize(shopPositionData.Count, resourceType, i, shopPositionData.Price,
                        () => OnCardTap(onNotEnoughCoins, shopPositionData.Count, resourceType, shopPositionData.Price, card.Transform)
                    );
                }

                for (var i = 0; i < PurchaseManager.ResourceItems.Wood.Length; i++)
                {
                    ResourceItemData shopPositionData = PurchaseManager.ResourceItems.Wood[i];
                    ShopResourceItem card = Instantiate(_prefabToClone, _parentForCards);
                    var resourceType = ResourceType.Wood;
                    card.Initialize(shopPositionData.Count, resourceType, i, shopPositionData.Price,
                        () => OnCardTap(onNotEnoughCoins, shopPositionData.Count, resourceType, shopPositionData.Price, card.Transform)
                    );
                }

                for (var i = 0; i < PurchaseManager.ResourceItems.Crystal.Length; i++)
                {
                    ResourceItemData shopPositionData = PurchaseManager.ResourceItems.Crystal[i];
                    ShopResourceItem card = Instantiate(_prefabToClone, _parentForCards);
                    var resourceType = ResourceType.Crystal;
                    card.Initialize(shopPositionData.Count, resourceType, i, shopPositionData.Price,
                        () => OnCardTap(onNotEnoughCoins, shopPositionData.Count, resourceType, shopPositionData.Price, card.Transform)
                    );
                }

                // Set only inside the success branch, so an attempt made before purchasing is
                // ready is not remembered.
                _isInitialized = true;
            }
        }
    }
}
