/*
 * Offers fire-buff ball packs for in-game resources, real-money purchases or a rewarded ad, with
 * the balls going to the ObeliskEpisode2 ball category. Show looks up those obelisk settings,
 * initialises the modal and then shows it through PanelsManager. RefreshView builds one row per
 * configured FireBuff pack. A row shows a direct coin button when the player can afford it, and
 * otherwise a shop item with a purchasable pack. Every buy path records the row in
 * _selectedPackIndex before calling BuyFireBuffPack, which reads the pack at that index. Inside
 * the arcanoid scene, opening the modal shows the resource bar and hides the pause button, and
 * Close reverses both.
 */
using UnityEngine;
using Welvalin.Shared.Scripts.Panels;
using TMPro;
using UnityEngine.UI;
using Welvalin.Shared.Utils;
using Welvalin.App.Advertising;
using System;
using System.Linq;
using Welvalin.Level.Balls.Scripts;
using Welvalin.Map.InteractionObjects.Json;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Purchasing;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Settings;
using Welvalin.UI;
using Welvalin.UI.Arkanoid.Pause;
using Welvalin.UI.Shop;
using Shared.Scripts.Panels;

namespace Welvalin.Map.CookingSlots.UI.Modals
{
    public class BuyFireBuffModal : ModalPanel
    {
        [SerializeField]
        private Button _closeButton;
        [SerializeField]
        private TextMeshProUGUI _titleText;
        [SerializeField]
        private TextMeshProUGUI _ballsCountWithCoin;
        /// <summary>
        /// The _priceWithCoin, _spellCountText, _shopItem and _buyBallsWithCoins arrays are indexed
        /// in parallel by pack position, so each needs at least as many entries as there are
        /// FireBuff packs.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI[] _priceWithCoin;
        [SerializeField]
        private TextMeshProUGUI[] _spellCountText;
        [SerializeField]
        private ShopItem[] _shopItem;
        [SerializeField]
        private Transform[] _buyBallsWithCoinsContainer;
        [SerializeField]
        private Button[] _buyBallsWithCoins;
        [SerializeField]
        private Transform _touchBlocker;
        [SerializeField]
        private PurchaseHelper _purchaseHelper;
        [SerializeField]
        private AdvButton _advButton;
        [SerializeField]
        private ParticleSystem _particleSystem;
        
        private ResourceController _resourceController;
        private PauseModalController _pauseModalController;
        /// <summary>
        /// Holds the pack chosen for the last unaffordable row in RefreshView; GoToShop uses its
        /// chest type.
        /// </summary>
        private ChestPackItemData _choosenPack;

        private ObeliskObjectData _obeliskSettings;

        /// <summary>
        /// Set by whichever row's buy action fired, and read by BuyFireBuffPack to pick the pack.
        /// </summary>
        private int _selectedPackIndex;

        /// <summary>
        /// Found lazily in the scene. Unity's bool check on the cached object also fails once that
        /// object is destroyed, which triggers a fresh lookup.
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

        private PauseModalController PauseModalController
        {
            get
            {
                if (_pauseModalController)
                    return _pauseModalController;

                return _pauseModalController = FindObjectOfType<PauseModalController>();
            }
        }

        public static void Show(Action onCancel = null, Action<bool> closeCallback = null)
        {
            ObeliskObjectData obeliskSettings = MapManager.SettingsController.InteractionObjectSettings.ObeliskObjects.FirstOrDefault(obelisk => obelisk.Alias == InteractionObjectAlias.ObeliskEpisode2);
            
            var modal = (BuyFireBuffModal) PanelsManager.Instance.GetPanel(ModalPanelType.BuyFireBuff);
            modal.Init(onCancel, obeliskSettings);
            PanelsManager.Instance.ShowPanel(modal, closeCallback);
        }

        /// <summary>
        /// A null obeliskSettings falls back to the same ObeliskEpisode2 lookup that Show performs.
        /// </summary>
        private void Init(Action onCancel = null, ObeliskObjectData obeliskSettings = null)
        {
            if (SceneManager.IsInArcanoid)
            {
                ResourceController.Show();
                PauseModalController.HidePauseButton();
            }

            OnCancelAction = onCancel;
            _closeButton.onClick.RemoveAllListeners();
            // Old listeners are removed because the modal instance is reused across shows.
            _closeButton.onClick.AddListener(() => { OnCancel(); });

            // The helper receives the grant action and a close callback for use after a completed
            // purchase.
            _purchaseHelper.Init(BuyFireBuffPack, () => { Close(true); });

            if (obeliskSettings != null)
            {
                _obeliskSettings = obeliskSettings;
            }
            else
            {
                _obeliskSettings = MapManager.SettingsController.InteractionObjectSettings.ObeliskObjects.FirstOrDefault(obelisk => obelisk.Alias == InteractionObjectAlias.ObeliskEpisode2);
            }
            
            RefreshView();
        }

        /// <summary>
        /// Balls are granted only when TakeResources reports the price was actually taken.
        /// </summary>
        private void BuyFireBuffPack()
        {
            SpellsShopPanelData.SpellItemData pack = PurchaseManager.SpellsItems.FireBuff[_selectedPackIndex];
            
            if (Player.TakeResources(pack.Price))
                Player.IncreaseBallCount(_obeliskSettings.BallCategory, BonusIncreaseType.Buy, pack.Count);
        }

        private void RefreshView()
        {
            // The index advances with the pack enumeration, so pack n uses the nth element of each
            // serialized array.
            int index = 0;
            foreach (SpellsShopPanelData.SpellItemData pack in PurchaseManager.SpellsItems.FireBuff)
            {
                PriceItem price = pack.Price;
                ShopItem shopItem = _shopItem[index];
                Button button = _buyBallsWithCoins[index];
                
                if (Player.EnoughResource(price))
                {
                    shopItem.gameObject.SetActive(false);
                    _priceWithCoin[index].text = price.Count.ToString();
                    _spellCountText[index].text = pack.Count.ToString();
                    button.gameObject.SetActive(true);
                    button.onClick.RemoveAllListeners();
                    // A per-iteration copy is captured, because the lambda would otherwise see the
                    // final value of index.
                    var indexForLambda = index;
                    button.onClick.AddListener(() =>
                    {
                        _selectedPackIndex = indexForLambda;
                        BuyFireBuffPack();
                        Close(true);
                    });
                }
                else
                {
                    shopItem.gameObject.SetActive(true);
                    // Asks the purchase manager for a pack suited to this single missing price;
                    // the result is shown in the shop item.
                    _choosenPack = Managers.PurchaseManager.GetAppropriatePack(new[]
                    {
                        price
                    });

                    var indexForLambda = index;
                    // Earlier OnBuy handlers are cleared before adding one, so repeated refreshes
                    // do not stack purchase callbacks.
                    shopItem.ClearOnBuy();
                    shopItem.OnBuy += (packItemData) =>
                    {
                        _selectedPackIndex = indexForLambda;
                        _purchaseHelper.OnBuyItem(packItemData);
                    };
                    shopItem.Init(_choosenPack);
                    button.gameObject.SetActive(false);
                }

                index++;
            }

            InitAdvButton();
        }

        /// <summary>
        /// The button state is chosen in order. While the ad limit is exceeded and the wait time is
        /// still positive, it shows a countdown whose re-init action is this method, so the states
        /// are re-evaluated when the timer reaches 0. If ads cannot be viewed, it shows the watched
        /// state. Otherwise the button goes live.
        /// </summary>
        private void InitAdvButton()
        {
            int rewardCount = _obeliskSettings.AdRewardCount;

            if (Game.AdvertisingManager.IsVideoAdvLimitExceededOnLevel(AdvTypeOnLevel.FireBuff) && Game.AdvertisingManager.GetTimeToNextFreeAdvOnLevel(AdvTypeOnLevel.FireBuff) > 0)
            {
                _advButton.InitLimitExceeded(rewardCount, () => Game.AdvertisingManager.GetTimeToNextFreeAdvOnLevel(AdvTypeOnLevel.FireBuff),
                         InitAdvButton);
            }
            else if (!Game.AdvertisingManager.CanViewVideoAdvOnLevel(AdvTypeOnLevel.FireBuff))
            {
                _advButton.InitWatched(rewardCount);
            }
            else
            {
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

                _advButton.Init(_obeliskSettings.AdRewardCount, () => Game.AdvertisingManager.ShowVideoOnLevel(advCallbacks, AdvTypeOnLevel.FireBuff));
            }
        }

        /// <summary>
        /// Shop item handlers are cleared on close so that purchase callbacks do not remain
        /// attached after the modal is gone.
        /// </summary>
        public override void Close(bool isSuccessClose = true)
        {
            if (SceneManager.IsInArcanoid)
            {
                ResourceController.Hide();
                PauseModalController.ShowPauseButton();
            }
            
            base.Close(true);
            
            foreach (var shopItem in _shopItem)
                shopItem.ClearOnBuy();
        }
        
        private void OnDisable()
        {
            foreach (var shopItem in _shopItem)
                shopItem.ClearOnBuy();
        }

        /// <summary>
        /// On a successful ad, the balls in the obelisk's AdRewardCount are granted and the modal
        /// closes.
        /// </summary>
        private void AfterShowVideoAdvCallback()
        {
            Player.IncreaseBallCount(_obeliskSettings.BallCategory, BonusIncreaseType.VideoReward, _obeliskSettings.AdRewardCount);
            Close();
        }

        /// <summary>
        /// The modal closes first; the shop panel then opens on the chest type of _choosenPack.
        /// Buying there calls BuyFireBuffPack with the currently selected pack index. When the shop
        /// closes in the arcanoid scene, the pause button is restored and the resource bar is
        /// hidden.
        /// </summary>
        public void GoToShop()
        {
            Close();
            ResourceController.Show();
			if (SceneManager.IsInArcanoid && PauseModalController != null)
			{
				PauseModalController.HidePauseButton();
			}
            ShopPanel.ShowOnChestPanel(BuyFireBuffPack, _choosenPack.ChestType, OnCancelAction, (bool result) =>
			{
                if (SceneManager.IsInArcanoid && PauseModalController != null)
                {
					PauseModalController.ShowPauseButton();
					ResourceController.Hide();
				}
			});
		}
    }
}
