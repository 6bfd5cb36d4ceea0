/*
 * Connects shop purchases to PurchaseManager and rewards the player when one succeeds. OnEnable
 * subscribes to the purchase events and allows buying only when packs exist and purchasing is
 * initialised. OnBuyItem shows the waiting indicator and starts the purchase. On success the
 * indicator is hidden, the pack's contents are credited and saved, and the payment is reported.
 * The reward panel then opens with the buy-ok callback as its close callback, the close callback
 * runs, and further purchases are blocked until the helper is enabled again.
 */
using System;
using Welvalin.Managers;
using Welvalin.Purchasing;
using Welvalin.Services.DevToDevStatistic;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Settings;
using Welvalin.Shared.Utils;
using Welvalin.UI.GetShopItemPanel;
using UnityEngine;

namespace Welvalin.UI.Shop
{
    public class PurchaseHelper : MonoBehaviour
    {
        [SerializeField]
        private GameObject _waitingIndicator;

        private Action _onBuyOkCallback;
        private Action _closeCallback;
        private bool _isPurchaseAllowed;

        /// <summary>
        /// onBuyOkCallback goes to the reward panel, and closeCallback runs right after that panel
        /// is shown.
        /// </summary>
        public void Init(Action onBuyOkCallback = null, Action closeCallback = null)
        {
            _onBuyOkCallback = onBuyOkCallback;
            _closeCallback = closeCallback;
        }


        protected void OnEnable()
        {
            Game.PurchaseManager.OnPurchaseCompleted += PurchaseManagerOnOnPurchaseCompleted;
            Game.PurchaseManager.OnPurchaseError += PurchaseManagerOnOnPurchaseError;
            _isPurchaseAllowed = Game.PurchaseManager.PackItems.Length > 0 && Game.PurchaseManager.IsPurchasingInitialized();
        }

        protected void OnDisable()
        {
            Game.PurchaseManager.OnPurchaseCompleted -= PurchaseManagerOnOnPurchaseCompleted;
            Game.PurchaseManager.OnPurchaseError -= PurchaseManagerOnOnPurchaseError;
            _isPurchaseAllowed = false;

            if (_waitingIndicator != null)
                _waitingIndicator.SetActive(false);
        }

        private void PurchaseManagerOnOnPurchaseCompleted(SuccessPurchaseData successPurchaseData)
        {
            if (_waitingIndicator != null)
                _waitingIndicator.SetActive(false);

            SavePurchaseAndOpenReward(successPurchaseData, _onBuyOkCallback);
            _closeCallback?.Invoke();
            _isPurchaseAllowed = false;
        }

        /// <summary>
        /// Static, so a completed purchase can be credited and shown without a helper instance.
        /// Resources are saved before the reward panel is looked up, so they are credited even if
        /// showing it fails.
        /// </summary>
        public static void SavePurchaseAndOpenReward(SuccessPurchaseData successPurchaseData, Action closeCallback = null)
        {
            SavePackItemResources(successPurchaseData);
            // Searches the loaded scene objects for the reward panel on every call.
            var takeShopItemPanel = FindObjectOfType<TakeShopItemPanel>();

            switch (successPurchaseData.PackItemData.PackType)
            {
                case ShopPackType.SingleCurrency:
                {
                    if (successPurchaseData.PackItemData is SingleContentPackItemData boostFreePackContentItem)
                    {
                        // If the item is not a ResourceContentItem, a Coin entry with count 0 is
                        // shown.
                        var contentItem = boostFreePackContentItem.Item as ResourceContentItem;
                        var resources = new PriceItem()
                                        {
                                            Count = contentItem == null ? 0 : contentItem.Count,
                                            Resource = contentItem == null ? ResourceType.Coin : contentItem.ResourceType
                                        };

                        takeShopItemPanel.Show(new[] {resources}, closeCallback);
                    }
                    // When the data is not the expected class, nothing is shown and this method
                    // does not invoke closeCallback.
                    break;
                }
                case ShopPackType.Chest:
                {
                    if (successPurchaseData.PackItemData is ChestPackItemData chestPackItem)
                    {
                        takeShopItemPanel.Show(chestPackItem, closeCallback);
                    }
                    break;
                }
                default:
                    // Any other pack type throws, after the resources have already been credited
                    // and saved.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private static void SavePackItemResources(SuccessPurchaseData successPurchaseData)
        {
            foreach (var item in successPurchaseData.PackItemData.Items)
            {
                switch (item.Type)
                {
                    case PackItemType.Resource:
                    {
                        var resourceContentItem = (ResourceContentItem)item;
                        Player.AddResources(resourceContentItem.ResourceType, resourceContentItem.Count);
                        break;
                    }
                    case PackItemType.Spell:
                    {
                        var spellContentItem = (SpellContentItem)item;
                        Player.Spells[spellContentItem.SpellCategory] += spellContentItem.Count;
                        break;
                    }
                    default:
                        // Item types other than resources and spells are skipped.
                        continue;
                }
            }

            // After crediting, the player is marked as paying and everything is saved. The real
            // payment is then reported with its transaction id, price, product id and currency
            // code.
            Player.MarkUserAsPaying();
            SaveManager.SaveAll();
            DevToDevController.Instance.SendRealPayment(successPurchaseData.TransactionId, successPurchaseData.Price,
                                                        successPurchaseData.ProductId,
                                                        successPurchaseData.InAppCurrencyIsoCode);
        }

        private void PurchaseManagerOnOnPurchaseError()
        {
            // Only the indicator is hidden. _isPurchaseAllowed stays set, so the player can try
            // again.
            _waitingIndicator.SetActive(false);
        }

        public void OnBuyItem(PackItemData packItemData)
        {
            // Ignored until OnEnable has found packs and initialised purchasing, and again after a
            // completed purchase.
            if (!_isPurchaseAllowed)
                return;

            _waitingIndicator.SetActive(true);

            Game.PurchaseManager.BuyPack(packItemData);
        }
    }
}
