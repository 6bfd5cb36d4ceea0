/*
 * Drives an ad button's label and interactable flag through four states: available, waiting on a
 * limit countdown, already watched, and not available. Each public Init first calls Reset, which
 * clears any countdown, disables the button and shows the wait text, so a state never inherits
 * leftovers from the previous one. In the available state the label reflects internet reachability
 * and whether the ad platform is ready. Clicking the button checks readiness again before invoking
 * the caller's callback. For the countdown, the owner's Update must call Update here each frame.
 * When the timer function returns 0, the re-init action runs so the owner can choose a new state.
 */
using I2.Loc;
using static Welvalin.Shared.Scripts.Game;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Welvalin.Map.CookingSlots.UI
{
    [Serializable]
    public class AdvButtonContent
    {
        [SerializeField]
        private Button _watchAndGetRewardButton;
        [SerializeField]
        private TextMeshProUGUI _buttonText;
        
        /// <summary>
        /// Non-null only in the limit-exceeded state; UpdateTimer does nothing while this is null.
        /// </summary>
        private Func<int> _timerFunction;
        private Action _reinitAction;
        private string _buttonAvailableText;
        /// <summary>
        /// Read from localization once, the first time Reset runs, and used whenever Init gets no
        /// custom text.
        /// </summary>
        private string _defaultButtonText;

        public void Setup(Button watchAndGetRewardButton, TextMeshProUGUI buttonText)
        {
            _watchAndGetRewardButton = watchAndGetRewardButton;
            _buttonText = buttonText;
        }

        /// <summary>
        /// Clearing the timer stops a running countdown from overwriting the text of the new state.
        /// </summary>
        private void Reset()
        {
            _timerFunction = null;
            _reinitAction = null;
            _watchAndGetRewardButton.interactable = false;
            if (_defaultButtonText == null)
                _defaultButtonText = ScriptLocalization.Main.no_balls_modal_free_button;
            _buttonText.text = ScriptLocalization.Main.modal_adv_button_wait;
        }

        /// <summary>
        /// A null buttonText falls back to the default free-button text once the ad turns out to be
        /// available.
        /// </summary>
        public void Init(UnityAction onAdvShowed, string buttonText = null)
        {
            Reset();
            _buttonAvailableText = buttonText;
            // Listeners are cleared first because Init can run many times on the same button, and
            // each call would otherwise add another handler.
            _watchAndGetRewardButton.onClick.RemoveAllListeners();
            _watchAndGetRewardButton.onClick.AddListener(() =>
            {
                // Readiness is checked again at click time because the ad may have become
                // unavailable since the button was enabled.
                if (AdvertisingManager.AdvPlayform.IsReady())
                    onAdvShowed();
                else
                    OnAdvNotAvailable();
            });
            _buttonText.text = ScriptLocalization.Main.modal_adv_button_wait;
            OnInternetCheckSuccess();
        }

        /// <summary>
        /// UpdateTimer runs at once so the first remaining time shows without waiting for the next
        /// frame.
        /// </summary>
        public void InitLimitExceeded(Func<int> timerFunction, Action reinitAction)
        {
            Reset();
            _reinitAction = reinitAction;
            _timerFunction = timerFunction;
            UpdateTimer();
        }

        public void InitWatched()
        {
            Reset();
            _buttonText.text = ScriptLocalization.Main.modal_adv_button_already_got;
        }

        /// <summary>
        /// The button becomes clickable only when the device has some network reachability and the
        /// ad platform reports ready; otherwise it falls into the not-available state.
        /// </summary>
        private void OnInternetCheckSuccess()
        {
            if (Application.internetReachability == NetworkReachability.NotReachable || !AdvertisingManager.AdvPlayform.IsReady())
            {
                OnAdvNotAvailable();
                return;
            }

            _buttonText.text = _buttonAvailableText ?? _defaultButtonText;
            _watchAndGetRewardButton.interactable = true;
        }

        private void OnInternetCheckFailed()
        {
            _buttonText.text = ScriptLocalization.Main.modal_adv_button_no_internet;
            _watchAndGetRewardButton.interactable = false;
        }

        /// <summary>
        /// Besides disabling the button, this asks the ad platform to reload an ad.
        /// </summary>
        public void OnAdvNotAvailable()
        {
            _buttonText.text = ScriptLocalization.Main.modal_adv_button_not_available;
            AdvertisingManager.AdvPlayform.ReloadAdv();
            _watchAndGetRewardButton.interactable = false;
        }

        public void Update()
        {
            UpdateTimer();
        }

        /// <summary>
        /// The remaining time is shown in TimeSpan form: 90 seconds becomes "00:01:30". Exactly 0
        /// with a re-init action hands control back to the owner and skips the text update. With no
        /// re-init action, 0 is shown as "00:00:00".
        /// </summary>
        private void UpdateTimer()
        {
            if (_timerFunction == null)
                return;

            int seconds = _timerFunction();
            if (seconds == 0 && _reinitAction != null)
            {
                _reinitAction();
                return;
            }

            TimeSpan time = TimeSpan.FromSeconds(seconds);
            _buttonText.text = time.ToString();
        }
    }
}
