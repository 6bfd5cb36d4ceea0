/*
 * Leads the player to start level 2 from the episode map. Init force-finishes if
 * TutorialController reports the level progress as overfulfilled, and returns if house 1 is
 * missing. Otherwise it closes all panels, cleans house 1, recalculates house statuses and waits
 * for an EnterToEpisode message. That message moves the camera to level 2 and shows dialog 6;
 * after the dialog, an arrow and a mask mark the level, and tapping through the mask selects it.
 * Half a second later, a finger points at the start-level modal's play button, the close button is
 * hidden and the tutorial completes.
 */
using System;
using Welvalin.Dialogs;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.Tutorial;
using Welvalin.Map.Scripts.Controllers;
using Welvalin.Services.DevToDevStatistic;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Utils;
using Welvalin.Tutorial.Interactable;
using Welvalin.UI;
using Welvalin.UI.StartLevelPopUp;
using Shared.Scripts.Panels;
using UnityEngine;

namespace Welvalin.Tutorial.Behaviour
{
    public sealed class SelectNewLevelTutorial : ITutorialBehaviour
    {
        /// <summary>
        /// Index into LevelControllers for the level the player is led to; house 1 is cleaned
        /// separately in Init.
        /// </summary>
        private const int LevelToStart = 2;
        private const int DialogId = 6;

        private const float MaskOffset = 1f;

        private TutorialInfo _tutorialInfo;

        private EpisodeSceneController _episodeSceneController;

        public EpisodeSceneController EpisodeSceneController => _episodeSceneController
            ?? (_episodeSceneController = UnityEngine.Object.FindObjectOfType<EpisodeSceneController>());

        public TutorialType Type => TutorialType.SelectNewLevel;

        private ScrollableCamera _scrollableCamera;

        public ScrollableCamera ScrollableCamera => _scrollableCamera
            ?? (_scrollableCamera = UnityEngine.Object.FindObjectOfType<ScrollableCamera>());

        public void Init(TutorialInfo info)
        {
            _tutorialInfo = info;
            // Checked first, so overfulfilled progress ends the tutorial without touching house 1.
            if (TutorialController.IsLevelProgressOverfulfilled(info))
            {
                _tutorialInfo.ForceFinish();
                return;
            }

            var houseModel = Game.MapManager.GetHouseById(1);
            if (houseModel == null)
            {
                // A missing house 1 returns with neither ForceFinish nor the listener, so the
                // tutorial never advances.
                return;
            }

            PanelsManager.Instance.ForceCloseAll();
            houseModel.Clean();
            Game.MapManager.RecalculateHouseStatuses();
            // The handler does not remove itself; until Complete runs, each EnterToEpisode message
            // repeats the camera move and dialog 6.
            MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.EnterToEpisode, EnterToEpisodeMessageHandler);
            MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new TutorialActivatedMessage(Type));
        }

        public void Update() { }

        public void Complete()
        {
            MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.EnterToEpisode, EnterToEpisodeMessageHandler);
            MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new TutorialCompleteMessage(Type));
            OnAfterComplete(_tutorialInfo);
        }

        public void OnAfterComplete(TutorialInfo info)
        {
        }

        private bool EnterToEpisodeMessageHandler(IMessage message)
        {
            var levelController = EpisodeSceneController.LevelControllers[LevelToStart];
            // The camera move starts before dialog 6 opens and has no completion callback.
            ScrollableCamera.MoveCameraToTarget(levelController.View.IconAnchorTransform, null, false);
                
            MonoSingleton<DialogsController>.Instance.ShowDialog(DialogId, dialogId =>
            {
                MonoSingleton<QuestArrow>.Instance.Init(levelController.View.transform.position);
                MonoSingleton<QuestArrow>.Instance.Show();

                // Tapping through the mask calls SelectLevel with the captured level controller.
                MonoSingleton<MaskPanel>.Instance.Show(levelController.View.transform.position, () => SelectLevel(levelController), MaskOffset);
            });

            return false;
        }

        private void SelectLevel(LevelController levelController)
        {
            EpisodeSceneController.SelectLevel(levelController.HouseModel);
            
            // Waits 0.5 seconds before SelectPlayButton fetches the start-level modal from
            // PanelsManager without a null check.
            Managers.CoroutineManager.RunWithDelay(SelectPlayButton, 0.5f);
        }

        private void SelectPlayButton()
        {
            var startLevelModal = (StartLevelModal)PanelsManager.Instance.GetPanel(ModalPanelType.StartLevelModal);
            // The callback is empty; the tutorial completes right after the finger is placed, not
            // when play is tapped.
            FingerTapOnBombingSpellButton fingerTapOnBombingSpellButton = (FingerTapOnBombingSpellButton)MonoSingleton<TutorialController>.Instance.GetInterpretableObjectBase(7, () =>
            {
            });

            // Hiding the close button leaves play as the only way out of the modal.
            startLevelModal.CloseButton.gameObject.SetActive(false);
            fingerTapOnBombingSpellButton.SetButton(startLevelModal.PlayButton, startLevelModal.transform);
            Complete();
        }
    }
}
