/*
 * Shows the pre-level popup for a house, with its star progress, energy cost, rewards and goal,
 * and starts the level when Play is pressed. The static Open either diverts to a skip-level popup
 * or fetches the shared modal panel, initializes it with Init and shows it through PanelsManager.
 * Play checks and spends energy, then loads the level scene. Without enough energy it opens the
 * no-energy modal instead. Every close goes through the overridden Close, which delays the base
 * close to the end of the frame.
 */
using System;
using System.Collections.Generic;
using FMODUnity;
using Welvalin.Level.Balls.Scripts;
using Welvalin.Shared.Scripts.Panels;
using Welvalin.Shared.Scripts.Save.Controllers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Shared.Scripts.Panels;
using Welvalin.Shared.Scripts;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Map.CookingSlots.UI.Modals;
using Welvalin.Map.Houses.Models;
using Welvalin.Map.CookingSlots.Controllers;
using Welvalin.App.Advertising;
using Welvalin.Tutorial;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Utils;

namespace Welvalin.UI.StartLevelPopUp
{
    public class StartLevelModal : ModalPanel
    {
        [SerializeField]
        private Button _closeButton;

        [SerializeField]
        private StartsProgressBar.StarsProgressBar _progressBar;

        [SerializeField]
        private Button _playTabButton;

        [SerializeField]
        private BallsCountIcon _energyCostIcon;

        [SerializeField]
        private GuaranteedReward _guaranteedReward;

        [SerializeField]
        private DropableReward _dropableReward;

        [SerializeField]
        private TextMeshProUGUI _goalText;

        private HouseModel _selectedHouse;

        private bool _isStart;

        private EnergyRecoveryController _energyRecoveryController;

        /// <summary>
        /// Found with FindObjectOfType on first use and then cached; Unity's object truth test
        /// treats a destroyed controller as missing, so it is looked up again in that case.
        /// </summary>
        private EnergyRecoveryController EnergyRecoveryController
        {
            get
            {
                if (_energyRecoveryController)
                {
                    return _energyRecoveryController;
                }

                return _energyRecoveryController = FindObjectOfType<EnergyRecoveryController>();
            }
        }

        public Button PlayButton => _playTabButton;

        public Button CloseButton => _closeButton;

        public Button UpgradeButton => _dropableReward.ResourceLimitSlider.UpgradeButton;

        /// <summary>
        /// Passed to UpgradeHouseModal when the upgrade button is used; Init resets it to false, so
        /// it must be set after Init.
        /// </summary>
        public bool ReplaceUpgradePriceByTutorial { get; set; }

        public void ShowMapLevels()
        {
            Close();
        }

        public static void Open(HouseModel selectedHouse, bool allowSkipByAdv = false, Action<bool> closeCallback = null)
        {
            var unsuccessAttemptCount = MapManager.SettingsController.MarketingSettings.NumberOfLoosesToSkipLevel;

            // Diverts only for a house never completed, at level 0 and lost at least
            // NumberOfLoosesToSkipLevel times, while the skip-level ad placement is enabled and
            // under its video limit; for example, with a setting of 3, the third loss qualifies.
            if (allowSkipByAdv
                && selectedHouse.TimesCompleted == 0 && selectedHouse.Level == 0 && selectedHouse.TimesLost >= unsuccessAttemptCount
                && Game.AdvertisingManager.IsPlacementEnabledOnEpisode(EpisodeAdvPlacement.SkipLevel)
                && !Game.AdvertisingManager.IsVideoAdvLimitExceededOnEpisode(EpisodeAdvPlacement.SkipLevel))
            {
                TooDifficultPopup tooDifficultPopup = (TooDifficultPopup)MonoSingleton<PanelsManager>.Instance.GetPanel(ModalPanelType.TooDifficultModal);
                tooDifficultPopup.Init(selectedHouse, null);
                MonoSingleton<PanelsManager>.Instance.ShowPanel(tooDifficultPopup, closeCallback, true);
            }
            else
            {
                var popUp = (StartLevelModal)MonoSingleton<PanelsManager>.Instance.GetPanel(ModalPanelType.StartLevelModal);
                // Opening is ignored unless the panel is closed, so a second call cannot
                // re-initialize a popup that is already showing.
                if (popUp.PanelState != PanelState.Closed)
                    return;
                popUp.Init(selectedHouse);
                MonoSingleton<PanelsManager>.Instance.ShowPanel(popUp, closeCallback, true);
            }
        }

        public override void OnOpened()
        {
            base.OnOpened();
            // The slider decides about its tutorial only once the modal has opened.
            _dropableReward.ResourceLimitSlider.OnOpened();
        }

        public void Init(HouseModel level)
        {
            _isStart = false;
            ReplaceUpgradePriceByTutorial = false;

            _selectedHouse = level;
            _progressBar.SetCurrentValue(_selectedHouse.StarFillAmount());
            _closeButton.gameObject.SetActive(true);
            _closeButton.onClick.RemoveAllListeners();
            _closeButton.onClick.AddListener(() =>
            {
                RuntimeManager.PlayOneShot(ButtonClickEvent);
                // The close button passes false, while the other closing paths use the default of
                // true.
                Close(false);
            });

            _playTabButton.interactable = true;
            _playTabButton.onClick.RemoveAllListeners();
            _playTabButton.onClick.AddListener(() =>
            {
                RuntimeManager.PlayOneShot(ButtonClickEvent);
                StartLevel();
            });

            _energyCostIcon.Init(_selectedHouse.GetEnergyCost());
            _guaranteedReward.Init(_selectedHouse);
            // Upgrading closes this popup before opening the upgrade modal for the same house.
            _dropableReward.Init(_selectedHouse, () =>
            {
                Close();
                UpgradeHouseModal.Open(_selectedHouse, ReplaceUpgradePriceByTutorial);
            });

            // Boss levels use a fixed goal text; other levels load their settings to count the
            // bricks and format how many must be destroyed.
            if (level.HasBossOnCurrentLevel())
            {
                _goalText.text = I2.Loc.ScriptLocalization.Main.desc_start_goaltype1;
            }
            else
            {
                var levelSettings = LevelSettingsController.Load(level.Settings.Id);
                var totalBricksCount = levelSettings.Bricks.Length;
                var bricksToKillCount = _selectedHouse.Settings.GetBricksToKillCount(totalBricksCount);
                _goalText.text = string.Format(I2.Loc.ScriptLocalization.Main.desc_start_goaltype2, bricksToKillCount);
            }
        }

        public override void Close(bool isSuccessClose = true)
        {
            // The base close runs after WaitForEndOfFrame, so the panel stays open for the rest of
            // the current frame.
            StartCoroutine(CloseWithDelay(isSuccessClose));
        }

        private void StartLevel()
        {
            // Stops a second Play press from charging energy and loading the level twice.
            if (_isStart)
                return;

            if (!Player.IsEnoughEnergyToStartLevel(_selectedHouse.GetEnergyCost()))
            {
                if (EnergyRecoveryController != null)
                {
                    // The no-energy modal gets a callback that reopens this popup for the same
                    // house; this popup closes in both branches.
                    NoEnergyToStartModal
                        .Show(
                            EnergyRecoveryController.EnergySlotModel,
                            _selectedHouse,
                            true,
                            (() => Open(_selectedHouse)),
                            _selectedHouse.GetEnergyCost()
                        );
                }
                else
                {
                    Debug.LogError("[StartLevelModal] EnergyRecoveryController is NULL");
                }
                Close();
                return;
            }

            // Energy is deducted and the guard set before the scene load starts.
            Player.DecreaseEnergyCount(_selectedHouse.GetEnergyCost());
            _isStart = true;
            LoadLevel();
        }

        System.Collections.IEnumerator CloseWithDelay(bool isSuccessClose = true)
        {
            yield return new WaitForEndOfFrame();

            base.Close(isSuccessClose);
        }

        void LoadLevel()
        {
            Welvalin.Shared.Scripts.Game.SceneManager.LoadLevel(_selectedHouse.Settings.Id);
        }
    }
}
