/*
 * Modal shop window with four tabbed pages: resources, coins, chests and spells. The static entry
 * points fetch the panel from the panels manager, call Init with the buy and cancel callbacks,
 * choose the starting page and show the panel. Show hides all pages and opens the starting one
 * through SwitchToPanel, which slides the old page out and the new one in according to the numeric
 * order of ContentType and moves the tab highlight. Closing clears the open page and tab and
 * returns the chest rows to their pool, so the next opening starts fresh.
 */
using System;
using I2.Loc;
using Welvalin.Purchasing;
using Welvalin.Shared.Library;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Scripts.Panels;
using Welvalin.UI.Shop.Enums;
using Shared.Scripts.Panels;
using UnityEngine;
using UnityEngine.Events;
using Welvalin.Shared.Utils;
using static Welvalin.Shared.Scripts.Game;

namespace Welvalin.UI.Shop
{
    public class ShopPanel : ModalPanel
    {
        [SerializeField] private ShopResourceController _resourceController;
        [SerializeField] private ShopChestsContent _chestsContent;
        [SerializeField] private ShopResourcesContent _resourcesContent;
        [SerializeField] private ShopCoinsContent _coinsContent;
        [SerializeField] private ShopSpellsContent _spellsContent;
        [SerializeField] private ShopTab _resourcesButton;
        [SerializeField] private ShopTab _coinsButton;
        [SerializeField] private ShopTab _chestsButton;
        [SerializeField] private ShopTab _spellsButton;
        /// <summary>
        /// The page and tab currently shown; both are null until the first SwitchToPanel after
        /// opening and again after ResetState.
        /// </summary>
        private ShopBaseContent _openedContent;
        private ShopTab _selectedTab;

        /// <summary>
        /// The numeric order sets the slide direction in SwitchToPanel, so reordering these values
        /// changes the animations.
        /// </summary>
        public enum ContentType
        {
            Resources = 0,
            Coins = 1,
            Chests = 2,
            Spells = 3
        }

        /// <summary>
        /// Page opened by Show; the static entry points set it before showing.
        /// </summary>
        private ContentType _startPanel = ContentType.Chests;

        public static void ShowOnChestPanel(Action onBuyOkCallback = null, ChestType selectedChestType = ChestType.None,
             Action onCancel = null, Action<bool> openResultCallback = null, bool allowChangeContent = false)
        {
            // Unless the caller allows keeping the current choice, every pack's selected option
            // goes back to the first one.
            if (!allowChangeContent)
            {
                foreach (var packItem in PurchaseManager.PackItems)
                {
                    packItem.SelectedIndex = 0;
                }
            }
            
           ShopPanel shopPanel = (ShopPanel)MonoSingleton<PanelsManager>.Instance.GetPanel(ModalPanelType.Shop);
           shopPanel.Init(onBuyOkCallback, onCancel, selectedChestType);
           shopPanel._startPanel = ContentType.Chests;
           MonoSingleton<PanelsManager>.Instance.ShowPanel(shopPanel, openResultCallback, true);
        }

        public static void Show(ContentType shopPanel, Action onBuyOkCallback = null, Action onCancel = null, Action<bool> openResultCallback = null)
        {
            ShopPanel panel = (ShopPanel)MonoSingleton<PanelsManager>.Instance.GetPanel(ModalPanelType.Shop);
            panel.Init(onBuyOkCallback, onCancel, ChestType.None);
            panel._startPanel = shopPanel;
            MonoSingleton<PanelsManager>.Instance.ShowPanel(panel, openResultCallback, true);
        }

        public void Init(Action onBuyOkCallback = null, Action onCancel = null,
            ChestType selectedChestType = ChestType.None)
        {
            // The chest and coin pages get their callbacks here; the resources and spells pages
            // get theirs when SwitchToPanel shows them.
            _chestsContent.PrepareConfigs(() => Close(), onBuyOkCallback, selectedChestType);
            _coinsContent.PrepareConfigs(() => Close(), onBuyOkCallback);
            
            OnCancelAction = onCancel;

            _resourcesButton.SetActionOnClick(() => SwitchToPanel(ContentType.Resources));

            _coinsButton.SetActionOnClick(() => SwitchToPanel(ContentType.Coins));

            _chestsButton.SetActionOnClick(() => SwitchToPanel(ContentType.Chests));

            _spellsButton.SetActionOnClick(() => SwitchToPanel(ContentType.Spells));
            
            _resourceController.RefreshView();
            _resourceController.RefreshPointControllers();

            // The spells tab is clickable only when MapManager reports that any spell is unlocked.
            _spellsButton.SetInteractable(MapManager.IsAnySpellUnlocked());
        }

        private void SwitchToPanel(ContentType contentType)
        {
            if (_openedContent != null)
            {
                // Selecting the page that is already open does nothing, so its animation is not
                // replayed.
                if (_openedContent.Type == contentType)
                    return;

                // Example: moving from Coins (1) to Spells (3) calls Hide(true) on the coins page
                // and Show with fromLeft true on the spells page; moving back reverses both.
                _openedContent.Hide((int)contentType > (int)_openedContent.Type);
            }

            if (_selectedTab != null)
                _selectedTab.Deselect();

            // With no page open, as right after Show, the first page opens with fromLeft true.
            bool fromLeft = _openedContent == null || (int)contentType > (int)_openedContent.Type;
            
            switch (contentType)
            {
                case ContentType.Resources:
                    // The second callback switches to the coins page, so this page can send the
                    // player there; the spells page gets the same callback.
                    _resourcesContent.Show(fromLeft, () => Close(), () => SwitchToPanel(ContentType.Coins));
                    _selectedTab = _resourcesButton;
                    _openedContent = _resourcesContent;
                    break;
                case ContentType.Coins:
                    _coinsContent.Show(fromLeft, () => Close());
                    _openedContent = _coinsContent;
                    _selectedTab = _coinsButton;
                    break;
                case ContentType.Chests:
                    // The chests page uses the one-argument Show; its callbacks and selected chest
                    // were set in Init through PrepareConfigs.
                    _chestsContent.Show(fromLeft);
                    _openedContent = _chestsContent;
                    _selectedTab = _chestsButton;
                    break;
                case ContentType.Spells:
                    _spellsContent.Show(fromLeft, () => Close(), () => SwitchToPanel(ContentType.Coins));
                    _openedContent = _spellsContent;
                    _selectedTab = _spellsButton;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(contentType), contentType, null);
            }

            _selectedTab.Select();
        }

        public override void Show(Action<bool> closeCallback)
        {
            // All pages start inactive, so only the page chosen by SwitchToPanel becomes visible.
            _resourcesContent.gameObject.SetActive(false);
            _coinsContent.gameObject.SetActive(false);
            _chestsContent.gameObject.SetActive(false);
            _spellsContent.gameObject.SetActive(false);
            
            base.Show(closeCallback);
            SwitchToPanel(_startPanel);
        }

        public override void Close(bool isSuccessClose = true)
        {
            FMODUnity.RuntimeManager.PlayOneShot(ButtonClickEvent);
            base.Close(isSuccessClose);
            
            // Both Close and OnClose reset state, so it is cleared whichever way the panel shuts.
            ResetState();
        }

        public override void OnClose()
        {
            base.OnClose();
            ResetState();
        }

        private void ResetState()
        {
            _openedContent = null;
            _selectedTab = null;

            // The chest page's OnClose returns its rows to the pool and clears its built flag, so
            // the next opening rebuilds the list.
            if (_chestsContent != null) _chestsContent.OnClose();
        }
    }
}
