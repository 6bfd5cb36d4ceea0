/*
 * Shows a button with a countdown for a time-limited purchase offer while PurchasingOffersManager
 * says the icon is needed. Clicking the button opens OfferModal. Refresh runs from Start and can
 * be called again; it shows or hides the button, starts the timer and subscribes to
 * OfferBoughtMessage. Update redraws the remaining time as HH:MM:SS whenever the second changes.
 * The icon hides when the offer is bought or when the remaining time drops to one second, and
 * OnDisable unsubscribes from the message.
 */
using System;
using I2.Loc;
using Welvalin.App.Advertising;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.Map.CookingSlots.UI;
using Welvalin.Purchasing.Offers;
using Welvalin.Services.DevToDevStatistic;
using Welvalin.UI;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Scripts.Panels;
using Welvalin.Shared.Scripts.Settings;
using Welvalin.Shared.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.Map.InteractionObjects.UI
{
    public class OfferIcon : MonoBehaviour
    {
        [SerializeField]
        private Button _button;
        [SerializeField]
        private TextMeshProUGUI _timer;

        /// <summary>
        /// -1 makes the first UpdateTimer write the text, since any value that reaches the
        /// comparison is at least 2.
        /// </summary>
        private Int32 _previousTimerValue;
        /// <summary>
        /// Gates UpdateTimer; only ShowTimer sets it and HideTimer clears it.
        /// </summary>
        private Boolean _isTicking;

        public void Refresh()
        {
            var needToShowIcon = MonoSingleton<PurchasingOffersManager>.Instance.NeedToShowIcon();

            _previousTimerValue = -1;
            _button.gameObject.SetActive(needToShowIcon);

            if (!needToShowIcon)
            {
                return;
            }
            
            ShowTimer();

            _button.onClick.RemoveAllListeners();
            _button.onClick.AddListener(() =>
            {
                OfferModal.Open();
            });
            // Subscribes only when the icon is shown; OfferBoughtMessageHandler and OnDisable
            // remove this subscription.
            MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.OfferBoughtMessage, OfferBoughtMessageHandler, ListenerPriority.MiddleLevel);
        }

        private void Start()
        {
            Refresh();
        }

        private void Update()
        {
            UpdateTimer();
        }

        private void OnDisable()
        {
            // Checks that the messaging singleton still exists before unsubscribing from it.
            if (MonoSingleton<MessagingSystem>.Instance != null)
            {
                MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.OfferBoughtMessage,
                    OfferBoughtMessageHandler,
                    ListenerPriority.MiddleLevel);
            }
        }
        
        /// <summary>
        /// Hides the icon, stops the timer and unsubscribes once an offer has been bought.
        /// </summary>
        private Boolean OfferBoughtMessageHandler(IMessage message)
        {
            HideTimer();
            _button.gameObject.SetActive(false);
            
            MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.OfferBoughtMessage,
                    OfferBoughtMessageHandler,
                    ListenerPriority.MiddleLevel);
            
            return false;
        }

        private void ShowTimer()
        {
            _isTicking = true;
            UpdateTimer();
        }
        
        private void HideTimer()
        {
            _isTicking = false;
        }

        private void UpdateTimer()
        {
            if (!_isTicking || !MonoSingleton<PurchasingOffersManager>.Instance.NeedToShowIcon())
            {
                return;
            }
            
            var secondsToCloseOffer = MonoSingleton<PurchasingOffersManager>.Instance.SecondsToCloseOffer();
            // At one second or less the icon hides and ticking stops, so the text never shows
            // 00:00:01.
            if (secondsToCloseOffer <= 1)
            {
                HideTimer();
                _button.gameObject.SetActive(false);
                return;
            }
            
            // Skips rewriting the text on frames where the whole second has not changed.
            if (secondsToCloseOffer == _previousTimerValue)
            {
                return;
            }

            _previousTimerValue = secondsToCloseOffer;
            _timer.text = FormatTimer(_previousTimerValue);
        }
        
        /// <summary>
        /// For example, 3725 seconds gives hours floor(1.03) = 1, minutes floor(125 / 60) = 2 and
        /// seconds 3725 - 120 - 3600 = 5, so the result is "01:02:05". Values of 100 hours or more
        /// print more than two hour digits.
        /// </summary>
        private String FormatTimer(Int32 secondsToChestReady)
        {
            var hours = Mathf.FloorToInt(secondsToChestReady / 60f / 60f);
            var minutes = Mathf.FloorToInt((secondsToChestReady - hours * 60 * 60) / 60f);
            var seconds = secondsToChestReady - 60 * minutes - 3600 * hours;

            return $"{hours:00}:{minutes:00}:{seconds:00}";
        }
    }
}
