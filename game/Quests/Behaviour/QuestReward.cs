/*
 * Shows up to two reward entries for a quest, using the first two items of the list. Each entry
 * gets an icon loaded by name through the sprite manager singleton and a value label. With no
 * rewards every entry is hidden. With one reward only the first entry shows. With two or more,
 * both entries and the optional separator show, and rewards past the second are ignored.
 */
using System.Collections.Generic;
using Welvalin.Quests.Rewards;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.Quests.Behaviour
{
    public class QuestReward : MonoBehaviour
    {
        [SerializeField] private GameObject _firstReward;
        [SerializeField] private GameObject _secondReward;
        [SerializeField] private GameObject _splitItem;

        [SerializeField] private Image _firstImage;
        [SerializeField] private TextMeshProUGUI _firstValue;
        [SerializeField] private Image _secondImage;
        [SerializeField] private TextMeshProUGUI _secondValue;

        public RectTransform FistRewardRectTransform => _firstImage.GetComponent<RectTransform>();
        public RectTransform SecondRewardRectTransform => _secondImage.GetComponent<RectTransform>();

        public void SetRewards(List<QuestRewardBase> rewards)
        {
            if (rewards.Count <= 0)
            {
                _firstReward.gameObject.SetActive(false);
                _secondReward.gameObject.SetActive(false);
                // _splitItem is optional, so it is null-checked on every path.
                if (_splitItem != null) _splitItem.gameObject.SetActive(false);
                return;
            }

            // If LoadSprite returns null, the image keeps its current sprite instead of going
            // blank.
            _firstImage.sprite = MonoSingleton<SpriteManager>.Instance.LoadSprite(rewards[0].GetIconName()) ?? _firstImage.sprite;
            _firstValue.text = $"{rewards[0].GetValueString()}";
            if (rewards.Count == 1)
            {
                _firstReward.gameObject.SetActive(true);
                _secondReward.gameObject.SetActive(false);
                if (_splitItem != null) _splitItem.gameObject.SetActive(false);
                return;
            }

            _secondImage.sprite = MonoSingleton<SpriteManager>.Instance.LoadSprite(rewards[1].GetIconName()) ?? _secondImage.sprite;
            _secondValue.text = $"{rewards[1].GetValueString()}";
            _firstReward.gameObject.SetActive(true);
            _secondReward.gameObject.SetActive(true);
            if (_splitItem != null) _splitItem.gameObject.SetActive(true);
        }
    }
}
