/*
 * Lists the resources the player lacks for a price and sends the player to the shop. Init hides
 * every row, then enables the row whose ResourceType matches each price the player cannot cover,
 * showing the missing amount. The close button uses OnClose. The buy button closes the modal,
 * plays the buy sound and opens the shop's chest panel with the stored callback.
 */
using System;
using FMODUnity;
using Welvalin.Services.DevToDevStatistic;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Panels;
using Welvalin.Shared.Scripts.Settings;
using Welvalin.Shared.Utils;
using Welvalin.UI.Shop;
using Welvalin.UI.Shop.Enums;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.Map.CookingSlots.UI.Modals
{
    public class NotEnoughResourcesModal : ModalPanel
    {
        [SerializeField] private Button _buyButton;
        [SerializeField] private Button _closeButton;
        [SerializeField] private NotEnoughResourcesItem[] _items;
        private Action _onBuyShopItemCallback;

        public void Init(PriceItem realPrice, Action onBuyShopItemCallback = null)
        {
            var priceArray = new[]
            {
                realPrice
            };
            // A single price is wrapped in an array so both overloads share one path.
            Init(priceArray, onBuyShopItemCallback);
        }

        public void Init(PriceItem[] realPrice, Action onBuyShopItemCallback = null)
        {
            _onBuyShopItemCallback = onBuyShopItemCallback;

            foreach (var item in _items)
            {
                item.gameObject.SetActive(false);
            }

            foreach (var price in realPrice)
            {
                // A negative result is a shortfall: holding 30 of a resource priced at 50 gives
                // -20, and the row shows 20.
                var count = Player.GetResources(price.Resource) - price.Count;

                if (count >= 0) continue;
                NotEnoughResourcesItem resourceItem = Array.Find(_items, x => x.ResourceType == price.Resource);

                // Resources with no matching row are skipped.
                if (resourceItem == null) continue;
                resourceItem.Init(Mathf.Abs(count));
            }

            _closeButton.onClick.RemoveAllListeners();
            _closeButton.onClick.AddListener(OnClose);

            _buyButton.onClick.RemoveAllListeners();
            _buyButton.onClick.AddListener(OnBuyClick);
        }

        private void OnBuyClick()
        {
            Close(true);
            // Removing listeners stops repeated clicks from opening the shop twice; Init binds the
            // button again.
            _buyButton.onClick.RemoveAllListeners();
            RuntimeManager.PlayOneShot(BuyEvent);

            ShopPanel.ShowOnChestPanel(_onBuyShopItemCallback);
        }
    }
}
