/*
 * Runs the modal that offers one extra turn, which is one more ball. The turn costs 150 coins, is
 * free when the house model has free balls, or can be earned by watching a rewarded video. Show
 * wires the buttons, sets the price text, rolls the prize ball category and prepares the video
 * button. Every purchase route goes through SuccessfullyGetAdditionalStep, which adds the ball and
 * sets _turnWasBought. The coin and video routes then close the panel: Close queues a ComixEffect
 * message, and OnClosed runs the level message queue, so the success callback fires only after the
 * extra-step effect has played.
 */
using System;
using FMODUnity;
using Welvalin.App.Advertising;
using Welvalin.Arkanoid;
using Welvalin.Arkanoid.LevelMessages.Enums;
using Welvalin.Balls.Enums;
using Welvalin.Level.Balls.Scripts;
using Welvalin.Map.CookingSlots.UI;
using Welvalin.Services.DevToDevStatistic;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Panels;
using Welvalin.Shared.Scripts.Settings;
using Welvalin.Shared.Utils;
using Welvalin.UI;
using Welvalin.UI.Arkanoid.Pause;
using Welvalin.UI.Shop;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

namespace Welvalin.BuyBallPanel
{
    using Level = Welvalin.Arkanoid.Level;
    using static Welvalin.Shared.Scripts.Game;

    public class BuyTurnPanel : ModalPanel
    {
        [SerializeField] private Button _closeButton;
        [SerializeField] private TextMeshProUGUI _costText;
        [SerializeField] private Button _buyWithCoins;
        [SerializeField] private Transform _touchBlocker;
        [SerializeField] private GameObject _buffBonusIndicator;
        [SerializeField] private AdvButton _advButton;
        [SerializeField] private ParticleSystem _particleSystem;

        /// <summary>
        /// Chance out of 100 that the prize ball is Fire, indexed by Level.AdditionalBall and
        /// clamped to the last entry, so once AdditionalBall reaches 2 or more the roll always
        /// succeeds.
        /// </summary>
        private static readonly int[] FireBonusChanceByStep = {10, 50, 100};

        /// <summary>
        /// No-op defaults let both callbacks be invoked without null checks even before Init; Init
        /// also substitutes no-ops when given null.
        /// </summary>
        private Action<BallCategory> _successCallback = _ => { };
        private Action _denyCallback = () => { };
        private ResourceController _resourceController;
        private Level _level;
        
        /// <summary>
        /// Set on the first buy click so repeated clicks are ignored until a step is granted or the
        /// shop reports that it opened.
        /// </summary>
        private bool _isButtonClicked;

        /// <summary>
        /// Example: with no free balls the price is 150 coins; with free balls it is 0, and Show
        /// displays the localized free-resource icon instead of a number.
        /// </summary>
        private int BuyExtraStepCost => !Level.HouseModel.HasFreeBalls() ? 150 : 0;
        /// <summary>
        /// Found in the scene on first use and cached; the lookup repeats while the cached
        /// reference is missing or destroyed, since Unity objects test false once destroyed.
        /// </summary>
        private ResourceController ResourceController
        {
            get
            {
                if (_resourceController)
                    return _resourceController;

                return _resourceController = FindObjectOfType<ResourceController>();
            }
        }

        private BallCategory _spinPrizeBallCategory;
        /// <summary>
        /// True once a step has been granted during this showing; Close uses it to decide whether
        /// to queue the continue sequence, and Init resets it.
        /// </summary>
        private bool _turnWasBought;
        private PauseModalController _pauseModalController;
        
        private PauseModalController PauseModalController
        {
            get
            {
                if (_pauseModalController)
                    return _pauseModalController;

                return _pauseModalController = FindObjectOfType<PauseModalController>();
            }
        }
        
        private Level Level
        {
            get
            {
                if (_level)
                    return _level;

                return _level = FindObjectOfType<Level>();
            }
        }

        /// <summary>
        /// Clears the bought flag left over from a previous showing and stores the callbacks before
        /// the panel is shown.
        /// </summary>
        public void Init(Action<BallCategory> successCallback = null, Action denyCallback = null)
        {
            _turnWasBought = false;
            _successCallback = successCallback ?? (_ => { });
            _denyCallback = denyCallback ?? (() => { });
            ResourceController.Show();
        }

        /// <summary>
        /// Sets the video button to one of three states for the ExtraStep ad type. It shows a
        /// countdown while the per-level limit is exceeded and time remains, passing itself as a
        /// callback for the button to re-run. It shows a watched state when no more videos are
        /// allowed. Otherwise it shows an active button that plays the video.
        /// </summary>
        private void InitAdvButton()
        {
            if (_advButton == null)
                return;

            var extraCount = 1;

            if (AdvertisingManager.IsVideoAdvLimitExceededOnLevel(AdvTypeOnLevel.ExtraStep) && AdvertisingManager.GetTimeToNextFreeAdvOnLevel(AdvTypeOnLevel.ExtraStep) > 0)
            {
                _advButton.InitLimitExceeded(extraCount,
                    () => AdvertisingManager.GetTimeToNextFreeAdvOnLevel(AdvTypeOnLevel.ExtraStep), InitAdvButton);
            }
            else if (!AdvertisingManager.CanViewVideoAdvOnLevel(AdvTypeOnLevel.ExtraStep))
            {
                _advButton.InitWatched(extraCount);
            }
            else
            {
                _advButton.Init(extraCount, () =>
                {
                    var advCallbacks = new AdvCallbacks
                    {
                        BeforeShowAdv = () =>
                        {
                            // Particles are hidden while the ad plays and restored afterwards.
                            if (_particleSystem != null)
                                _particleSystem.gameObject.SetActive(false);
                        },
                        AfterShowAdv = () =>
                        {
                            if (_particleSystem != null)
                                _particleSystem.gameObject.SetActive(true);
                        },
                        OnSuccessShowed = () =>
                        {
                            // A watched video grants the step with cost 1 and VideoAdv, which is
                            // always reported to analytics because isFree requires Coin.
                            SuccessfullyGetAdditionalStep(1, ResourceType.VideoAdv);
                            Close();
                        },
                        OnFailed = () =>
                        {
                            _advButton.InitNotAvailable();
                        }
                    };
                    AdvertisingManager.ShowVideoOnLevel(advCallbacks, AdvTypeOnLevel.ExtraStep);
                });
            }
        }

        public override void Show(Action<bool> closeCallback)
        {
            ResourceController.Show(false);
            PauseModalController.HidePauseButton();

            // Listeners are cleared before being added so that repeated showings of the same panel
            // do not stack handlers.
            _buyWithCoins.onClick.RemoveAllListeners();
            _buyWithCoins.onClick.AddListener(BuyButtonClick);

            _closeButton.onClick.RemoveAllListeners();
            _closeButton.onClick.AddListener(CloseButtonClick);

            base.Show(closeCallback);
            // Replaces whatever base.Show stored with a wrapper that forwards the result to the
            // caller's callback and tolerates a null one.
            CloseCallback = result => { closeCallback?.Invoke(result); };
            _costText.text = BuyExtraStepCost != 0 ? BuyExtraStepCost.ToString() : ScriptLocalization.Main.icon_free_resources;

            // The prize is rolled once per showing, so every purchase route grants the same ball
            // and the bonus indicator matches it.
            _spinPrizeBallCategory = GetBallCategoryByPrizeType();
            _buffBonusIndicator.SetActive(_spinPrizeBallCategory != BallCategory.Simple);

            InitAdvButton();
        }

        public override void Close(bool isSuccessClose = true)
        {
            ResourceController.Hide();
            PauseModalController.ShowPauseButton();
            
            base.Close(isSuccessClose);
            // The continue sequence is only queued here; it plays when OnClosed runs the level
            // message queue.
            if (_turnWasBought)
                ContinueGame();
            
            // A cancel, meaning isSuccessClose is false, notifies the deny callback; a success
            // close does not.
            if (!isSuccessClose)
                _denyCallback();
        }

        /// <summary>
        /// Registers a ComixEffect message whose handler plays the extra-step effect, then passes
        /// the rolled ball category to the success callback and calls onComplete so the message
        /// manager can continue.
        /// </summary>
        private void ContinueGame()
        {
            Level.LevelMessagesManager.Register(LevelMessageType.ComixEffect,
                onComplete =>
                {
                    Level.ComixEffectManager.ShowExtraStep(() =>
                    {
                        _successCallback(_spinPrizeBallCategory);
                        onComplete();
                    });
                });
        }

        public override void OnClosed()
        {
            base.OnClosed();
            Level.LevelMessagesManager.Run();
        }

        private void SuccessfullyGetAdditionalStep(int cost, ResourceType resourceType)
        {
            // Example: when free balls make the cost 0, a coin purchase counts as free and sends
            // no analytics event.
            var isFree = BuyExtraStepCost == 0 && resourceType == ResourceType.Coin;
            if (!isFree)
                MonoSingleton<DevToDevController>.Instance.SendInAppPurchaseBuyAddStep(cost, resourceType.ToString());
            
            if (ResourceController != null)
                ResourceController.Hide();

            // Adds one ball of the rolled category; clearing _isButtonClicked re-enables the buy
            // button.
            Player.IncreaseBallCount(_spinPrizeBallCategory, BonusIncreaseType.FreePrize, 1);
            _isButtonClicked = false;
            _turnWasBought = true;
        }

        private void BuyBall()
        {
            var price = new PriceItem {Count = BuyExtraStepCost, Resource = ResourceType.Coin};
            // TakeResources chooses the branch: on success the step is granted and the panel
            // closes, and on failure the coin shop opens.
            if (Player.TakeResources(price))
            {
                RuntimeManager.PlayOneShot(ButtonClickEvent);
                SuccessfullyGetAdditionalStep(BuyExtraStepCost, ResourceType.Coin);
                Close();
            }
            else
            {
                // After a completed shop purchase, the step is granted and the continue sequence
                // is queued and run here, because this panel was already closed through
                // base.Close, which bypasses this class's Close. If the shop reports that it did
                // not open, the deny callback fires; otherwise the buy guard is cleared.
                ShopPanel.Show(ShopPanel.ContentType.Coins,  () =>
                {
                    SuccessfullyGetAdditionalStep(BuyExtraStepCost, ResourceType.Coin);
                    ContinueGame();
                    Level.LevelMessagesManager.Run();
                }, openResultCallback: result =>
                {
                    if (!result)
                        _denyCallback();
                    else
                        _isButtonClicked = false;
                });
                RuntimeManager.PlayOneShot(ButtonNotAvailableEvent);
                base.Close(false);
            }
        }

        private void BuyButtonClick()
        {
            if (_isButtonClicked)
                return;

            _isButtonClicked = true;
            BuyBall();
        }
        
        private void CloseButtonClick()
        {
            Close(false);
            MonoSingleton<DevToDevController>.Instance.SendNpe_CloseLooseLevel();
        }

        /// <summary>
        /// Example: when AdditionalBall is 0 the chance is 10, and since Random.Range(0, 100)
        /// returns 0 to 99, the values 0 through 10 give Fire, which is 11 chances in 100. When
        /// AdditionalBall is 2 or more the chance is 100, so the result is always Fire. Negative
        /// values clamp to index 0.
        /// </summary>
        private BallCategory GetBallCategoryByPrizeType()
        {
            var ballCategory = BallCategory.Simple;

            var fireChanceIndex = Mathf.Clamp(Level.AdditionalBall, 0, FireBonusChanceByStep.Length - 1);

            if (UnityEngine.Random.Range(0, 100) <= FireBonusChanceByStep[fireChanceIndex])
                ballCategory = BallCategory.Fire;

            return ballCategory;
        }
    }
}
