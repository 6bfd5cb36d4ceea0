/*
 * Fills one shop card with an amount label, an item sprite, a price and a buy button whose click
 * runs a callback supplied by the owning content panel. The public Initialize overloads differ
 * mainly in which sprite goes into the item image. Three of them share the private overload, which
 * shows a resource price with its icon. The string-price overload instead shows a plain text
 * price, hides the price icon and resizes the price label.
 */
using I2.Loc;
using Welvalin.Balls.Enums;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Scripts.Settings;
using Welvalin.Shared.Utils;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.UI.Shop
{
    public class ShopResourceItem : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _valueText;

        [SerializeField]
        private TextMeshProUGUI _priceText;

        [SerializeField]
        private Image _resourceImage;

        [SerializeField]
        private Image _priceImage;

        [SerializeField]
        private Button _buyButton;

        /// <summary>
        /// Cached in Awake so owners can pass the card's RectTransform as the origin of fly-out
        /// effects when the card is tapped.
        /// </summary>
        public RectTransform Transform { get; private set; }

        private void Awake()
        {
            Transform = GetComponent<RectTransform>();
        }

        public void Initialize(int value, ResourceType resourceType, int sizeIndex, PriceItem price, Action onClick)
        {
            Initialize(value, price, onClick);

            _resourceImage.sprite = MonoSingleton<SpriteManager>.Instance.LoadShopSprite(resourceType, sizeIndex);
        }

        public void Initialize(int value, SpellCategory spellCategory, PriceItem price, Action onClick)
        {
            Initialize(value, price, onClick);

            _resourceImage.sprite = MonoSingleton<SpriteManager>.Instance.LoadSprite(spellCategory);
        }

        public void Initialize(int value, ResourceType resourceType, int sizeIndex, string priceReal, Action onClick)
        {
            // Existing listeners are cleared first, so re-initializing the same card replaces its
            // purchase action instead of stacking a second one.
            _buyButton.onClick.RemoveAllListeners();
            _buyButton.onClick.AddListener(() => { onClick.Invoke(); });

            _valueText.text = value.ToString();
            _priceText.text = priceReal;
            var priceTextRect = _priceText.GetComponent<RectTransform>();
            // Sets the left offset to the negated right offset so the label gets equal insets on
            // both sides while the price icon is hidden; for example an offsetMax.x of -40 gives
            // an offsetMin.x of 40.
            priceTextRect.offsetMin = new Vector2(-priceTextRect.offsetMax.x, priceTextRect.offsetMin.y);
            _priceImage.gameObject.SetActive(false);
            _resourceImage.sprite = MonoSingleton<SpriteManager>.Instance.LoadShopSprite(resourceType, sizeIndex);
        }

        public void Initialize(int value, BallCategory ballCategory, PriceItem price, Action onClick)
        {
            Initialize(value, price, onClick);

            _resourceImage.sprite = MonoSingleton<SpriteManager>.Instance.LoadBallSprite(ballCategory);
        }

        private void Initialize(int value, PriceItem price, Action onClick)
        {
            _valueText.text = value.ToString();
            _priceText.text = price.Count.ToString();
            _priceImage.sprite = MonoSingleton<SpriteManager>.Instance.LoadSprite(price.Resource);

            _buyButton.onClick.RemoveAllListeners();
            _buyButton.onClick.AddListener(() => { onClick.Invoke(); });
        }
    }
}
