/*
 * Serves as a lookup of sprites that are assigned in the Unity inspector, reached through the
 * MonoSingleton base. Each small serializable class pairs a sprite with one key: a resource type,
 * a spell or ball category, a consumable, a chest type, a name, or a resource type plus a size
 * index. Each Load method scans the matching array from the start and returns the first entry
 * whose key matches. Methods built on First throw when nothing matches, while the FirstOrDefault
 * ones return null; the quest lookup falls back to the first quest sprite instead.
 */
using System;
using System.Linq;
using Welvalin.UI.Shop.Enums;
using UnityEngine;
using Welvalin.Balls.Enums;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Quests;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Utils;

namespace Welvalin.Shared.Scripts.Managers
{
    public class SpriteManager : MonoSingleton<SpriteManager>
    {
        /// <summary>
        /// Keyed by the string that a quest reports from GetQuestSpriteName.
        /// </summary>
        [Serializable]
        class QuestSprite
        {
            public Sprite Sprite;
            public string SpriteName = string.Empty;
        }

        [Serializable]
        class ResourcesTypeSprite
        {
            public Sprite Sprite;
            public ResourceType ResourceType = ResourceType.None;
        }

        [Serializable]
        class SpellSprite
        {
            public Sprite Sprite;
            public SpellCategory SpellCategory = SpellCategory.None;
        }

        [Serializable]
        class BallCategorySprite
        {
            public Sprite Sprite;
            public BallCategory BallCategory = BallCategory.None;
        }

        [Serializable]
        class ConsumableOutlinedSprite
        {
            public InteractionObjectConsumable Consumable;
            public Sprite Sprite;
        }

        [Serializable]
        class NamedSprite
        {
            public Sprite Sprite;
            public string Name = string.Empty;
        }

        /// <summary>
        /// Holds two sizes for one chest type; LoadSprite(ChestType, bool) picks which of the two
        /// fields to return.
        /// </summary>
        [Serializable]
        class ChestSprite
        {
            public Sprite SmallSprite;
            public Sprite BigSprite;
            public ChestType Type = ChestType.None;
        }

        /// <summary>
        /// Keyed by resource type and SizeIndex together, so one resource type can have several
        /// sprites, one per size index.
        /// </summary>
        [Serializable]
        class ShopResourceSprite
        {
            public ResourceType Type = ResourceType.Wood;
            public int SizeIndex;
            public Sprite Sprite;
        }

        [SerializeField] private QuestSprite[] _questSprites;
        [SerializeField] private ResourcesTypeSprite[] _resourceTypeSprites;
        [SerializeField] private SpellSprite[] _spellSprites;
        [SerializeField] private ConsumableOutlinedSprite[] _consumableOutlinedSprites;
        [SerializeField] private NamedSprite[] _namedSprites;
        [SerializeField] private BallCategorySprite[] _ballSprites;
        [SerializeField] private ChestSprite[] _chestSprites;
        [SerializeField] private ShopResourceSprite[] _shopResourceSprite;

        public Sprite LoadSprite(ResourceType type)
        {
            // Throws InvalidOperationException if no entry has this type; with duplicate types the
            // earliest array entry wins.
            return _resourceTypeSprites.First(s => s.ResourceType == type).Sprite;
        }

        public Sprite LoadShopSprite(ResourceType type, int sizeIndex)
        {
            // An unassigned array gives null rather than an exception, as does a missing type and
            // size pair.
            if (_shopResourceSprite == null) return null;
            var sprite = _shopResourceSprite.FirstOrDefault(s => s.Type == type && s.SizeIndex == sizeIndex);
            return sprite == null ? null : sprite.Sprite;
        }

        public Sprite LoadSprite(Quest quest)
        {
            var questSprite = _questSprites.FirstOrDefault(i => i.SpriteName == quest.GetQuestSpriteName());
            // A quest with no matching name gets the first quest sprite, so entry 0 acts as the
            // default and the array must not be empty.
            return questSprite == null ? _questSprites.First().Sprite : questSprite.Sprite;
        }

        public Sprite LoadSprite(SpellCategory spellCategory)
        {
            return _spellSprites.First(s => s.SpellCategory == spellCategory).Sprite;
        }

        public Sprite LoadBallSprite(BallCategory ballCategory)
        {
            return _ballSprites.First(s => s.BallCategory == ballCategory).Sprite;
        }

        public Sprite LoadSprite(InteractionObjectConsumable consumable)
        {
            var sprite = _consumableOutlinedSprites.FirstOrDefault(s => s.Consumable == consumable);
            // A consumable with no entry returns null, so callers must handle a missing outline
            // sprite.
            return sprite == null ? null : sprite.Sprite;
        }

        public Sprite LoadSprite(string spriteName)
        {
            // Matching uses exact, case-sensitive string equality, and a missing name throws.
            return _namedSprites.First(s => s.Name == spriteName).Sprite;
        }

        public Sprite LoadSprite(ChestType chestType, bool loadSmallSprite)
        {
            // Both branches look up the same chest type and differ only in which of its two
            // sprites they return.
            return loadSmallSprite ? _chestSprites.First(s => s.Type == chestType).SmallSprite :
                _chestSprites.First(s => s.Type == chestType).BigSprite;
        }
    }
}
