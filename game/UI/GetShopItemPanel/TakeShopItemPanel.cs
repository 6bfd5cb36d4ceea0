/*
 * Shows the chest reward panel: the matching chest with its FMOD music loop, one content slot per
 * pack item, and resources flying from the chest into those slots. Show builds the state through
 * Init and opens the panel, with the take and ad buttons hidden. OnOpened then starts the fly-in
 * animation and wires the take button. The optional ad button can double every item count once.
 * Taking (button or Escape) flies resource items out of their slots and closes 0.3 s later. The
 * chest music then fades out, or for Daily chests is switched to its map state, two seconds after
 * that.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using FMODUnity;
using I2.Loc;
using JetBrains.Annotations;
using Welvalin.App.Advertising;
using Welvalin.FlyingResources;
using Welvalin.Managers;
using Welvalin.Map.CookingSlots.UI;
using Welvalin.Purchasing;
using Welvalin.Purchasing.Offers;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Panels;
using Welvalin.Shared.Scripts.Settings;
using Welvalin.Shared.Utils;
using Welvalin.UI.Shop;
using Welvalin.UI.Shop.Enums;
using Shared.Scripts.Panels;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.UI.GetShopItemPanel
{
    public class TakeShopItemPanel : MonoBehaviour
    {
        [SerializeField] private GameObject _root;
        [SerializeField] private Button _takeButton;
        [SerializeField] private AdvButtonSimple _advButton;
        [SerializeField] private ResourcesRewardTemplates _resourcesRewardTemplates;
        [SerializeField] private List<UiRewardedChest> _chests;
        [SerializeField] private TextMeshProUGUI _caption;

        /// <summary>
        /// Pack being shown; BoostReward changes the Count of its items in place.
        /// </summary>
        private ChestPackItemData _itemData;
        /// <summary>
        /// Content slots from the templates, index-aligned with _itemData.Items.
        /// </summary>
        private ShopItemContent[] _currentShopItemContents;
        private Action _onClosePanelCallback;
        /// <summary>
        /// Set on the first take so that a repeated button tap or Escape press during the 0.3 s
        /// close delay cannot spawn the outgoing resources again.
        /// </summary>
        private bool _onTakeButtonClicked;

        /// <summary>
        /// Kept across shows so that a new Show can stop and release the loop started by the
        /// previous one.
        /// </summary>
        private FMOD.Studio.EventInstance _musicEv;

        private bool _needAdvButton;

        private void Init(ChestPackItemData itemData, Action onClosePanelCallback = null, bool needAdvButton = false, string caption = null)
        {
            // Both buttons stay hidden until OnOpened or InitAdvButton sets them up, so nothing
            // can be taken while the panel is still opening.
            _takeButton.gameObject.SetActive(false);
            _advButton.gameObject.SetActive(false);
            _onClosePanelCallback = onClosePanelCallback;
            _needAdvButton = needAdvButton;

            _itemData = itemData;
            // Asks the templates for exactly one slot per pack item, which keeps the index pairing
            // the loops below rely on.
            _currentShopItemContents = _resourcesRewardTemplates.Init(_itemData.Items.Length);
            // A null caption hides the caption object; an empty string would still show it.
            _caption.gameObject.SetActive(caption != null);
            if (caption != null)
                _caption.text = caption;
        }

        private void InitAdvButton()
        {
            // The ad offer needs all three: the caller asked for it, the DoubleChestReward
            // placement is enabled for the episode, and its video limit is not yet reached.
            // Otherwise the button stays as Init left it, inactive.
            var needShow = _needAdvButton && Game.AdvertisingManager.IsPlacementEnabledOnEpisode(EpisodeAdvPlacement.DoubleChestReward) && !Game.AdvertisingManager.IsVideoAdvLimitExceededOnEpisode(EpisodeAdvPlacement.DoubleChestReward);

            if (!needShow)
                return;
            
            // A watched video runs BoostReward; a failed one switches the button to its
            // not-available state instead of hiding it.
            _advButton.Init(() => Game.AdvertisingManager.ShowVideoOnEpisode(
                    new AdvCallbacks
                    {
                        OnSuccessShowed = BoostReward,
                        OnFailed = () => _advButton.InitNotAvailable()
                    },
                    EpisodeAdvPlacement.DoubleChestReward),
                ScriptLocalization.Main.modal_end_level_double_bonus);
        }

        /// <summary>
        /// Doubles each item and animates only the added half. With Count 25, Count becomes 50 and
        /// 25 resources fly in, starting the slot counter at 25. Only resource items get the extra
        /// 25 credited through Player.AddResources here; other item types just have Count doubled.
        /// </summary>
        private void BoostReward()
        {
            for (var i = 0; i < _itemData.Items.Length; i++)
            {
                var item = _itemData.Items[i];
                var prevValue = item.Count;
                item.Count *= 2;
                if (item is ResourceContentItem resourceItem)
                    Player.AddResources(resourceItem.ResourceType, prevValue);
                AnimateResource(_currentShopItemContents[i], item, prevValue);
            }

            // Hiding the button limits the boost to once per opening.
            _advButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Resets the slot to show startFrom, then flies Count minus startFrom units from the
        /// matching chest to the slot. content.Changed is the per-arrival callback. If no chest
        /// matches the pack's ChestType, or the item is neither Resource nor Spell, the slot just
        /// keeps showing startFrom.
        /// </summary>
        private void AnimateResource(ShopItemContent content, PackContentItem item, int startFrom = 0)
        {
            content.Init(item);
            content.SetCurrentValue(startFrom);

            var target = _chests.FirstOrDefault(x => x.ChestType == _itemData.ChestType);

            if (target == null)
                return;
            
            var animationTarget = target.GetComponent<RectTransform>();

            switch (item.Type)
            {
                case PackItemType.Resource:

                    var resourceItem = (ResourceContentItem) item;
                    MonoSingleton<FlyingResourcesManager>.Instance.Spawn(item.Count - startFrom, resourceItem.ResourceType, animationTarget, content.RectTransform, content.Changed);

                    break;

                case PackItemType.Spell:

                    var spellItem = (SpellContentItem) item;
                    MonoSingleton<FlyingResourcesManager>.Instance.Spawn(item.Count - startFrom, spellItem.SpellCategory, animationTarget, content.RectTransform, content.Changed);

                    break;
            }
        }

        private void StartResourcesAnimation()
        {
            for (var i = 0; i < _itemData.Items.Length; i++) 
                AnimateResource(_currentShopItemContents[i], _itemData.Items[i]);
        }

        public void OnOpened()
        {
            // Activates the slots before the fly-in starts so the counters are visible when the
            // first resources arrive.
            ResourcesRewardTemplates.UpdateState(true, _currentShopItemContents);
            StartResourcesAnimation();
            // Reset on every opening, since the flag stays true after the previous take.
            _onTakeButtonClicked = false;
            _takeButton.gameObject.SetActive(true);
            _takeButton.onClick.RemoveAllListeners();
            _takeButton.onClick.AddListener(() =>
            {      
                RuntimeManager.PlayOneShot("event:/UI/button_press");
                OnTakeButtonClick();
            });
            
            if (_needAdvButton)
                InitAdvButton();
        }

        private void OnTakeButtonClick()
        {
            if (_onTakeButtonClicked)
                return;

            _onTakeButtonClicked = true;

            // Only resource items fly out of the slots, using the overload without a target or
            // callback; spell items are skipped here.
            for (var i = 0; i < _itemData.Items.Length; i++)
            {
                if (_itemData.Items[i].Type != PackItemType.Resource)
                    continue;

                MonoSingleton<FlyingResourcesManager>.Instance.Spawn(_itemData.Items[i].Count, ((ResourceContentItem)_itemData.Items[i]).ResourceType,
                    _currentShopItemContents[i].RectTransform);
            }

            _takeButton.gameObject.SetActive(false);
            _advButton.gameObject.SetActive(false);

            // The short delay lets the outgoing resources start before the panel begins closing.
            CoroutineManager.RunWithDelay(Close, 0.3f);
        }

        public void Show(PriceItem[] priceItems, Action onClosePanelCallback = null, bool needAdvButton = false, string caption = null)
        {
            // Ignores a new PriceItem reward while the panel is already showing; the
            // ChestPackItemData overload has no such guard.
            if (_root.activeInHierarchy)
                return;

            // Loose price items are always presented as a Daily chest, which also decides the
            // music handling in ClosePanel.
            var itemData = new ChestPackItemData(ChestType.Daily,  priceItems);

            
            Init(itemData, onClosePanelCallback, needAdvButton, caption);
            Show();
        }

        public void Show(ChestPackItemData itemData, Action onClosePanelCallback = null, bool needAdvButton = false)
        {
            Init(itemData, onClosePanelCallback, needAdvButton);
            Show();
        }

        private void Show()
        {
            _root.SetActive(true);
            // Only the chest whose type matches the pack is shown, and only it starts a music loop
            // from its SoundEvent.
            for (int i=0; i< _chests.Count; i++)
            {
                if (_chests[i].ChestType != _itemData.ChestType)
                    _chests[i].Show(false);
                else
                {
                    _chests[i].Show(true);
                    if (_musicEv.isValid())
                    {
                        // The previous loop is faded out and released before the reference is
                        // overwritten, so at most one chest loop is held by this panel.
                        _musicEv.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                        _musicEv.release();
                    }
                    _musicEv = RuntimeManager.CreateInstance(_chests[i].SoundEvent);
                    _musicEv.start();
                }
            }
            
            MonoSingleton<PanelsManager>.Instance.OnOverscreenOpen(this);
        }

        /// <summary>
        /// Runs two seconds after Close. A Daily chest's loop keeps playing with the "OnMap"
        /// parameter set to 1; any other chest's loop fades out. Only then is the overscreen close
        /// reported to PanelsManager.
        /// </summary>
        private IEnumerator ClosePanel()
        {
            yield return new WaitForSeconds(2f);
            if (_musicEv.isValid())
            {
                if (_itemData.ChestType == ChestType.Daily)
                    _musicEv.setParameterValue("OnMap",1);
                else
                    _musicEv.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            }
            
            MonoSingleton<PanelsManager>.Instance.OnOverscreenClose(this);
        }

        private void Close()
        {
            // The caller's close callback below runs right away, before this two-second wait and
            // before the chest's own close animation finishes.
            StartCoroutine(ClosePanel());
            _takeButton.gameObject.SetActive(false);
            ResourcesRewardTemplates.UpdateState(false, _currentShopItemContents);

            for (var i = 0; i < _chests.Count; i++)
            {
                if (_chests[i].ChestType != _itemData.ChestType)
                    continue;
                
                // The root is deactivated only when the chest's close animation reports
                // completion.
                _chests[i].Close(() => _root.SetActive(false));        
            }

            _onClosePanelCallback?.Invoke();
        }

        protected void Update()
        {
            // Escape works as the take button while the panel is visible, and goes through the
            // same repeat guard.
            if (Input.GetKeyDown(KeyCode.Escape) && _root.activeInHierarchy)
                OnTakeButtonClick();
        }
    }
}
