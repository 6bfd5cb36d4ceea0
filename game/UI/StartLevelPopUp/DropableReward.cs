/*
 * Shows the elixir, wood and crystal a house's level can drop, together with its resource limit
 * slider, but only after the player has been shown the resource info card.
 */
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Settings;
using Welvalin.Arkanoid.InfoCard;
using Welvalin.Map.Houses.Models;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.UI.StartLevelPopUp
{
    public class DropableReward : MonoBehaviour
    {
        [SerializeField]
        private LayoutElement _layoutElement;

        [SerializeField]
        private Transform _container;

        [SerializeField]
        private ResourceLimitSlider _resourceLimitSlider;

        [SerializeField]
        private TextMeshProUGUI _elixirCount;

        [SerializeField]
        private TextMeshProUGUI _woodCount;

        [SerializeField]
        private TextMeshProUGUI _crystalCount;

        public ResourceLimitSlider ResourceLimitSlider => _resourceLimitSlider;

        public void Init(HouseModel houseModel, Action onUpgradeButtonClicked)
        {
            // Until that card is seen, the whole block is hidden and the slider is not
            // initialized, so the slider keeps whatever state an earlier Init left.
            if (!Player.IsShowedInfoCards(ResourceInfo.Name))
            {
                Hide();
                return;
            }

            _resourceLimitSlider.Init(houseModel, onUpgradeButtonClicked);

            LevelResources reward = houseModel.GetLevelResources();
            _elixirCount.text = reward.Elixir.ToString();
            _woodCount.text = reward.Wood.ToString();
            _crystalCount.text = reward.Crystal.ToString();

            Show();
        }

        private void Show()
        {
            // The container and the layout element are toggled together, so the layout settings
            // apply only while the rewards are visible.
            _container.gameObject.SetActive(true);
            _layoutElement.enabled = true;
        }

        private void Hide()
        {
            _container.gameObject.SetActive(false);
            _layoutElement.enabled = false;
        }
    }
}
