/*
 * Shows the repair window for a damaged interaction object and carries out the repair. Init fills
 * every part of the window for the given object: the resource price rows, the required consumable,
 * the farm stats, and which of the build button, the find button and the shop offer is visible. A
 * repair can start from the build button, from the purchase helper, from the shop offer, or from
 * the retry action of the not-enough-resources modal. Each of these ends in Build. Build takes the
 * whole repair price, marks the object as working, calls the stored callback and enqueues a
 * building-completed message. Closing the window, or disabling it, clears the shop item's buy
 * handlers so that a later Init starts without them.
 */
using System;
using Welvalin.Managers;
using Welvalin.Map.CookingSlots.UI.Modals;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Json;
using Welvalin.Map.InteractionObjects.Models;
using Welvalin.Purchasing;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Scripts.Panels;
using Welvalin.Shared.Scripts.Settings;
using Welvalin.Shared.Utils;
using Welvalin.Tutorial;
using Welvalin.UI.Shop;
using Shared.Scripts.Panels;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.Map.InteractionObjects.UI
{
    public class RepairInteractionObjectModal : ModalPanel
    {
        [SerializeField] private TextMeshProUGUI _titleText;
        [SerializeField] private TextMeshProUGUI _descriptionText;
        
        [SerializeField] private GameObject _consumableContainer;
        [SerializeField] private Image _consumableImage;
        [SerializeField] private TextMeshProUGUI _consumableText;

        [SerializeField] private Button _closeButton;
        [SerializeField] private Button _buildButton;
        [SerializeField] private InteractionObjectFindButton _findButton;
        [SerializeField] private Transform _priceContainer;
        [SerializeField] private GameObject _priceItemPrefab;

        [SerializeField] private Transform _farmStatsContainer;
        [SerializeField] private TextMeshProUGUI _farmDescription;
        [SerializeField] private TextMeshProUGUI _farmPerHour;
        [SerializeField] private TextMeshProUGUI _farmMaxCount;
        
        [SerializeField] private ShopItem _shopItem;
        [SerializeField] private PurchaseHelper _purchaseHelper;
        
        /// <summary>
        /// Set by Init and used later by the click handlers, Build and GoToShop, so Init must run
        /// before any of them.
        /// </summary>
        private InteractionBaseObject _interactionObject;
        /// <summary>
        /// Assigned only in Init's branch where resources are short but the consumable is not, and
        /// then read by GoToShop for the chest type.
        /// </summary>
        private ChestPackItemData _choosenPack;

        /// <summary>
        /// Init may replace this default no-op with null, which is why Build checks for null before
        /// calling it.
        /// </summary>
        private Action _afterBuildCallback = () => { };

        public Button BuildButton => _buildButton;

        public Button CloseButton => _closeButton;

        /// <summary>
        /// Takes the panel instance from PanelsManager, fills it through Init, and only then shows
        /// it, so the panel never appears with stale content.
        /// </summary>
        public static RepairInteractionObjectModal Show(InteractionBaseObject interactionObject, Action afterBuildCallback = null)
        {
            RepairInteractionObjectModal modal =
                (RepairInteractionObjectModal) MonoSingleton<PanelsManager>.Instance.GetPanel(ModalPanelType
                    .RepairInteractionObject);
            modal.Init(interactionObject, afterBuildCallback);
            MonoSingleton<PanelsManager>.Instance.ShowPanel(modal);
            return modal;
        }

        private void TryStartTutorial()
        {
            // Only this modal's own panel type starts the tutorial when it is cancelled.
            if (ModalPanelType != ModalPanelType.RepairInteractionObject)
            {
                return;
            }
            
            TutorialInfo tutorial = MonoSingleton<TutorialController>.Instance.FindTutorialByType(TutorialType.FacebookTutorial);
            if (tutorial.IsComplete)
            {
                return;
            }

            // If the tutorial has a level-unlocked trigger whose house is still at level 0, the
            // tutorial waits; with no such trigger it starts at once.
            Triggers.LevelUnlockedTrigger trigger =
                tutorial.Triggers.Find(t => t.Type == Triggers.TriggerType.LevelUnlocked) as Triggers.LevelUnlockedTrigger;
            if (trigger != null && MapManager.GetHouseById(trigger.LevelId).Level == 0)
            {
                return;
            }

            MonoSingleton<TutorialController>.Instance.ActivateTutorial(tutorial);
        }
        
        public void Init(InteractionBaseObject interactionObject, Action afterBuildCallback = null)
        {
            // Cancelling the window (the close button is wired to OnCancel below) gives the
            // tutorial a chance to start.
            OnCancelAction = TryStartTutorial;
            
            _interactionObject = interactionObject;
            _afterBuildCallback = afterBuildCallback;

            // A completed purchase runs Build; the second action closes this window.
            _purchaseHelper.Init(() =>
            {
                Build();
            }, Close);
            
            _titleText.text = ScriptLocalization.Get(_interactionObject.Settings.NameLocalizationKey);
            _descriptionText.text = ScriptLocalization.Get(_interactionObject.Settings.DamagedDescriptionLocalizationKey);
            
            //Price
            PriceItem[] resourcesPrice = _interactionObject.Settings.RepairPrice.Resources;
            // Rows left by an earlier Init are removed so that the prices are not shown twice.
            foreach (Transform child in _priceContainer)
            {
                Destroy(child.gameObject);
            }
            // With no resource price, the whole price row is hidden.
            _priceContainer.gameObject.SetActive(resourcesPrice.Length > 0);

            bool enoughResources = true;
            
            foreach (PriceItem price in resourcesPrice)
            {
                GameObject priceGO = Instantiate(_priceItemPrefab);
                priceGO.SetActive(true);
                InteractionObjectPriceItem priceItem = priceGO.GetComponent<InteractionObjectPriceItem>();
                priceItem.Init(price);
                priceGO.transform.SetParent(_priceContainer.transform);
                Vector3 position = priceGO.transform.localPosition;
                priceGO.transform.localEulerAngles = Vector3.zero;
                priceGO.transform.localScale = Vector3.one;
                priceGO.transform.localPosition = new Vector3(position.x, position.y, 0);

                // One short resource marks the whole price as short; for example, 50 wood needed
                // with 30 owned sets enoughResources to false.
                if (price.Count > Player.GetResources(price.Resource))
                {
                    enoughResources = false;
                }
            }

            RepairConsumable consumable = _interactionObject.Settings.RepairPrice.Consumable;

            // A repair price whose consumable is None needs no consumable, so its row stays hidden
            // and the consumable counts as enough.
            bool hasConsumable = consumable.Consumable != InteractionObjectConsumable.None;
            _consumableContainer.SetActive(hasConsumable);
                
            bool enoughConsumable = true;
            if (hasConsumable)
            {
                int playerCount = Player.GetRepairConsumableCount(consumable.Consumable);
                _consumableImage.sprite =
                    MonoSingleton<SpriteManager>.Instance.LoadSprite(consumable.Consumable);
                _consumableText.text =
                    UiTextColors.CreateFormatedString(consumable.Count, playerCount);
                // Having exactly the required count is enough; for example, needing 2 with 2 owned
                // passes.
                enoughConsumable = playerCount >= consumable.Count;
            }

            bool notEnough = !enoughConsumable || !enoughResources;

            // The build button's parent is shown only when both resources and consumable suffice;
            // otherwise the find button takes its place.
            _buildButton.gameObject.transform.parent.gameObject.SetActive(!notEnough);
            _findButton.gameObject.SetActive(notEnough);

            if (notEnough)
            {
                // The find button gets the consumable type only when the consumable is short, and
                // None when only resources are short.
                _findButton.Init(enoughConsumable ? InteractionObjectConsumable.None : consumable.Consumable, () =>
                {
                    Close(false);
                });
            }

            // The pack offer appears only when resources are short and the consumable is not,
            // because a pack cannot cover a missing consumable.
            if (!enoughResources && enoughConsumable)
            {
                _shopItem.gameObject.SetActive(true);
                _choosenPack = Managers.PurchaseManager.GetAppropriatePack(resourcesPrice);
                // Init can run many times on the same modal, so the buy handlers are cleared
                // before the purchase helper subscribes again.
                _shopItem.ClearOnBuy();
                _shopItem.OnBuy += _purchaseHelper.OnBuyItem;
                _shopItem.Init(_choosenPack);
            }
            else
            {
                _shopItem.gameObject.SetActive(false);
            }
            
            bool isFarm = _interactionObject.Settings.BuildingType == InteractionObjectType.Farm;
            _farmStatsContainer.gameObject.SetActive(isFarm);

            if (isFarm)
            {
                // For the Farm type the object is cast to FarmObject; any other runtime class
                // would throw InvalidCastException here.
                FarmObject farmObject = (FarmObject) _interactionObject;
                // Only Elixir and Wood set a description; any other resource type leaves the text
                // from the previous Init.
                switch (farmObject.GetSettings().ResourceType)
                {
                    case ResourceType.Elixir:
                        _farmDescription.text = ScriptLocalization.Main.window_repair_farm_description_elixir;
                        break;
                    case ResourceType.Wood:
                        _farmDescription.text = ScriptLocalization.Main.window_repair_farm_description_wood;
                        break;
                }

                _farmPerHour.text = string.Format(ScriptLocalization.Main.window_repair_farm_per_hour, farmObject.GetPerHour());
                _farmMaxCount.text = string.Format(ScriptLocalization.Main.window_repair_farm_max_count, farmObject.GetSettings().MaxResourcesCount);
            }
            
            // Listeners are removed before they are added, so a modal that is shown again still
            // runs each handler once per click.
            _buildButton.onClick.RemoveAllListeners();
            _buildButton.onClick.AddListener(OnBuildButtonClick);
            _closeButton.onClick.RemoveAllListeners();
            _closeButton.onClick.AddListener(OnCancel);
        }

        /// <summary>
        /// Tries the repair. If it fails, shows a modal that names the shortage: the consumable
        /// modal when the consumable count is below the requirement, otherwise the resources modal,
        /// whose retry action calls Build again.
        /// </summary>
        private void OnBuildButtonClick()
        {
            FMODUnity.RuntimeManager.PlayOneShot(ButtonClickEvent);

            // Removing listeners before Build stops a second click from running the repair twice.
            _buildButton.onClick.RemoveAllListeners();

            if (!Build())
            {
                int count =  Player.GetRepairConsumableCount(_interactionObject.Settings.RepairPrice.Consumable.Consumable);
                if (count < _interactionObject.Settings.RepairPrice.Consumable.Count)
                {
                    NotEnoughConsumableModal modal =
                        (NotEnoughConsumableModal) MonoSingleton<PanelsManager>.Instance.GetPanel(ModalPanelType
                            .NotEnoughConsumableModal);
                    modal.Init(_interactionObject.Settings.RepairPrice);
                    MonoSingleton<PanelsManager>.Instance.ShowPanel(modal);
                }
                else
                {
                    NotEnoughResourcesModal modal =
                        (NotEnoughResourcesModal) MonoSingleton<PanelsManager>.Instance.GetPanel(ModalPanelType
                            .NotEnoughResourcesModal);
                    modal.Init(_interactionObject.Settings.RepairPrice.Resources, () =>
                    {
                        Build();
                    });
                    MonoSingleton<PanelsManager>.Instance.ShowPanel(modal);
                }
            }

            // The window is closed after a success and after a failure alike, but only if it is
            // still open.
            if (IsOpened)
            {
                Close();
            }
        }

        /// <summary>
        /// Closes the panel and also drops the shop item's buy handlers.
        /// </summary>
        private void Close()
        {
            Close(true);
            _shopItem.ClearOnBuy();
        }

        /// <summary>
        /// Clears the buy handlers again when the object is disabled by any other path, so a hidden
        /// window cannot react to a purchase.
        /// </summary>
        private void OnDisable()
        {
            _shopItem.ClearOnBuy();
        }

        /// <summary>
        /// Returns false without changing anything here when the player cannot pay the repair
        /// price.
        /// </summary>
        private bool Build()
        {
            if (!Player.TakeResources(_interactionObject.Settings.RepairPrice))
            {
                return false;
            }

            // Build can also be reached from the purchase and shop callbacks, so it disables the
            // button itself.
            _buildButton.onClick.RemoveAllListeners();

            _interactionObject.SetWorking();

            if (_afterBuildCallback != null)
            {
                _afterBuildCallback();
            }

            // Other systems learn of the repair through this message, which carries the object's
            // alias.
            MonoSingleton<EventSystem.MessagingSystem>.Instance.EnqueueMessage(new EventSystem.Messages.AfterInteractionBuildingCompletedMessage(_interactionObject.Settings.Alias));
            return true;
        }

        /// <summary>
        /// Closes this window and opens the shop on the chosen pack's chest type. A purchase there
        /// runs Build; the other callback reopens this window with the same object and callback.
        /// </summary>
        public void GoToShop()
        {
            Close();
            ShopPanel.ShowOnChestPanel(() =>
            {
                Build();
            }, _choosenPack.ChestType, () =>
            {
                Show(_interactionObject, _afterBuildCallback);
            }, null, true);
        }
    }
}
