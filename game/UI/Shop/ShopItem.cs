/*
 * One chest pack row in the shop list, with a collapsed view and an expanded view. Init binds the
 * pack data, renders it collapsed, and then gates the buy button on the price and an internet
 * check. UpdateView is the single place that picks sprites, view visibility, content slots and the
 * row's preferred size from _packItem and _isExpand, so Init must run before any expand or
 * collapse. Expanding, collapsing and buying raise OnOpen, OnClose and OnBuy for the owning list
 * to handle.
 */
using DG.Tweening;
using I2.Loc;
using Welvalin.App.Advertising.Interfaces;
using Welvalin.App.Server.Managers;
using Welvalin.Purchasing;
using Welvalin.Shared.Library;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Utils;
using Welvalin.UI.Shop.Enums;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.UI.Shop
{
    [RequireComponent(typeof(LayoutElement))]
    public class ShopItem : MonoBehaviour
    {
        [SerializeField] private Image _smallChestImage;
        [SerializeField] private Image _bigChestImage;
        [SerializeField] private GameObject _smallView;
        [SerializeField] private GameObject _largeView;

        [SerializeField] private TextMeshProUGUI _name1;
        [SerializeField] private TextMeshProUGUI _name2;
        [SerializeField] private TextMeshProUGUI _price1;
        [SerializeField] private TextMeshProUGUI _price2;
        [SerializeField] private TextMeshProUGUI _noInternetText;
        [SerializeField] private TextMeshProUGUI _buyText;

        [SerializeField] private Button _buyButton;

        [SerializeField] private ShopItemContent[] _spellContentItems;

        /// <summary>
        /// Preferred sizes are _smallSize when collapsed and, when expanded, _largeSize1, 2 or 3
        /// depending on how many items the pack holds.
        /// </summary>
        [SerializeField] private Vector2 _smallSize;
        [SerializeField] private Vector2 _largeSize1;
        [SerializeField] private Vector2 _largeSize2;
        [SerializeField] private Vector2 _largeSize3;

        [SerializeField] private RectTransform _anchorRectTransform;
        
        [SerializeField] private GameObject _removeAdvIndicator;
        /// <summary>
        /// Extra height added to the expanded row when the remove-ads indicator is shown.
        /// </summary>
        [SerializeField] private float _removeAdvIndicatorAdditionalSpace = 60;
        
        public QAction<ShopItem> OnOpen = new QAction<ShopItem>();
        public QAction<ShopItem> OnClose = new QAction<ShopItem>();
        public QAction<PackItemData> OnBuy = new QAction<PackItemData>();

        private LayoutElement _layoutElement;
        private RectTransform _rectTransform;

        /// <summary>
        /// Localized price from the purchase manager, refreshed by every UpdateView; an empty value
        /// sends the row straight to the no-internet state.
        /// </summary>
        private string _price;
        private ChestPackItemData _packItem;
        private bool _isExpand;

        public RectTransform RectTransform
        {
            // Looked up once on first use and then cached. LayoutElement below works the same way,
            // and RequireComponent keeps that component present.
            get { return _rectTransform ?? (_rectTransform = GetComponent<RectTransform>()); }
        }

        public RectTransform AnchorRectTransform
        {
            get { return _anchorRectTransform; }
        }

        public LayoutElement LayoutElement
        {
            get { return _layoutElement ?? (_layoutElement = GetComponent<LayoutElement>()); }
        }

        /// <summary>
        /// Mirrors the preferred height set in UpdateView, including the remove-ads extra.
        /// </summary>
        public float Height { get; set; }

        public void Init(ChestPackItemData packItem)
        {
            _packItem = packItem;
            _isExpand = false;
            // Rows are reused from a pool, so the expanded state and the rotation are reset here.
            RectTransform.localEulerAngles = Vector3.zero;

            // UpdateView runs first because it fills _price, which the checks below read.
            UpdateView();

            if (_noInternetText != null)
            {
                // An empty price skips the request and shows the no-internet state at once.
                if (string.IsNullOrEmpty(_price))
                {
                    OnInternetCheckFailed();
                }
                else
                {
                    // While the request is pending, the row shows the wait text in place of the
                    // buy label and price.
                    _noInternetText.gameObject.SetActive(true);
                    _buyText.gameObject.SetActive(false);
                    _price1.gameObject.SetActive(false);
                    _noInternetText.text = ScriptLocalization.Main.modal_adv_button_wait;

                    // On success the buy label and price are shown and the button is enabled; on
                    // failure the no-internet text is shown and the button is disabled.
                    MonoSingleton<RequestsManager>.Instance.CheckInternetAccessAndDo(OnInternetCheckSuccess,
                        OnInternetCheckFailed);
                }
            }
        }

        private void OnInternetCheckSuccess()
        {
            _noInternetText.gameObject.SetActive(false);
            _buyText.gameObject.SetActive(true);
            _price1.gameObject.SetActive(true);
            _buyButton.interactable = true;
        }

        private void OnInternetCheckFailed()
        {
            _noInternetText.gameObject.SetActive(true);
            _noInternetText.text = ScriptLocalization.Main.modal_adv_button_no_internet;
            _buyButton.interactable = false;
            _buyText.gameObject.SetActive(false);
            _price1.gameObject.SetActive(false);
        }

        public void ClearOnBuy()
        {
            // Replaces the action with a fresh one, dropping every subscriber at once, so a reused
            // row does not buy through an earlier owner's handler.
            OnBuy = new QAction<PackItemData>();
        }

        public void OnExpand()
        {
            FMODUnity.RuntimeManager.PlayOneShot("event:/UI/button_press");
            _isExpand = true;
            UpdateView();
            OnOpen.Invoke(this);
        }

        public void OnColaps()
        {
            FMODUnity.RuntimeManager.PlayOneShot("event:/UI/button_press");
            _isExpand = false;
            UpdateView();
            OnClose.Invoke(this);
        }

        public void OnBuyButtonClick()
        {
            FMODUnity.RuntimeManager.PlayOneShot("event:/UI/buy");
            OnBuy.Invoke(_packItem);
        }

        private void UpdateView()
        {
            _smallChestImage.sprite = MonoSingleton<SpriteManager>.Instance.LoadSprite(_packItem.ChestType, true);

            if (_bigChestImage != null)
                _bigChestImage.sprite = MonoSingleton<SpriteManager>.Instance.LoadSprite(_packItem.ChestType, false);

            _smallView.SetActive(!_isExpand);

            if (_largeView != null)
                _largeView.SetActive(_isExpand);

            if (_isExpand)
            {
                // The remove-ads indicator is shown only on the PolySdk platform, when every
                // interstitial type is enabled, the player is not paying and the indicator exists.
                var allInterstitialsEnabled = true;
                foreach (var interstitialType in EnumUtils.GetValues<InterstitialType>())
                {
                    if (!AdvertisingManager.IsInterstitialEnabled(interstitialType))
                    {
                        allInterstitialsEnabled = false;
                        break;
                    }
                }
                
                var needToAdd = false;
                if(Config.AdvPlatformType == App.Advertising.AdvertisingPlatformType.PolySdk)
                    needToAdd = allInterstitialsEnabled && _removeAdvIndicator != null && !Shared.Scripts.Game.Player.IsPaying;
                
                if(_removeAdvIndicator != null)
                    _removeAdvIndicator.SetActive(needToAdd);
                
                // Content slots are filled in order up to the number of pack items. Slots beyond
                // that number are hidden, and pack items beyond the slot count are not shown.
                for (var i = 0; i < _spellContentItems.Length; i++)
                {
                    if (_packItem.Items.Length > i)
                    {
                        _spellContentItems[i].gameObject.SetActive(true);
                        _spellContentItems[i].Init(_packItem.Items[i]);
                    }
                    else
                    {
                        _spellContentItems[i].gameObject.SetActive(false);
                    }
                }

                // Size tier by item count: 0 or 1 items use _largeSize1, 2 or 3 use _largeSize2,
                // and 4 or more use _largeSize3. For example, a 5-item pack with the indicator
                // shown gets _largeSize3.y plus _removeAdvIndicatorAdditionalSpace.
                if (_packItem.Items.Length <= 1)
                {
                    LayoutElement.preferredWidth = _largeSize1.x;
                    LayoutElement.preferredHeight = _largeSize1.y;
                    Height = _largeSize1.y;
                }
                else if (_packItem.Items.Length <= 3)
                {
                    LayoutElement.preferredWidth = _largeSize2.x;
                    LayoutElement.preferredHeight = _largeSize2.y;
                    Height = _largeSize2.y;
                }
                else if (_packItem.Items.Length > 3)
                {
                    LayoutElement.preferredWidth = _largeSize3.x;
                    LayoutElement.preferredHeight = _largeSize3.y;
                    Height = _largeSize3.y;
                }

                if (needToAdd)
                {
                    Height += _removeAdvIndicatorAdditionalSpace;
                    LayoutElement.preferredHeight += _removeAdvIndicatorAdditionalSpace;
                }
            }
            else
            {
                LayoutElement.preferredWidth = _smallSize.x;
                LayoutElement.preferredHeight = _smallSize.y;
                Height = _smallSize.y;
            }

            // Name and price are rewritten on every call; the second name and price texts are
            // optional and receive the same values.
            if (_name2 != null)
                _name2.text = ScriptLocalization.Get(_packItem.Name);
            
            _name1.text = ScriptLocalization.Get(_packItem.Name);
            // The price is looked up by the pack's AppleProductId.
            _price = PurchaseManager.GetPriceAsString(_packItem.AppleProductId);
            _price1.text = _price;

            if (_price2 != null)
                _price2.text = _price;
        }
    }
}
