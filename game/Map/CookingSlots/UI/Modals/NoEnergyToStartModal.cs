/*
 * Shows a modal when the player lacks energy, offering three ways out: buy the missing energy with
 * coins, watch a rewarded video, or wait for the recovery timer. The static Show fetches the
 * single panel instance from PanelsManager, runs Init to load the slot model, house and callbacks,
 * then displays it. Init subscribes to the slot's start and finish events, which rebuild the view
 * through RefreshView, while Update polls the countdown every frame; OnDisable removes those
 * subscriptions. The _isClicked flag lets only one button action run per showing. Once energy is
 * granted, a 1.2 s input-locked delay passes before the level is loaded directly or
 * StartLevelModal opens.
 */
using System;
using DG.Tweening;
using FMODUnity;
using I2.Loc;
using Welvalin.Level.Balls.Scripts;
using Welvalin.Managers;
using Welvalin.Map.CookingSlots.Models;
using Welvalin.Map.Houses.Models;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Panels;
using Welvalin.Shared.Utils;
using Welvalin.UI;
using Welvalin.UI.Shop;
using Welvalin.UI.StartLevelPopUp;
using Shared.Scripts.Panels;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.Map.CookingSlots.UI.Modals
{
    using System.Text;
    using Welvalin.App;
    using Welvalin.App.Advertising;
    using Welvalin.Map.Scripts.Controllers;
    using Welvalin.Services.DevToDevStatistic;
    using Welvalin.Shared.Scripts.Settings;
    using TMPro;

    public class NoEnergyToStartModal : ModalPanel
    {
        [SerializeField] private Button _closeButton;

        [SerializeField] private TextMeshProUGUI _titleText;
        [SerializeField] private TextMeshProUGUI _timerText;
        [SerializeField] private TextMeshProUGUI _currentCountText;
        [SerializeField] private TextMeshProUGUI _energyCountWithCoin;
        [SerializeField] private TextMeshProUGUI _priceWithCoin;
        [SerializeField] private Transform _buyEnergyWithCoinsContainer;
        [SerializeField] private Button _buyEnergyWithCoins;

        [SerializeField] private ParticleSystem _particleSystem;
        [SerializeField] private AdvButton _advButton;

        [SerializeField] private Color _redTextColor;

        [SerializeField] [EventRef] private string _energySpeedUpSound;

        /// <summary>
        /// Optional; when null the ad offer is hidden, and no level start follows a purchase.
        /// </summary>
        private HouseModel _selectedHouseModel;
        private EnergyRecoverySlotModel _cookingSlotModel;
        /// <summary>
        /// Last whole-second value drawn, so UpdateTimer rewrites the text only when the second
        /// changes.
        /// </summary>
        private int _prevTimerValue;

        /// <summary>
        /// Cleared in Init and set by the close and buy handlers, so extra clicks do nothing until
        /// the next Init or a cancelled shop visit.
        /// </summary>
        private bool _isClicked;
        /// <summary>
        /// When true, OpenStartLevelModal spends the energy and loads the level instead of opening
        /// StartLevelModal.
        /// </summary>
        private bool _startOnBuy;
        /// <summary>
        /// Threshold under which the energy count is drawn in red; with the default 0, only a
        /// negative count would be highlighted.
        /// </summary>
        private int _needEnergyCount;

        public static void Show(EnergyRecoverySlotModel cookingSlotModel, HouseModel selectedHouse = null,
            bool startOnBuy = false, Action onCancel = null, int needEnergyCount = 0)
        {
            // The panel is a reused instance, so Init must run before ShowPanel to overwrite
            // whatever the previous showing left.
            NoEnergyToStartModal panel = (NoEnergyToStartModal) PanelsManager.Instance
                .GetPanel(ModalPanelType.NoEnergyToStartModal);
            panel.Init(cookingSlotModel, selectedHouse, startOnBuy, onCancel, needEnergyCount);
            PanelsManager.Instance.ShowPanel(panel);
        }

        private void Init(EnergyRecoverySlotModel cookingSlotModel, HouseModel selectedHouse, bool startOnBuy = false,
            Action onCancel = null, int needEnergyCount = 0)
        {
            _isClicked = false;

            OnCancelAction = onCancel;
            _cookingSlotModel = cookingSlotModel;
            _selectedHouseModel = selectedHouse;
            _startOnBuy = startOnBuy;
            _needEnergyCount = needEnergyCount;

            // These handlers are removed in OnDisable; each Init adds them again.
            _cookingSlotModel.OnStartCooking += ModelOnOnStartCooking;
            _cookingSlotModel.OnFinishCooking += ModelOnOnFinishCooking;

            // Clearing listeners first keeps handlers from earlier showings from stacking on the
            // reused button.
            _closeButton.onClick.RemoveAllListeners();
            _closeButton.onClick.AddListener(delegate
            {
                if (_isClicked)
                    return;

                _isClicked = true;
                OnCancel();
            });

            // Draws the timer at once, so the first frame does not show the previous showing's
            // value.
            var secondsToFinishCooking = _cookingSlotModel.SecondsToFinishCooking();
            UpdateTimerText(secondsToFinishCooking);
            RefreshView();
            UpdateTimer();
        }

        protected void OnDisable()
        {
            // The panel can be disabled before Init has ever assigned a model.
            if (_cookingSlotModel != null)
            {
                _cookingSlotModel.OnStartCooking -= ModelOnOnStartCooking;
                _cookingSlotModel.OnFinishCooking -= ModelOnOnFinishCooking;
            }
        }

        protected override void Update()
        {
            base.Update();
            // Update can run before Init; UpdateTimer needs a model.
            if (_cookingSlotModel == null)
            {
                return;
            }

            UpdateTimer();
        }

        /// <summary>
        /// The reward equals the energy needed to start the selected house's level, so
        /// _selectedHouseModel must be set; RefreshView only calls this when it is. Particles are
        /// hidden while the ad plays and restored afterwards, success grants the reward, and
        /// failure switches the button to its unavailable state.
        /// </summary>
        private void InitAdvButton_NormalState()
        {
            var energyAmountForReward = Player.EnergyCountNeededToStartLevel(_selectedHouseModel.GetEnergyCost());

            var advCallbacks = new AdvCallbacks
            {
                BeforeShowAdv = () =>
                {
                    if (_particleSystem != null)
                        _particleSystem.gameObject.SetActive(false);
                },
                AfterShowAdv = () =>
                {
                    if (_particleSystem != null)
                        _particleSystem.gameObject.SetActive(true);
                },
                OnSuccessShowed = AfterShowVideoAdvCallback,

                OnFailed = () =>
                {
                    _advButton.InitNotAvailable();
                }
            };

            _advButton.Init(energyAmountForReward, () =>
            {
                Game.AdvertisingManager.ShowVideoOnEpisode(advCallbacks, EpisodeAdvPlacement.NotEnoughEnergy);
            });
        }

        private void InitAdvButton_LimitExceededState()
        {
            var energyAmountForReward = Player.EnergyCountNeededToStartLevel(_selectedHouseModel.GetEnergyCost());

            // The button shows the time until the next free ad, and the last callback rebuilds the
            // normal state.
            _advButton.InitLimitExceeded(energyAmountForReward, ()
                => Game.AdvertisingManager.GetTimeToNextFreeAdvOnEpisode(EpisodeAdvPlacement.NotEnoughEnergy), () =>
                InitAdvButton_NormalState());
        }

        /// <summary>
        /// Rebuilds the whole view from current energy; called by Init and by both slot events.
        /// </summary>
        private void RefreshView()
        {
            if (_cookingSlotModel == null)
            {
                return;
            }

            var count = GetEnergyCount();

            RefreshText();

            // Storage already full: nothing is left to buy, so the coin offer is hidden.
            if (count >= _cookingSlotModel.Settings.MaxAmount)
            {
                _buyEnergyWithCoinsContainer.gameObject.SetActive(false);
            }
            else
            {
                _buyEnergyWithCoinsContainer.gameObject.SetActive(true);
                var realPrice = new PriceItem
                {
                    Resource = ResourceType.Coin,
                    Count = Player.SecondsToCoins(_cookingSlotModel.SecondsToFullStorage(count), 3f),
                };

                _energyCountWithCoin.text = GetAvailableEnergyCountToBuyWithCoin().ToString();
                _priceWithCoin.text = realPrice.Count.ToString();

                // Affordability is checked only here, so the chosen handler stays in place until
                // the next RefreshView.
                if (Player.EnoughResource(realPrice))
                {
                    _buyEnergyWithCoins.onClick.RemoveAllListeners();
                    _buyEnergyWithCoins.onClick.AddListener(delegate
                    {
                        if (_isClicked)
                            return;

                        _isClicked = true;
                        OnClosed();
                        SpeedUpWithCoinsCallback();
                    });
                }
                else
                {
                    _buyEnergyWithCoins.onClick.RemoveAllListeners();
                    _buyEnergyWithCoins.onClick.AddListener(delegate
                    {
                        if (_isClicked)
                            return;

                        _isClicked = true;
                        OnClosed();
                        // Too few coins: the shop opens with SpeedUpWithCoinsCallback to run after
                        // a purchase, and the last callback clears _isClicked so the modal can be
                        // used again.
                        ShopPanel.Show(ShopPanel.ContentType.Coins, SpeedUpWithCoinsCallback, null, _ =>
                        {
                            _isClicked = false;
                        });
                    });
                }
            }

            // The ad reward is derived from the house's energy cost, so without a house the ad
            // button is hidden and the title switches to the plain buy-energy text.
            if (_selectedHouseModel != null)
            {
                if (!Game.AdvertisingManager.IsVideoAdvLimitExceededOnEpisode(EpisodeAdvPlacement.NotEnoughEnergy))
                {
                    InitAdvButton_NormalState();
                }
                else
                {
                    InitAdvButton_LimitExceededState();
                }
            }
            else
            {
                _advButton.gameObject.SetActive(false);
                _titleText.text = ScriptLocalization.Main.no_balls_modal_buy_energy;
            }
        }

        private void Close()
        {
            OnClose();
        }

        private void AfterShowVideoAdvCallback()
        {
            // Grants the energy needed for the selected house, reports it as a speed-up paid with
            // a video ad, plays the sound, then closes and schedules the level start.
            Player.IncreaseEnergyCount(EnergyIncreaseType.VideoReward,
                Player.EnergyCountNeededToStartLevel(_selectedHouseModel.GetEnergyCost()));

            MonoSingleton<DevToDevController>.Instance.SendInAppPurchaseSimpleBallSpeedUp(1,
                Player.EnergyCountNeededToStartLevel(_selectedHouseModel.GetEnergyCost()), ResourceType.VideoAdv.ToString());

            RuntimeManager.PlayOneShot(_energySpeedUpSound);

            OnClosed();
            OpenStartLevelModalWithDelay();
        }

        private void SpeedUpWithCoinsCallback()
        {
            // The price is computed again from current energy, not from the shown text, because
            // energy may have changed since the last refresh, for example during a shop visit.
            var count = GetEnergyCount();

            var realPrice = new PriceItem
            {
                Resource = ResourceType.Coin,
                Count = Player.SecondsToCoins(_cookingSlotModel.SecondsToFullStorage(count), 3f),
            };

            if (Player.TakeResources(realPrice))
            {
                // Fills storage exactly: with MaxAmount 5 and count 2, 3 energy is added and the
                // slot's recovery is finished.
                var missingEnergy = _cookingSlotModel.Settings.MaxAmount - count;
                if (missingEnergy <= 0)
                {
                    // Already full: nothing is added and no level start is scheduled.
                    return;
                }

                RuntimeManager.PlayOneShot(_energySpeedUpSound);

                Player.IncreaseEnergyCount(EnergyIncreaseType.RecoverySpeedUp, missingEnergy);
                _cookingSlotModel.FinishCooking(true);
                OpenStartLevelModalWithDelay();
            }
            else
            {
                // Coins could not be taken, so this modal is shown again.
                PanelsManager.Instance.ShowPanel(this);
            }
        }

        private void OpenStartLevelModalWithDelay()
        {
            // Input stays locked for the same 1.2 s as the delay, so no taps land before the next
            // step opens.
            TouchInputSwitcher.DisableInput("WaitEnergyAnimation", 1.2f);
            CoroutineManager.RunWithDelay(OpenStartLevelModal, 1.2f);
        }

        private void OpenStartLevelModal()
        {
            if (_selectedHouseModel == null)
            {
                return;
            }

            // With _startOnBuy and enough energy, the house's cost is deducted and its level is
            // loaded by settings Id; otherwise StartLevelModal lets the player confirm.
            if (_startOnBuy && Player.IsEnoughEnergyToStartLevel(_selectedHouseModel.GetEnergyCost()))
            {
                Player.DecreaseEnergyCount(_selectedHouseModel.GetEnergyCost());
                SceneManager.LoadLevel(_selectedHouseModel.Settings.Id);
            }
            else
            {
                StartLevelModal.Open(_selectedHouseModel);
            }
        }

        private int GetAvailableEnergyCountToBuyWithCoin()
        {
            // For example, MaxAmount 5 and 2 energy gives 3.
            return _cookingSlotModel.Settings.MaxAmount - GetEnergyCount();
        }

        private int GetSpeedUpPriceInCoins()
        {
            return Player.SecondsToCoins(_cookingSlotModel.SecondsToFullStorage(GetEnergyCount()), 3f);
        }

        private int GetEnergyCount()
        {
            return Player.GetEnergyCount();
        }

        private void ModelOnOnStartCooking()
        {
            RefreshView();
        }

        private void ModelOnOnFinishCooking()
        {
            RefreshView();
        }

        /// <summary>
        /// While recovery runs, the text is rewritten only when the whole second changes; when it
        /// is idle, the text is cleared.
        /// </summary>
        private void UpdateTimer()
        {
            if (_cookingSlotModel.IsCooking())
            {
                var secondsToCookingFinish = _cookingSlotModel.SecondsToFinishCooking();
                if (_prevTimerValue != secondsToCookingFinish)
                {
                    UpdateTimerText(secondsToCookingFinish);
                }
            }
            else
            {
                _timerText.text = string.Empty;
            }
        }

        private void UpdateTimerText(int totalSeconds)
        {
            // For example, 125 s gives minutes 2 and seconds 5, shown as "2:05" inside the
            // localized description.
            var minutes = totalSeconds / 60;
            var seconds = totalSeconds - (minutes * 60);
            var localMinutesAndSeconds = $"{minutes:0}:{seconds:00}";
            _timerText.text = string.Format(ScriptLocalization.Main.no_balls_modal_description, localMinutesAndSeconds);

            _prevTimerValue = totalSeconds;

            // Energy can change while the timer runs, so the buy amount and count are refreshed
            // with each new second.
            _energyCountWithCoin.text = GetAvailableEnergyCountToBuyWithCoin().ToString();


            RefreshText();
        }

        /// <summary>
        /// Builds "count/max" with rich-text tags. For example, with count 1, need 3 and max 5, the
        /// 1 is drawn in _redTextColor at size 45 and followed by "/5"; with count 4 the text is a
        /// plain "4/5".
        /// </summary>
        private void RefreshText()
        {
            var count = GetEnergyCount();

            // color and notEnoughEnergy are always set together, so both tag pairs appear or
            // neither does.
            Color? color = default;
            var notEnoughEnergy = false;
            if (count < _needEnergyCount)
            {
                color = _redTextColor;
                notEnoughEnergy = true;
            }

            var sb = new StringBuilder();

            if (color != null)
            {
                sb.Append("<color=#");
                sb.Append(ColorUtility.ToHtmlStringRGBA(color.Value));
                sb.Append(">");
            }

            if (notEnoughEnergy)
                sb.Append("<size=45>");

            sb.Append(count);

            if (notEnoughEnergy)
            {
                sb.Append("</color>");
            }

            if (color != null)
                sb.Append("</size>");

            sb.Append("/");
            sb.Append(_cookingSlotModel.Settings.MaxAmount);

            _currentCountText.text = sb.ToString();
        }
    }
}
