/*
 * Modal for the limited-time offer pack. The static Open loads the pack, fills one content slot
 * per item, prices and buttons, and shows the modal. Buying goes through PurchaseHelper. When the
 * purchase completes, OfferBoughtMessage is posted and the offer is recorded with Player. While
 * PurchasingOffersManager wants its icon shown, a countdown is refreshed every frame but redrawn
 * only when the remaining seconds change.
 */
using System;
using I2.Loc;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.Purchasing;
using Welvalin.Purchasing.Offers;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Panels;
using Welvalin.Shared.Utils;
using Welvalin.UI.Shop;
using UnityEngine;
using UnityEngine.UI;
using Shared.Scripts.Panels;
using TMPro;

namespace Welvalin.UI
{
    public class OfferModal : ModalPanel
    {
        [SerializeField] private Button _closeButton;
        [SerializeField] private Button _buyButton;
        [SerializeField] private TextMeshProUGUI _prevPriceText;
        [SerializeField] private TextMeshProUGUI _currentPriceText;
        [SerializeField] private TextMeshProUGUI _timer;
        [SerializeField] private ResourcesRewardTemplates _resourcesRewardTemplates;
        [SerializeField] private PurchaseHelper _purchaseHelper;

        /// <summary>
        /// Last drawn seconds value; -1 can never match a real countdown, so the first update
        /// always writes the text.
        /// </summary>
        private int _previousTimerValue;

        /// <summary>
        /// Set once the countdown is started for this modal.
        /// </summary>
        private bool _isTicking;
        
        private ChestPackItemData _chestPackItemData;
        private ShopItemContent[] _shopItemContents;

        public static void Open()
        {
            var itemData = PurchasingOffersManager.GetOfferPack();
            var panel = MonoSingleton<PanelsManager>.Instance.GetPanel(ModalPanelType.OfferModal);
            
            // Does nothing when there is no offer pack, no registered panel, or the panel is not
            // fully closed, so an open or animating modal is never re-initialised.
            if(itemData == null || panel == null || !panel.IsClosed)
                return;
            
            var offer = (OfferModal) panel;
            offer.Init(itemData);
            MonoSingleton<PanelsManager>.Instance.ShowPanel(offer);            
            
        }
        

        private void Init(ChestPackItemData chestPackItemData)
        {
            _chestPackItemData = chestPackItemData;
            _shopItemContents = _resourcesRewardTemplates.Init(_chestPackItemData.Items.Length);
            for (var i = 0; i < _chestPackItemData.Items.Length; i++)
            {
                _shopItemContents[i].Init(_chestPackItemData.Items[i]);
            }      
            
            // Listeners are cleared first because Init runs on every Open on the same panel
            // instance.
            _closeButton.onClick.RemoveAllListeners();
            _closeButton.onClick.AddListener(() => Close());
            
            _buyButton.onClick.RemoveAllListeners();
            _buyButton.onClick.AddListener(() =>
            {
                FMODUnity.RuntimeManager.PlayOneShot(BuyEvent);
                
                _purchaseHelper.OnBuyItem(_chestPackItemData);
                // Saves right after the purchase request, without waiting for the purchase result.
                SaveManager.SaveAll();
            });

            var priceString = PurchaseManager.GetPriceAsString(_chestPackItemData.AppleProductId);
            var price = PurchaseManager.GetPriceAsFloat(_chestPackItemData.AppleProductId);
            // The struck-through price is ten times the real price, rounded to two decimals,
            // followed by the currency code. For example, a price of 4.99 gives "49.9 USD".
            var prevPrice = Math.Round(price * 10, 2) + " " +
                            PurchaseManager.GetCurrencyCodeAsString(_chestPackItemData.AppleProductId);
            
            _prevPriceText.text = string.Format(ScriptLocalization.Shop.offer_prev_price, prevPrice);
            _currentPriceText.text = string.Format(ScriptLocalization.Shop.offer_current_price, priceString);
            
            
            ResourcesRewardTemplates.UpdateState(true, _shopItemContents);

            _previousTimerValue = -1;
            // The countdown only starts when the offer manager wants its icon shown; otherwise the
            // timer text keeps whatever it held.
            if (MonoSingleton<PurchasingOffersManager>.Instance.NeedToShowIcon())
            {
                ShowTimer();
            }
            
            // The first callback posts OfferBoughtMessage and records the offer with Player; the
            // second closes the modal.
            _purchaseHelper.Init(() => 
            {
                MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new OfferBoughtMessage(_chestPackItemData));
                Player.AddBoughtOffer(_chestPackItemData);
            }, 
            
            () => Close());
        }
        
        protected override void Update()
        {
            base.Update();
            UpdateTimer();
        }

        private void ShowTimer()
        {
            _isTicking = true;
            UpdateTimer();
        }
        
        private void UpdateTimer()
        {
            // Also stops redrawing as soon as the manager no longer wants the icon, leaving the
            // last value shown.
            if(!_isTicking || !MonoSingleton<PurchasingOffersManager>.Instance.NeedToShowIcon())
                return;
            
            var timer = MonoSingleton<PurchasingOffersManager>.Instance.SecondsToCloseOffer();
            if(timer == _previousTimerValue) return;
            
            _previousTimerValue = timer;
            
            _timer.text = FormatTimer(_previousTimerValue);
        }
        
        /// <summary>
        /// Splits seconds into hh:mm:ss. For example, 3725 gives hours 1, minutes (3725 - 3600) /
        /// 60 = 2 and seconds 3725 - 120 - 3600 = 5, so "01:02:05". Hours above 99 print with more
        /// digits.
        /// </summary>
        private string FormatTimer(int secondsToChestReady)
        {
            var hours = Mathf.FloorToInt(((float) secondsToChestReady / 60f) / 60f);
            var minutes = Mathf.FloorToInt((secondsToChestReady - hours * 60 * 60f) / 60f);
            var seconds = secondsToChestReady - minutes * 60 - 3600 * hours;
            return string.Format("{0:00}:{1:00}:{2:00}", hours, minutes, seconds);
        }
    }
}
