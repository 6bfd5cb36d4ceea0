/*
 * Modal panel that shows a chest's rewards before the player claims them. Open either shows this
 * modal, filled in by Init, or goes straight to the full-screen reward when no intermediate window
 * is wanted. Init lays out one reward template per price item, sets the description and close
 * button, and then InitButtons offers a video-ad button for Adv chests or a claim button for all
 * other types. Both buttons end in the same action. It shows the full-screen reward on the single
 * TakeShopItemPanel, whose completion callback runs onSuccess, and then closes this modal.
 */
using System;
using FMODUnity;
using I2.Loc;
using Welvalin.App.Advertising;
using Welvalin.Map.CookingSlots.UI;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Models;
using Welvalin.Purchasing;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Panels;
using Welvalin.Shared.Scripts.Settings;
using Welvalin.Shared.Utils;
using UnityEngine;
using UnityEngine.UI;
using Welvalin.UI.GetShopItemPanel;
using Welvalin.UI.Shop;
using Welvalin.UI.Shop.Enums;
using Shared.Scripts.Panels;
using TMPro;

namespace Welvalin.UI
{
    public class ChestPopup : ModalPanel
    {
        [SerializeField] private Button _closeButton;
        [SerializeField] private AdvButtonSimple _advButton;
        [SerializeField] private TextMeshProUGUI _descriptionText;
        [SerializeField] private Button _claimChestButton;
        [SerializeField] private ResourcesRewardTemplates _resourcesRewardTemplates;

        private ShopItemContent[] _shopItemContents;

        public static void Open(PriceItem[] priceItems, string description, Action onSuccess, BaseChestObject chest,
            bool needintermadiateWindow = true)
        {
            if (needintermadiateWindow)
            {
                ChestPopup panel = (ChestPopup)PanelsManager.Instance.GetPanel(ModalPanelType.Chest);
                panel.Init(priceItems, description, onSuccess, chest);
                PanelsManager.Instance.ShowPanel(panel);
            }
            else
            {
                ShowFullScreenChestReward(priceItems, onSuccess, chest.ChestType);
            }
        }

        private static void ShowFullScreenChestReward(PriceItem[] priceItems, Action onSuccess,
            ChestBonusType chestType)
        {
            // Only daily chests get a localized description; every other type passes null.
            string description = chestType == ChestBonusType.Daily ? ScriptLocalization.Main.modal_chest_daily_desc : null;
            var getShopItemPanels = FindObjectsOfType<TakeShopItemPanel>();
            // Logging the error does not stop the method; the first panel found is used.
            if (getShopItemPanels.Length == 0 || getShopItemPanels.Length > 1)
            {
                Debug.LogError("TakeShopItemPanel must be ONE.");
            }

            // Reward particles play for every chest type except Adv.
            var startParticles = chestType != ChestBonusType.Adv;

            getShopItemPanels[0].Show(priceItems, () => { onSuccess?.Invoke(); }, startParticles, description);
        }

        private void InitButtons(PriceItem[] priceItems, Action onSuccess, BaseChestObject chest)
        {
            // The full-screen reward is shown first and the modal is closed afterwards.
            Action closeAndPerform = () =>
            {
                ShowFullScreenChestReward(priceItems, onSuccess, chest.ChestType);
                Close(true);
            };

            // Passed as a callback so the buttons can be rebuilt with the same arguments.
            void ShowChestPopup() { InitButtons(priceItems, onSuccess, chest); }

            if (chest.ChestType == ChestBonusType.Adv)
            {
                _claimChestButton.gameObject.SetActive(false);
                _advButton.gameObject.SetActive(true);

                // When the chest is ready, pressing the ad button plays a video. Success claims
                // the chest, while failure switches the button to its not-available look.
                // Otherwise the button shows the seconds left until the chest is ready.
                if (chest.IsReadyToOpen())
                {
                    _advButton.Init(() =>
                    {
                        var callbacks = new AdvCallbacks
                        {
                            OnSuccessShowed = closeAndPerform,
                            OnFailed = () =>
                            {
                                _advButton.InitNotAvailable();
                            },
                        };

                        Game.AdvertisingManager.ShowVideoOnEpisode(callbacks, EpisodeAdvPlacement.AdvChest);
                    });
                }
                else
                {
                    _advButton.InitLimitExceeded(chest.SecondsToChestReady, ShowChestPopup);
                }
            }
            else
            {
                _advButton.gameObject.SetActive(false);
                _claimChestButton.gameObject.SetActive(true);

                // Listeners are cleared first so that reusing the panel does not stack claim
                // handlers from earlier chests.
                _claimChestButton.onClick.RemoveAllListeners();
                _claimChestButton.onClick.AddListener(() =>
                {
                    closeAndPerform();
                });
            }
        }

        public void Init(PriceItem[] priceItems, string description, Action onSuccess, BaseChestObject chest)
        {
            _shopItemContents = _resourcesRewardTemplates.Init(priceItems.Length);

            // The adapter is always built with ChestType.Daily. The loop pairs the i-th template
            // with the adapter's i-th item, matching the template count requested from
            // priceItems.Length.
            var adapter = new ChestPackItemData(ChestType.Daily, priceItems);
            for (int i = 0; i < priceItems.Length; i++)
            {
                _shopItemContents[i].Init(adapter.Items[i]);
            }

            _descriptionText.text = description;

            _closeButton.onClick.RemoveAllListeners();
            // Closing through this button plays the click sound and never invokes onSuccess.
            _closeButton.onClick.AddListener(() =>
            {
                RuntimeManager.PlayOneShot(ButtonClickEvent);
                Close(true);
            });

            InitButtons(priceItems, onSuccess, chest);

            ResourcesRewardTemplates.UpdateState(true, _shopItemContents);
        }
    }
}
