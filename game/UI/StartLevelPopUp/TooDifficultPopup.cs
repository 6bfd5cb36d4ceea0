using System;
using Welvalin.App.Advertising;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages.LevelMessages;
using Welvalin.Map.Houses.Models;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Panels;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.UI.StartLevelPopUp
{
    public class TooDifficultPopup : ModalPanel
    {
        [SerializeField] private Button _playButton;
        [SerializeField] private Button _skipButton;

        private HouseModel _house;
        private Action _onSkip;

        public void Init(HouseModel house, Action onSkip)
        {
            _house = house;
            _onSkip = onSkip;

            _playButton.onClick.RemoveAllListeners();
            _playButton.onClick.AddListener(() =>
            {
                Close();
                StartLevelModal.Open(_house);
            });

            _skipButton.onClick.RemoveAllListeners();
            _skipButton.onClick.AddListener(() => Game.AdvertisingManager.ShowVideoOnEpisode(
                new AdvCallbacks {OnSuccessShowed = SkipLevel}, EpisodeAdvPlacement.SkipLevel));
        }

        private void SkipLevel()
        {
            Close();
            MessagingSystem.Instance.EnqueueMessage(new LevelCompleteMessage(_house.Settings.Id, 0));
            _onSkip?.Invoke();
            Game.SceneManager.LoadEpisode(_house.Settings.EpisodeId);
        }
    }
}
