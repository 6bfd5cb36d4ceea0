/*
 * Shows a two-tab modal for a market place object: an exchange tab that lists trade positions and
 * an upgrade tab that lists the price of the next level. Show fetches the panel from
 * PanelsManager, runs Init to rebuild both tabs from current data and select the exchange tab, and
 * only then shows the panel. Exchange rows call ConfirmButtonPressed directly, while ad rows call
 * it after a video plays successfully. Both exchange and upgrade check the player's resources,
 * open NotEnoughResourcesModal with a retry callback when they fall short, save on success, and
 * close this modal in either case.
 */
using System;
using System.Linq;
using FMODUnity;
using Welvalin.App.Advertising;
using Welvalin.Map.CookingSlots.UI;
using Welvalin.Map.CookingSlots.UI.Modals;
using Welvalin.Map.InteractionObjects.Json;
using Welvalin.Map.InteractionObjects.Models;
using Welvalin.Services.DevToDevStatistic;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Scripts.Panels;
using Welvalin.Shared.Scripts.Settings;
using Welvalin.Shared.Utils;
using Shared.Scripts.Panels;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.Map.InteractionObjects.UI
{
    public class MarketPlaceObjectModal : ModalPanel
    {
        [SerializeField]
        private Button _closeButton;
        [SerializeField]
        private Sprite _tapButtonEnabledSprite;
        [SerializeField]
        private Sprite _tapButtonDisabledSprite;
        
        [Header("Exchange tab")]
        [SerializeField]
        private Button _exchangeTabButton;
        [SerializeField]
        private GameObject _exchangeTab;
        [SerializeField]
        private GameObject _exchangeTabPositionTemplate;
        [SerializeField]
        private GameObject _advButtonTemplate;
        [SerializeField]
        private GameObject _exchangeTabPositionsContainer;
        [SerializeField]
        private ScrollRect _exchangeTabScrollRect;
        [SerializeField]
        private TextMeshProUGUI _exchangeTabNotAvailableText;

        [Header("Upgrade tab")]
        [SerializeField]
        private Button _upgradeTabButton;
        [SerializeField]
        private GameObject _upgradeTab;
        [SerializeField]
        private Transform _upgradeTabPriceContainer;
        [SerializeField]
        private GameObject _upgradeTabPriceItemTemplate;
        [SerializeField]
        private Button _confirmUpdateButton;
        [SerializeField]
        private TextMeshProUGUI _upgradeTabDescriptionText;
        [SerializeField]
        private TextMeshProUGUI _upgradeTabNotAvailableText;

        /// <summary>
        /// Set by Init through an explicit cast, so passing an interaction object of another type
        /// throws InvalidCastException there.
        /// </summary>
        private MarketPlaceObject _marketPlaceObject;
        
        /// <summary>
        /// Lets only one exchange go through per Init; ConfirmButtonPressed sets it and only Init
        /// clears it.
        /// </summary>
        private Boolean _isExchangeButtonPressed = false;
        /// <summary>
        /// When true, InitExchangeTab skips every row whose cost is a video ad.
        /// </summary>
        private Boolean _hideAdvButtons;

        /// <summary>
        /// Init runs before ShowPanel, so both tabs are already built from fresh data when the
        /// panel appears; rejectIfInputDisabled is passed through to PanelsManager unchanged.
        /// </summary>
        public static MarketPlaceObjectModal Show(InteractionBaseObject interactionObject, Boolean rejectIfInputDisabled = true, Boolean hideAdvButtons = false)
        {
            MarketPlaceObjectModal panel = (MarketPlaceObjectModal) PanelsManager.Instance.GetPanel(ModalPanelType.MarketPlaceInteractionObject);

            panel.Init(interactionObject, hideAdvButtons);

            PanelsManager.Instance.ShowPanel(panel, rejectIfInputDisabled: rejectIfInputDisabled);

            return panel;
        }

        public void Init(InteractionBaseObject interactionObject, Boolean hideAdvButtons = false)
        {
            _marketPlaceObject = (MarketPlaceObject) interactionObject;
            _hideAdvButtons = hideAdvButtons;

            // Scrolling stays off while the panel is being set up, and OnOpened turns it back on.
            _exchangeTabScrollRect.vertical = false;
            
            _isExchangeButtonPressed = false;
            
            // Listeners are cleared before each add so that calling Init again on the same panel
            // does not stack handlers that would fire several times per click.
            _closeButton.onClick.RemoveAllListeners();
            _closeButton.onClick.AddListener(OnClose);

            _exchangeTabButton.onClick.RemoveAllListeners();
            _exchangeTabButton.onClick.AddListener(() =>
            {
                RuntimeManager.PlayOneShot(ButtonClickEvent);
                OpenExchangeTab();
            });
            
            _upgradeTabButton.onClick.RemoveAllListeners();
            _upgradeTabButton.onClick.AddListener(() =>
            {
                RuntimeManager.PlayOneShot(ButtonClickEvent);
                OpenUpgradeTab();
            });

            // Both tabs need _marketPlaceObject and _hideAdvButtons set above, and both are built
            // before OpenExchangeTab makes the exchange tab the visible one.
            InitExchangeTab();
            InitUpgradeTab();

            OpenExchangeTab();
        }

        /// <summary>
        /// Walks the exchange rows in child order and returns the Transform of the first one that
        /// has a component of type T, or null when no row has it.
        /// </summary>
        public Transform GetFirstChildWithComponent<T>()
        {
            foreach (Transform child in _exchangeTabPositionsContainer.transform) {
                var comp = child.GetComponent<T>();
                if (comp != null)
                {
                    return child;
                }
            }

            return null;
        }

        private void InitExchangeTab()
        {
            // Removes the rows from the previous Init before new ones are added to the same
            // container.
            foreach (Transform child in _exchangeTabPositionsContainer.transform)
            {
                Destroy(child.gameObject);
            }

            var allPositions = MapManager.MarketExchangePositionManager.GetAllMarketPlacePositions();

            // With no positions at all, only the not-available text is shown. If every position is
            // an ad and ads are hidden, the scroll view stays visible but holds no rows.
            var hasPositions = allPositions.Any();
            _exchangeTabScrollRect.gameObject.SetActive(hasPositions);
            _exchangeTabNotAvailableText.gameObject.SetActive(!hasPositions);
            
            if (!hasPositions)
            {
                return;
            }
            
            foreach (var position in allPositions)
            {
                GameObject instantiatedObject = null;
                // A position whose cost resource is VideoAdv becomes an ad button. Any other
                // position becomes a regular row whose confirm action starts the exchange.
                if (position.From.Resource != ResourceType.VideoAdv)
                {
                    instantiatedObject = Instantiate(_exchangeTabPositionTemplate);
                    instantiatedObject.SetActive(true);
                    var item = instantiatedObject.GetComponent<MarketPlacePositionItem>();

                    var localExchangePosition = position;
                    item.Init(this, localExchangePosition,
                        () =>
                        {
                            ConfirmButtonPressed(localExchangePosition);
                        });
                }
                else
                {
                    // Ad rows are left out when the marketplace ad limit for the episode has been
                    // reached or when the caller asked to hide ad buttons.
                    if (Game.AdvertisingManager.IsVideoAdvLimitExceededOnEpisode(EpisodeAdvPlacement.Marketplace) || _hideAdvButtons)
                    {
                        continue;
                    }
                    
                    instantiatedObject = CreateAdvButton(position);
                }
                
                // SetParent keeps the template's world transform, so rotation, scale and z are
                // reset to zero or one afterwards to lay the row flat inside the container while
                // keeping its x and y.
                instantiatedObject.transform.SetParent(_exchangeTabPositionsContainer.transform);
                var tempPosition = instantiatedObject.transform.localPosition;
                
                instantiatedObject.transform.localEulerAngles = Vector3.zero;
                instantiatedObject.transform.localScale = Vector3.one;
                instantiatedObject.transform.localPosition = new Vector3(tempPosition.x, tempPosition.y,0);
            }
        }

        /// <summary>
        /// Builds an ad button that shows the received resource's sprite and count. A successful
        /// video runs the same ConfirmButtonPressed as a paid row, and a failed video switches the
        /// button to its not-available state. The caller parents the returned object.
        /// </summary>
        private GameObject CreateAdvButton(MarketPlaceExchangePosition exchangePosition)
        {
            var advButtonGameObject = Instantiate(_advButtonTemplate);
            advButtonGameObject.SetActive(true);
            var advButton = advButtonGameObject.GetComponent<AdvButton>();

            var localExchangePosition = exchangePosition;

            advButton.ResetSprite(MonoSingleton<SpriteManager>.Instance.LoadSprite(localExchangePosition.To.Resource));
            var count = localExchangePosition.To.Count;

            advButton.Init(count, () =>
            {
                var callback = new AdvCallbacks
                {
                    OnSuccessShowed = () => { ConfirmButtonPressed(localExchangePosition); },
                    OnFailed = () => { advButton.InitNotAvailable(); }
                };
                Game.AdvertisingManager.ShowVideoOnEpisode(callback, EpisodeAdvPlacement.Marketplace);
            });

            return advButtonGameObject;
        }

        /// <summary>
        /// Clears the old price items and then either shows the not-available text or the
        /// description, the confirm button and one price item per resource needed for the next
        /// level.
        /// </summary>
        private void InitUpgradeTab()
        {
            foreach (Transform child in _upgradeTabPriceContainer)
            {
                Destroy(child.gameObject);
            }

            if (!_marketPlaceObject.HasAvailableUpgrade())
            {
                _upgradeTabDescriptionText.gameObject.SetActive(false);
                _confirmUpdateButton.gameObject.SetActive(false);
                _upgradeTabNotAvailableText.gameObject.SetActive(true);
                return;
            }

            _upgradeTabDescriptionText.gameObject.SetActive(true);
            _confirmUpdateButton.gameObject.SetActive(true);
            _upgradeTabNotAvailableText.gameObject.SetActive(false);

            // The price is taken from the settings entry one level above the current one; for
            // example, at Level 2 it reads Levels[3].UpgradePrice.
            var upgradePriceItems = _marketPlaceObject.GetSettings()
                .Levels[_marketPlaceObject.Level + 1]
                .UpgradePrice;

            foreach (var priceItem in upgradePriceItems)
            {
                var newItem = Instantiate(_upgradeTabPriceItemTemplate);
                newItem.SetActive(true);
                var interactionPriceItem = newItem.GetComponent<InteractionObjectPriceItem>();

                interactionPriceItem.Init(priceItem);

                newItem.transform.SetParent(_upgradeTabPriceContainer.transform);
                var tempPosition = newItem.transform.localPosition;
                
                newItem.transform.localEulerAngles = Vector3.zero;
                newItem.transform.localScale = Vector3.one;
                newItem.transform.localPosition = new Vector3(tempPosition.x, tempPosition.y,0);
            }
            
            // The confirm handler is rebound only when an upgrade exists, because the button is
            // hidden otherwise.
            _confirmUpdateButton.onClick.RemoveAllListeners();
            _confirmUpdateButton.onClick.AddListener(() =>
            {
                RuntimeManager.PlayOneShot(ButtonClickEvent);
                UpgradeButtonPressed();
            });
        }

        /// <summary>
        /// Re-enables the vertical scrolling that Init disabled once the panel has finished
        /// opening.
        /// </summary>
        public override void OnOpened()
        {
            _exchangeTabScrollRect.vertical = true;
        }

        /// <summary>
        /// Swaps the tab sprites, shows only the exchange tab and sends a statistics event,
        /// including the time Init opens this tab.
        /// </summary>
        private void OpenExchangeTab()
        {
            _exchangeTabButton.GetComponent<Image>().sprite = _tapButtonEnabledSprite;
            _upgradeTabButton.GetComponent<Image>().sprite = _tapButtonDisabledSprite;
            _exchangeTab.SetActive(true);
            _upgradeTab.SetActive(false);
            
            MonoSingleton<DevToDevController>.Instance.SendMge_OpenMarketplaceUi();
        }

        private void OpenUpgradeTab()
        {
            _exchangeTabButton.GetComponent<Image>().sprite = _tapButtonDisabledSprite;
            _upgradeTabButton.GetComponent<Image>().sprite = _tapButtonEnabledSprite;
            _exchangeTab.SetActive(false);
            _upgradeTab.SetActive(true);
        }

        /// <summary>
        /// Any later call before the next Init returns at once, so a second click or a late ad
        /// callback cannot start another exchange. On a shortfall it plays the not-available sound
        /// and opens NotEnoughResourcesModal for the cost, with a retry that runs StartExchange
        /// again. On success it plays a click and saves. The modal closes on both paths.
        /// </summary>
        private void ConfirmButtonPressed(MarketPlaceExchangePosition marketPlaceExchangePosition)
        {
            if (_isExchangeButtonPressed)
            {
                return;
            }
            _isExchangeButtonPressed = true;

            if (!StartExchange(marketPlaceExchangePosition))
            {
                RuntimeManager.PlayOneShot(ButtonNotAvailableEvent);
                
                var modal = (NotEnoughResourcesModal) PanelsManager.Instance.GetPanel(ModalPanelType.NotEnoughResourcesModal);
                modal.Init(marketPlaceExchangePosition.From, () => { StartExchange(marketPlaceExchangePosition); });

                PanelsManager.Instance.ShowPanel(modal);
            }
            else
            {
                RuntimeManager.PlayOneShot(ButtonClickEvent);
                SaveManager.SaveAll();
            }

            Close();
        }
        
        /// <summary>
        /// Returns false and changes nothing when the player lacks the cost resource. Otherwise it
        /// sends a statistics event and hands the position's Name to the exchange position manager,
        /// then returns true.
        /// </summary>
        private Boolean StartExchange(MarketPlaceExchangePosition marketPlaceExchangePosition)
        {
            if (!Player.EnoughResource(marketPlaceExchangePosition.From))
            {
                return false;
            }
            
            MonoSingleton<DevToDevController>.Instance.SendMge_MarketplaceExchange();
            MapManager.MarketExchangePositionManager.StartExchange(marketPlaceExchangePosition.Name);
            
            return true;
        }

        /// <summary>
        /// Checks the upgrade is still available and returns without closing if it is not, then
        /// reads the same next-level price that InitUpgradeTab displayed.
        /// </summary>
        private void UpgradeButtonPressed()
        {
            if (!_marketPlaceObject.HasAvailableUpgrade())
            {
                return;
            }

            var upgradePrice = _marketPlaceObject.GetSettings()
                .Levels[_marketPlaceObject.Level + 1]
                .UpgradePrice;

            if (!UpgradeMarketPlace(upgradePrice))
            {
                var modal = (NotEnoughResourcesModal) PanelsManager.Instance.GetPanel(ModalPanelType.NotEnoughResourcesModal);
                modal.Init(upgradePrice, () => { UpgradeMarketPlace(upgradePrice); });
                
                PanelsManager.Instance.ShowPanel(modal);
            }
            else
            {
                SaveManager.SaveAll();
            }

            Close();
        }
        
        /// <summary>
        /// The level goes up only when TakeResources reports that it took the whole price, so a
        /// failed payment leaves the level unchanged.
        /// </summary>
        private Boolean UpgradeMarketPlace(PriceItem[] priceItem)
        {
            if (Player.TakeResources(priceItem))
            {
                _marketPlaceObject.UpgradeLevel();

                return true;
            }

            return false;
        }
    }
}
