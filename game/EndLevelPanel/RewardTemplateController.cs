/*
 * Picks the layout whose item count equals the number of resources above zero, initialises it and
 * hides the rest. PlayAnimation plays only that chosen layout.
 */
using System.Collections.Generic;
using System.Linq;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Shared.Scripts.Enums;
using UnityEngine;

namespace Welvalin.EndLevelPanel
{
    public class RewardTemplateController: MonoBehaviour
    {
        [SerializeField] private RewardTemplate[] _rewardTemplates;
        private RewardTemplate _activeRewardTemplate;
        
        public void Init(Dictionary<ResourceType, int> collectedResources, InteractionObjectConsumable consumable)
        {
            // Example: {Elixir 5, Wood 3, Coin 0} gives 2, so only a two-item template stays
            // active. If several match, each is initialised and the last becomes active; if none
            // match, the earlier active template, or null, is kept.
            int resourcesCount = collectedResources.Count(x=>x.Value > 0);
            for (int i = 0; i < _rewardTemplates.Length; i++)
            {
                if (_rewardTemplates[i].ResourcesCount() == resourcesCount)
                {
                    _activeRewardTemplate = _rewardTemplates[i];
                    _activeRewardTemplate.Init(collectedResources, consumable);
                }
                else
                {
                    _rewardTemplates[i].gameObject.SetActive(false);
                }
            }
        }

        public void PlayAnimation()
        {
            if (_activeRewardTemplate != null)
            {
                _activeRewardTemplate.Play();
            }
        }
    }
}
