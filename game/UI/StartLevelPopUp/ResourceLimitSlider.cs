/*
 * Shows a house's level resource rate as a coloured slider from 0 to 1, and offers an upgrade
 * button when the house can be upgraded. Init must run before OnOpened, because OnOpened uses the
 * upgrade availability that Init computes to decide whether to start the resource limit tutorial.
 */
using UnityEngine;
using UnityEngine.UI;
using Welvalin.Map.Houses.Models;
using System;
using Welvalin.Tutorial;
using Welvalin.Shared.Utils;

namespace Welvalin.UI.StartLevelPopUp
{
    public class ResourceLimitSlider : MonoBehaviour
    {
        [SerializeField]
        private Slider _slider;

        [SerializeField]
        private Color _greenColor;

        [SerializeField]
        private Color _redColor;

        [SerializeField]
        private Color _yellowColor;

        [SerializeField]
        private Image _fillImage;

        [SerializeField]
        private Button _upgradeButton;

        private HouseModel _houseModel;
        private bool _isClicked = false;
        private bool _isUpgradeAvailable;

        public Button UpgradeButton => _upgradeButton;

        public void Init(HouseModel houseModel, Action onUpgradeButtonClicked)
        {
            _isClicked = false;
            _houseModel = houseModel;

            var limit = houseModel.GetLevelResourcesRate();
            bool canBeUpgrade = _houseModel.CanBeUpgraded();

            Color color = _greenColor;

            // Below 0.33 is red, below 0.66 is yellow, and anything else is green; for example 0.2
            // is red, 0.33 is yellow and 0.7 is green.
            if (limit < 0.33f)
            {
                color = _redColor;
            }
            else if (limit < 0.66f)
            {
                color = _yellowColor;
            }

            _slider.minValue = 0f;
            _slider.maxValue = 1f;
            _slider.value = limit;
            _fillImage.color = color;

            // The button is shown only when both checks pass; when it is hidden, its listeners are
            // left as they were.
            _isUpgradeAvailable = canBeUpgrade && _houseModel.HasAvailableUpgrade();

            _upgradeButton.gameObject.SetActive(_isUpgradeAvailable);

            if (_isUpgradeAvailable)
            {
                _upgradeButton.onClick.RemoveAllListeners();
                _upgradeButton.onClick.AddListener(() =>
                {
                    // Blocks repeated clicks so the callback runs at most once per Init, which
                    // resets the flag.
                    if (_isClicked)
                        return;

                    _isClicked = true;
                    onUpgradeButtonClicked.Invoke();
                });
            }
        }

        private void TryToShowTutorial()
        {
            TutorialInfo resourcesLimitTutorial = MonoSingleton<TutorialController>.Instance.FindTutorialByType(TutorialType.ResourceLimit);

            // Does nothing when no resource limit tutorial exists or it is already complete.
            if (resourcesLimitTutorial == null || resourcesLimitTutorial.IsComplete)
            {
                return;
            }

            MonoSingleton<TutorialController>.Instance.ActivateTutorial(resourcesLimitTutorial);
        }

        public void OnOpened()
        {
            // The tutorial is offered only when the upgrade button is visible and this slider is
            // active in the hierarchy, which it is not while a parent is hidden.
            if (_isUpgradeAvailable && gameObject.activeInHierarchy)
            {
                TryToShowTutorial();
            }
        }
    }
}
