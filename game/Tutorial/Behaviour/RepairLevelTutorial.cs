/*
 * Walks the player through repairing house 2 on the episode map. Init skips the tutorial if that
 * house is missing or already opened. Otherwise it closes all panels, announces activation, logs
 * "TutorDialog3" and shows dialog 20. After the dialog, an arrow marks level 2, the camera moves
 * to it and a mask highlights it. Tapping through the mask opens the level's cleaning modal, where
 * a finger points at the clean button and the close button is hidden. The tutorial completes as
 * soon as the finger is set, and the finger's callback hands StartLastDialog to
 * EpisodeSceneController so dialog 26 can play later.
 */
using System;
using Welvalin.Dialogs;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages.Tutorial;
using Welvalin.Map.Scripts.Controllers;
using Welvalin.Services.DevToDevStatistic;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Utils;
using Welvalin.Tutorial.Interactable;
using Welvalin.UI;
using Welvalin.UI.CleanLevelModal;
using Shared.Scripts.Panels;
using UnityEngine;

namespace Welvalin.Tutorial.Behaviour
{
    public sealed class RepairLevelTutorial : ITutorialBehaviour
    {
        /// <summary>
        /// Used both as the house id for the map model and as the index into LevelControllers.
        /// </summary>
        private const int LevelToRepair = 2;
        private const int DialogId = 20;
        private const int FinalDialogId = 26;
        private const float MaskOffset = 1f;

        private TutorialInfo _tutorialInfo;

        private EpisodeSceneController _episodeSceneController;

        /// <summary>
        /// The conditional uses UnityEngine.Object's bool test, so a destroyed cached instance
        /// counts as missing and is looked up again; ?? would not do this.
        /// </summary>
        public EpisodeSceneController EpisodeSceneController => _episodeSceneController
            ? _episodeSceneController : _episodeSceneController = UnityEngine.Object.FindObjectOfType<EpisodeSceneController>();

        public TutorialType Type => TutorialType.RepairLevel;

        private ScrollableCamera _scrollableCamera;

        public ScrollableCamera ScrollableCamera => _scrollableCamera
            ? _scrollableCamera : _scrollableCamera = UnityEngine.Object.FindObjectOfType<ScrollableCamera>();

        public void Init(TutorialInfo info)
        {
            _tutorialInfo = info;

            var houseModel = Game.MapManager.GetHouseById(LevelToRepair);
            // A missing house and an already opened one both end the tutorial at once, before any
            // UI is touched.
            if (houseModel == null || houseModel.IsOpened())
            {
                _tutorialInfo.ForceFinish();
                return;
            }

            // All panels are closed before the dialog so the map is clear for the arrow and mask.
            PanelsManager.Instance.ForceCloseAll();
            MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new TutorialActivatedMessage(Type));

            StartDialog();

            MonoSingleton<DevToDevController>.Instance.SendNpe_TutorialLog("TutorDialog3", true);
        }

        public void Update()
        {
        }

        public void Complete()
        {
            MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new TutorialCompleteMessage(Type));

            MonoSingleton<DevToDevController>.Instance.SendNpe_TutorialLog("TutorDialog3", false);
        }
        
        public void OnAfterComplete(TutorialInfo info) { }

        private void StartDialog()
        {
            MonoSingleton<DialogsController>.Instance.ShowDialog(DialogId, dialogId =>
            {
                var levelController = EpisodeSceneController.LevelControllers[LevelToRepair];

                // The arrow is placed at the level view's world position before the camera starts
                // moving.
                MonoSingleton<QuestArrow>.Instance.Init(levelController.View.transform.position);
                MonoSingleton<QuestArrow>.Instance.Show();
                
                ScrollableCamera.MoveCameraToTarget(
                    levelController.View.IconAnchorTransform,
                    null,
                    true,
                    () =>
                    {
                        // The mask is shown only in the camera-move callback, so it appears once
                        // the camera reaches the icon anchor.
                        MonoSingleton<MaskPanel>.Instance.Show(
                            levelController.View.transform.position,
                            () => SelectLevel(levelController),
                            MaskOffset);
                    });
            });
        }

        private void SelectLevel(LevelController levelController)
        {
            // SelectCleanButton fetches the modal from PanelsManager right after this call, with
            // no null check.
            levelController.OpenCleaningLevelModal();

            SelectCleanButton();
        }

        private void SelectCleanButton()
        {
            var cleanLevelModal = (CleanLevelModal)PanelsManager.Instance.GetPanel(ModalPanelType.CleanLevelPanel);
            var fingerTapOnBombingSpellButton = (FingerTapOnBombingSpellButton)MonoSingleton<TutorialController>.Instance.GetInterpretableObjectBase(7, () =>
            {
                // The controller calls RepairDialogAction with its own continuation, so dialog 26
                // is deferred until then.
                EpisodeSceneController.RepairDialogAction = StartLastDialog;
            });

            // With the close button hidden, the clean button is the only way forward in the modal.
            cleanLevelModal.CloseButton.gameObject.SetActive(false);
            fingerTapOnBombingSpellButton.SetButton(cleanLevelModal.CleanButton, cleanLevelModal.transform, null);
            
            // Completion is sent as soon as the finger is placed, before the clean button is
            // tapped; dialog 26 still runs later through RepairDialogAction.
            Complete();
            _tutorialInfo.ForceFinish();
        }

        private void StartLastDialog(Action onComplete)
        {
            MonoSingleton<DialogsController>.Instance.ShowDialog(FinalDialogId, dialogId =>
            {
                // The caller's continuation runs only after dialog 26 closes.
                onComplete();
            });
        }
    }
}
