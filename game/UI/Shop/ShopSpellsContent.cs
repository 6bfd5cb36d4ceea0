/*
 * Builds the spells tab of the shop: cards for each unlocked spell category's offers, plus
 * fire-ball buff offers once the player has opened that buff. It also charges the player when a
 * card is tapped. Building runs on every Show but is incremental: per-category and per-section
 * flags record what already has cards, so sections locked earlier are added later without
 * duplicating existing cards. Nothing is built while spell offer data is missing or purchasing is
 * not initialized. A successful payment grants spell charges or fire balls; a failed one runs the
 * not-enough callback.
 */
using Welvalin.Balls.Enums;
using Welvalin.FlyingResources;
using Welvalin.Purchasing;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Settings;
using Welvalin.Shared.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;
using static Welvalin.Purchasing.ResourcesShopPanelData;
using static Welvalin.Purchasing.SpellsShopPanelData;

namespace Welvalin.UI.Shop
{
    public class ShopSpellsContent : ShopBaseContent
    {
        [SerializeField]
        private ShopResourceItem _prefabToClone;

        [SerializeField]
        private RectTransform _parentForCards;

        private bool _isSpellInitialized;
        private bool _isBuffInitialized;

        /// <summary>
        /// Records which spell categories already have cards, so a later pass skips them.
        /// </summary>
        private Dictionary<SpellCategory, bool> _spellsInitialized = new Dictionary<SpellCategory, bool>();

        public override ShopPanel.ContentType Type => ShopPanel.ContentType.Spells;

        public void Show(bool fromLeft, Action closeWindowCallback, Action onNotEnoughCoins)
        {
            base.Show(fromLeft);

            Initialize(onNotEnoughCoins);
        }

        private void OnSpellTap(Action onNotEnoughCoins, int count, SpellCategory spellCategory, PriceItem price, RectTransform flyFrom)
        {
            if (Player.TakeResources(price))
            {
                Player.IncreaseSpell(spellCategory, count);
            }
            else
            {
                onNotEnoughCoins?.Invoke();
            }
        }

        private void OnBuffTap(Action onNotEnoughCoins, int count, BallCategory buffCategory, PriceItem price, RectTransform flyFrom)
        {
            if (Player.TakeResources(price))
            {
                // Bought fire balls are credited with the Buy increase type.
                Player.IncreaseBallCount(buffCategory, Level.Balls.Scripts.BonusIncreaseType.Buy, count);
            }
            else
            {
                onNotEnoughCoins?.Invoke();
            }
        }

        private void Initialize(Action onNotEnoughResources)
        {
            if (_isSpellInitialized && _isBuffInitialized)
                return;

            if (PurchaseManager.SpellsItems == null || !PurchaseManager.IsPurchasingInitialized())
                return;

            if (!_isSpellInitialized) //spells
            {
                // Assumed complete up front and reset to false by any still-locked category, so
                // the spell pass runs again on the next Show. For example, with categories A, B
                // and C and B locked, A and C get cards now, and a later pass after B unlocks adds
                // only B's cards.
                _isSpellInitialized = true;

                foreach (SpellCategory spellCategory in EnumUtils.GetValues<SpellCategory>())
                {
                    _spellsInitialized.TryGetValue(spellCategory, out var isInit);

                    if (isInit)
                        continue;

                    if (!MapManager.IsSpellUnlocked(spellCategory))
                    {
                        _isSpellInitialized = false;
                        continue;
                    }

                    SpellItemData[] shopPositionsData = PurchaseManager.SpellsItems.GetSpellData(spellCategory);

                    // A category without offer data gets no cards and is not marked in the
                    // dictionary.
                    if (shopPositionsData == null)
                        continue;

                    for (var i = 0; i < shopPositionsData.Length; i++)
                    {
                        SpellItemData shopPositionData = shopPositionsData[i];

                        ShopResourceItem card = Instantiate(_prefabToClone, _parentForCards);
                        var capturedSpellCategory = spellCategory;
                        card.Initialize(shopPositionData.Count, spellCategory, shopPositionData.Price,
                            () => OnSpellTap(onNotEnoughResources, shopPositionData.Count, capturedSpellCategory, shopPositionData.Price, card.Transform)
                        );
                    }

                    _spellsInitialized[spellCategory] = true;
                }
            }

            // Buff cards are created once, and only after the fire buff is open; until then each
            // Show checks again.
            if (!_isBuffInitialized && Player.IsFireBuffOpened()) //bufs
            {
                foreach (SpellItemData shopPositionData in PurchaseManager.SpellsItems.FireBuff)
                {
                    ShopResourceItem card = Instantiate(_prefabToClone, _parentForCards);
                    var capturedSpellItemData = shopPositionData;
                    card.Initialize(shopPositionData.Count, BallCategory.Fire, shopPositionData.Price,
                        () => OnBuffTap(onNotEnoughResources, capturedSpellItemData.Count, BallCategory.Fire, capturedSpellItemData.Price, card.Transform)
                    );
                }

                _isBuffInitialized = true;
            }
        }
    }
}
