/*
 * Guides the player from the start-level modal into upgrading a house. Init announces activation
 * and shows dialog 25. After that dialog, the start-level modal's close and play buttons are
 * disabled, its upgrade price is switched to tutorial mode, a finger points at its upgrade button,
 * and a listener waits for the UpgradeHouseModal to open. On that modal, a second finger points at
 * the upgrade button, the close button is hidden and StartLastDialog is handed over. Dialog 28
 * then calls the modal's continuation, completes the tutorial and force-finishes it.
 */
using System;
using Welvalin.Dialogs;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.Tutorial;
using Welvalin.Map.Scripts.Controllers;
using Welvalin.Services.DevToDevStatistic;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Utils;
using Welvalin.Tutorial.Interactable;
using Welvalin.UI.CleanLevelModal;
using Welvalin.UI.StartLevelPopUp;
using Shared.Scripts.Panels;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.Tutorial.Behaviour
{
    public sealed class ResourceLimitTutorial : ITutorialBehaviour
    {
        private const int DialogId = 25;
        private const int FinalDialogId = 28;

        /// <summary>
        /// Id of the finger object; requested for both fingers.
        /// </summary>
        private const int TutorialAnimationId = 7;

        private TutorialInfo _tutorialInfo;

        private EpisodeSceneController _episodeSceneController;
        /// <summary>
        /// Offsets the first finger by 30 units along x; the second finger uses the SetButton
        /// overload without an offset.
        /// </summary>
        private readonly Vector3 _fingerOffset = new Vector3(30f, 0f, 0f);

        /// <summary>
        /// ?? tests only for a C# null, so a destroyed cached controller is not looked up again.
        /// </summary>
        public EpisodeSceneController EpisodeSceneController => _episodeSceneController
            ?? (_episodeSceneController = UnityEngine.Object.FindObjectOfType<EpisodeSceneController>());

        public TutorialType Type => TutorialType.ResourceLimit;

        public void Init(TutorialInfo info)
        {
            _tutorialInfo = info;

            MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new TutorialActivatedMessage(Type));

            StartDialog();
        }

        public void Update() { }

        public void Complete()
        {
            MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new TutorialCompleteMessage(Type));
            OnAfterComplete(_tutorialInfo);
        }

        public void OnAfterComplete(TutorialInfo info) { }

        private void StartDialog()
        {
            MonoSingleton<DialogsController>.Instance.ShowDialog(DialogId, dialogId =>
            {
                // Fetched only after dialog 25 closes and used without a null check, so the
                // start-level modal must already be registered with PanelsManager.
                var startLevelModal = (StartLevelModal)PanelsManager.Instance.GetPanel(ModalPanelType.StartLevelModal);
                startLevelModal.CloseButton.gameObject.SetActive(false);
                startLevelModal.ReplaceUpgradePriceByTutorial = true;

                FingerTapOnBombingSpellButton fingerTapOnBombingSpellButton = (FingerTapOnBombingSpellButton)
                    MonoSingleton<TutorialController>.Instance.GetInterpretableObjectBase(TutorialAnimationId, () =>
                    {
                    });

                // Play is disabled, which leaves upgrading as the only way forward.
                startLevelModal.PlayButton.interactable = false;
                fingerTapOnBombingSpellButton.SetButton(startLevelModal.UpgradeButton, startLevelModal.transform, _fingerOffset);

                // Added only after the first finger is set, so UpgradeHouseModal openings before
                // dialog 25 ends are not seen.
                MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.ModalPanelOpened, OnModalPanelOpened);
            });
        }

        private bool OnModalPanelOpened(IMessage message)
        {
            // Direct cast: a message of another type throws.
            var modalPanelOpenedMessage = (ModalPanelOpenedMessage)message;
            if (modalPanelOpenedMessage.ModalPanelType != ModalPanelType.UpgradeHouseModal)
            {
                return false;
            }

            // Removed on the first UpgradeHouseModal opening, so the second finger is set only
            // once.
            MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.ModalPanelOpened, OnModalPanelOpened);

            var tutorialHouseModal = (UpgradeHouseModal)PanelsManager.Instance.GetPanel(ModalPanelType.UpgradeHouseModal);
            var fingerTapOnBombingSpellButton = (FingerTapOnBombingSpellButton)MonoSingleton<TutorialController>.Instance.GetInterpretableObjectBase(TutorialAnimationId, () =>
            {
            });

            // The modal calls DialogAction with its own continuation, which StartLastDialog passes
            // on after dialog 28.
            tutorialHouseModal.DialogAction = StartLastDialog;
            tutorialHouseModal.CloseButton.gameObject.SetActive(false);
            fingerTapOnBombingSpellButton.SetButton(tutorialHouseModal.UpgradeButton, tutorialHouseModal.transform);

            return false;
        }

        private void StartLastDialog(Action onFinish)
        {
            MonoSingleton<DialogsController>.Instance.ShowDialog(FinalDialogId, dialogId =>
            {
                // The modal's continuation runs before Complete and ForceFinish.
                onFinish();
                Complete();
                _tutorialInfo.ForceFinish();
            });
        }
    }
}
