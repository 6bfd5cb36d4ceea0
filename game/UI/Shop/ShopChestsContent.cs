/*
 * Builds the chests page of the shop from the purchasable packs that are not offers, using one
 * pooled ShopItem per pack, and scrolls the list so an expanded chest comes into view.
 * PrepareConfigs stores the purchase callbacks and the chest type to expand, and it must run
 * before Initialize, which reads that type while building. The build runs once per opening:
 * _isInitialized blocks repeats until OnClose returns the items to the pool. Expanding an item
 * starts a coroutine that moves the scroll view toward it, collapsing stops it, and only one such
 * coroutine runs at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Welvalin.Purchasing;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.UI.Shop.Enums;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.UI.Shop
{
    public class ShopChestsContent : ShopBaseContent
    {
        public override ShopPanel.ContentType Type => ShopPanel.ContentType.Chests;
        [SerializeField] private ShopItem _prefab = null;
        [SerializeField] private RectTransform _container = null;
        [SerializeField] private ScrollRect _scrollRect = null;
        [SerializeField] private float _speed;
        [SerializeField] private float _maxTime;
        [SerializeField] private RectTransform _targetRect = null;
        [SerializeField] private Transform _loadingTransform = null;
        [SerializeField] private Transform _noInternetConnectionTransform = null;
        [SerializeField] private Transform _initErrorTransform = null;
        [SerializeField] private PurchaseHelper _purchaseHelper;

        /// <summary>
        /// Pool of deactivated items returned by ClearItems; Initialize takes from it before
        /// instantiating new ones.
        /// </summary>
        private readonly Queue<ShopItem> _queue = new Queue<ShopItem>();

        private ShopItem[] _shopItems;
        private Coroutine _coroutine;
        /// <summary>
        /// Index in _shopItems of the chest expanded during Initialize; PrepareConfigs sets it to
        /// -1, and it stays there when no pack matches.
        /// </summary>
        private int _chestIndexToExpandWhenOpen;
        private ChestType _chestTypeToExpandWhenOpen;
        private bool _isInitialized = false;

        public void Show(bool fromLeft, Action closeWindowCallback, Action onBuyOkCallback = null,
            ChestType selectedChestType = ChestType.None,
            Action onCancel = null, bool allowChangeContent = false)
        {
            // Unless the caller allows keeping the current choice, every pack's selected option is
            // reset to the first one.
            if (!allowChangeContent)
            {
                foreach (var packItem in PurchaseManager.PackItems)
                {
                    packItem.SelectedIndex = 0;
                }
            }

            PrepareConfigs(closeWindowCallback, onBuyOkCallback, selectedChestType);

            // Calls the override below, which runs the base slide-in and then Initialize.
            Show(fromLeft);
        }

        public void PrepareConfigs(Action closeWindowCallback, Action onBuyOkCallback = null,
            ChestType selectedChestType = ChestType.None)
        {
            _noInternetConnectionTransform.gameObject.SetActive(false);
            _initErrorTransform.gameObject.SetActive(false);

            _purchaseHelper.Init(onBuyOkCallback, closeWindowCallback);

            _chestIndexToExpandWhenOpen = -1;
            _chestTypeToExpandWhenOpen = selectedChestType;
        }

        public void Initialize()
        {
            if (_isInitialized) return;
            
            ClearItems();

            // Both packs and an initialized purchasing service are needed. Otherwise the init
            // error view is shown, yet the page is still marked initialized, so it stays in that
            // state until OnClose.
            if (PurchaseManager.PackItems.Length > 0 && PurchaseManager.IsPurchasingInitialized())
            {
                var shopPositionDatas = PurchaseManager.PackItems.Where(x => !x.IsOffer).ToArray();

                _shopItems = new ShopItem[shopPositionDatas.Length];

                for (int i = 0; i < _shopItems.Length; i++)
                {
                    _shopItems[i] = _queue.Count > 0 ? _queue.Dequeue() : Instantiate(_prefab);
                    _shopItems[i].gameObject.SetActive(true);
                    _shopItems[i].RectTransform.SetParent(_container);
                    _shopItems[i].RectTransform.localScale = Vector3.one;
                    _shopItems[i].RectTransform.localPosition = Vector3.zero;
                    _shopItems[i].OnOpen += OnShopItemOpened;
                    _shopItems[i].OnClose += OnShopItemClosed;
                    // ClearOnBuy drops any earlier buy subscribers, so the purchase helper is
                    // subscribed exactly once per build; OnOpen and OnClose are unsubscribed in
                    // ClearItems instead.
                    _shopItems[i].ClearOnBuy();
                    _shopItems[i].OnBuy += _purchaseHelper.OnBuyItem;
                    _shopItems[i].Init(shopPositionDatas[i]);

                    // Each pack whose chest type matches is expanded, and with several matches the
                    // index keeps the last one. Expanding fires OnOpen, which starts the scroll
                    // coroutine.
                    if (shopPositionDatas[i].ChestType == _chestTypeToExpandWhenOpen)
                    {
                        _chestIndexToExpandWhenOpen = i;
                        _shopItems[_chestIndexToExpandWhenOpen].OnExpand();
                    }
                }

                OnOpened();
            }
            else
            {
                _initErrorTransform.gameObject.SetActive(true);
            }

            _isInitialized = true;
        }

        public override void Show(bool fromLeft)
        {
            base.Show(fromLeft);
            
            Initialize();
        }

        public void OnClose()
        {
            ClearItems();

            _isInitialized = false;
        }

        private void ClearItems()
        {
            // Nothing to return when no items were built, as after an init error.
            if (_shopItems == null) return;

            foreach (var shopItem in _shopItems)
            {
                // Items are reparented under this page before being queued, so pooled items leave
                // the scrolled container.
                shopItem.RectTransform.SetParent(transform);
                shopItem.gameObject.SetActive(false);
                shopItem.OnOpen -= OnShopItemOpened;
                shopItem.OnClose -= OnShopItemClosed;
                shopItem.ClearOnBuy();
                _queue.Enqueue(shopItem);
            }

            _shopItems = null;
        }

        private void OnShopItemOpened(ShopItem shopItem)
        {
            // Only one scroll coroutine runs; a new expand replaces the one in progress.
            if (_coroutine != null)
            {
                StopCoroutine(_coroutine);
                _coroutine = null;
            }

            _coroutine = StartCoroutine(UpdatePosition(shopItem));
        }

        private void OnShopItemClosed(ShopItem shopItem)
        {
            if (_coroutine == null) return;

            StopCoroutine(_coroutine);
            _coroutine = null;
        }

        private void OnOpened()
        {
            if (_shopItems != null && _shopItems.Length > 0)
            {
                // Normalized position 1 is the top of the list. Example: expanded index 2 of 5
                // items gives 1 - 2 / 4 = 0.5, tweened over half a second. Max(1, ...) avoids
                // dividing by zero when there is a single item.
                _scrollRect.DOVerticalNormalizedPos(
                    1f - _chestIndexToExpandWhenOpen / (float)Mathf.Max(1, _shopItems.Length - 1), .5f).SetEase(Ease.OutExpo);
            }
        }

        private IEnumerator UpdatePosition(ShopItem shopItem)
        {
            // Waits until the end of the frame before reading positions, so layout changes made to
            // the expanded item this frame are taken into account.
            yield return new WaitForEndOfFrame();

            // The first item is brought in by moving the normalized position toward the top at
            // _speed per second, stopping at the top or after _maxTime seconds.
            if (shopItem == _shopItems[0])
            {
                var time = 0f;

                while (_scrollRect.verticalNormalizedPosition < 1f && time < _maxTime)
                {
                    time += Time.deltaTime;
                    _scrollRect.verticalNormalizedPosition =
                        Mathf.MoveTowards(_scrollRect.verticalNormalizedPosition, 1, _speed * Time.deltaTime);
                    yield return 0;
                }
            }
            else
            {
                // Other items are moved by setting the scroll velocity in proportion to the
                // vertical gap between the target rect and the item's anchor, re-measured each
                // frame. Example: a gap of 200 and _speed 5 give velocity 1000. The velocity falls
                // as the gap shrinks, and the loop ends when the gap is at most 0.001 or after
                // _maxTime.
                var distance = _targetRect.position.y - shopItem.AnchorRectTransform.position.y;

                var time = 0f;

                while (Math.Abs(distance) > 0.001f && time < _maxTime)
                {
                    time += Time.deltaTime;
                    _scrollRect.velocity = new Vector2(0, distance * _speed);
                    {
                        distance = _targetRect.position.y - shopItem.AnchorRectTransform.position.y;
                    }
                    yield return 0;
                }
            }

            // Clearing the handle lets OnShopItemClosed skip stopping a finished coroutine.
            _coroutine = null;
        }
    }
}
