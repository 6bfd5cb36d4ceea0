/*
 * A reward layout with a fixed number of resource items. Init fills the items in the order Elixir,
 * Crystal, Wood, Coin for each type above zero and shows the consumable icon unless it is None.
 * Play starts every item's count-up.
 */
using System.Collections.Generic;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.EndLevelPanel
{
    public class RewardTemplate: MonoBehaviour
    {
        [SerializeField] private ResourceItem[] _resourceItems;
        [SerializeField] private GameObject _resourcesGrid;
        [SerializeField] private GameObject _consumableContainer;
        [SerializeField] private Image _consumableImage;
        
        /// <summary>
        /// Display order of the items. Init indexes the dictionary by each of these, so all four
        /// must be keys or the lookup throws.
        /// </summary>
        private readonly ResourceType[] _resourceTypes = new[]
        {
            ResourceType.Elixir,
            ResourceType.Crystal,
            ResourceType.Wood,
            ResourceType.Coin
        };

        /// <summary>
        /// RewardTemplateController uses this to pick the layout whose item count equals the number
        /// of positive resources.
        /// </summary>
        public int ResourcesCount()
        {
            return _resourceItems.Length;
        }

        public void Init(Dictionary<ResourceType, int> collectedResources ,InteractionObjectConsumable consumable)
        {
            gameObject.SetActive(true);
            _resourcesGrid.SetActive(true);
            var resIndex = 0;
            foreach (var type in _resourceTypes)
            {
                if (collectedResources[type] > 0)
                {
                    // resIndex advances only on positive amounts. Elixir 0, Crystal 4, Wood 0,
                    // Coin 2 fills item 0 with Crystal and item 1 with Coin.
                    _resourceItems[resIndex++].Init(type, collectedResources[type]);
                }
            }

            _consumableContainer.SetActive(consumable != InteractionObjectConsumable.None);

            if (consumable != InteractionObjectConsumable.None)
            {
                _consumableImage.sprite = MonoSingleton<SpriteManager>.Instance.LoadSprite(consumable);
            }
        }

        public void Play()
        {
            for (int i = 0; i < _resourceItems.Length; i++)
            {
                _resourceItems[i].Play();
            }
        }
    }
}
