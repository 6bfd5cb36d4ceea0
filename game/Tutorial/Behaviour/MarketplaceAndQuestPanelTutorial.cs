/*
 * Guides the player from the clean-level modal to the quest panel, and then to the quest for
 * upgrading the first-episode marketplace. Init skips the tutorial if that marketplace already
 * works. Otherwise it caches the quest pop-up panel and waits for a ModalPanelStartShow message
 * for the CleanLevelPanel. That message masks the modal and shows dialog 7 after 2 seconds. When
 * the dialog closes, the modal is unmasked and closed, and a finger points at the quest panel
 * button. The finger's callback hooks the panel's open event, and that event puts a second finger
 * on the matching quest item, whose callback finishes the tutorial.
 */
using DG.Tweening;
using Welvalin.App;
using Welvalin.Dialogs;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.Tutorial;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Quests;
using Welvalin.Quests.Behaviour;
using Welvalin.Quests.Enums;
using Welvalin.Quests.MiddleTimeQuests;
using Welvalin.Services.DevToDevStatistic;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Utils;
using Welvalin.Tutorial.Interactable;
using Welvalin.UI;
using Welvalin.UI.CleanLevelModal;
using Shared.Scripts.Panels;
using UnityEngine;
using UnityEngine.UI;
using MiddleTimeQuest = Welvalin.Quests.MiddleTimeQuests.MiddleTimeQuest;

namespace Welvalin.Tutorial.Behaviour
{
    public sealed class MarketplaceAndQuestPanelTutorial : ITutorialBehaviour
    {
        /// <summary>
        /// Dialog shown 2 seconds after the clean-level modal starts to show.
        /// </summary>
        private const int DialogId = 7;
        /// <summary>
        /// The same tag disables input in the quest-button finger's callback and re-enables it once
        /// the quest panel opens.
        /// </summary>
        private const string InputDisableTag = "MarketplaceAndQuestPanelTutorial";

        private TutorialInfo _tutorialInfo;

        /// <summary>
        /// Looked up in Init and again in PointToQuestPanel if still null; its OnPanelOpened event
        /// drives the final step.
        /// </summary>
        private QuestPopUpPanel _questPanel;

        public TutorialType Type => TutorialType.MarketplaceAndQuestPanelTutorial;

        public void Init(TutorialInfo info)
        {
            // A null info returns before any listener is added, so the tutorial never advances.
            if (info == null)
            {
                return;
            }

            // Если это не первый маркетплейс - не запускаем туториал.
            if (MapManager.GetInteractionObjectByAlias(InteractionObjectAlias.MarketPlaceEpisode1).IsWorking())
            {
                info.ForceFinish();
                // Returns before the listener is registered, so nothing has to be removed.
                return;
            }
            
            _questPanel = Object.FindObjectOfType<QuestPopUpPanel>();
            _tutorialInfo = info;
            
            // A resettable Close trigger loaded from a save as triggered is cleared, so it starts
            // this run untriggered.
            if (_tutorialInfo.Close.IsResetableTrigger && _tutorialInfo.Close.IsTriggered)
            {
                _tutorialInfo.Close.SetTriggerStateFromSave(false);
            }

            // Stays registered until a CleanLevelPanel start-show message arrives or Complete
            // runs.
            MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.ModalPanelStartShow, OnModalPanelOpened);
            MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new TutorialActivatedMessage(Type));
        }

        private bool OnModalPanelOpened(IMessage message)
        {
            // An explicit cast yields null only for a null message; a message of another type
            // throws instead.
            var msg = (ModalPanelStartShowMessage)message;
            if (msg == null || msg.ModalPanelType != ModalPanelType.CleanLevelPanel)
            {
                return false;
            }

            // Unsubscribing before showing the mask means later CleanLevelPanel openings do not
            // restart the mask and dialog.
            MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.ModalPanelStartShow, OnModalPanelOpened);
            ShowTutorialMaskAndStartDialog();
            return false;
        }

        public void Update()
        {
        }

        public void Complete()
        {
            MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new TutorialCompleteMessage(Type));
            MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.ModalPanelStartShow, OnModalPanelOpened);
            
            OnAfterComplete(_tutorialInfo);
        }

        public void OnAfterComplete(TutorialInfo info)
        {
        }

        private void ShowTutorialMaskAndStartDialog()
        {
            // The cast is direct, so a panel of another type throws; a null result logs and
            // returns without showing dialog 7.
            var cleanLevelModal = (CleanLevelModal)PanelsManager.Instance.GetPanel(ModalPanelType.CleanLevelPanel);
            if (cleanLevelModal == null)
            {
                Debug.LogError("[QuestPanelTutorial]: can't find CleanLevelModal.");
                return;
            }

            // The mask is on and background clicks are off, which keeps the modal open during the
            // 2-second wait and the dialog.
            cleanLevelModal.ShowTutorialMask(true);
            cleanLevelModal.CloseOnBackgroundClick = false;

            Managers.CoroutineManager.RunWithDelay(() =>
            {
                MonoSingleton<DialogsController>.Instance.ShowDialog(DialogId, dialogId =>
                {
                    cleanLevelModal.ShowTutorialMask(false);
                    cleanLevelModal.CloseOnBackgroundClick = true;
                    // Restores the modal's normal mask and background behaviour before closing it,
                    // so later openings are unaffected.
                    cleanLevelModal.OnClose();

                    PointToQuestPanel();
                });
            }, 2f);
        }

        private void PointToQuestPanel()
        {
            if (_questPanel == null)
            {
                Debug.LogError("[QuestPanelTutorial]: _questPanel is null, trying to find again.");
                _questPanel = Object.FindObjectOfType<QuestPopUpPanel>();
            }

            // The object for id 3 is cast to FingerTapQuestButtonObject. Its callback subscribes
            // to the panel's open event and calls DisableInput with this tutorial's tag and 0.5.
            var fingerTapQuestButtonObject = (FingerTapQuestButtonObject)MonoSingleton<TutorialController>.Instance.GetInterpretableObjectBase(3, () =>
            {
                if (_questPanel != null)
                {
                    _questPanel.OnPanelOpened += QuestPanelOnOnPanelOpened;
                    TouchInputSwitcher.DisableInput(InputDisableTag, 0.5f);
                }
                else
                {
                    Debug.LogError("[QuestPanelTutorial]: _questPanel is null");
                }
            });

            if (fingerTapQuestButtonObject == null)
            {
                Debug.LogError("[QuestPanelTutorial]: fingerTapQuestButtonObject is null");
                return;
            }

            // Если панель не найдена.
            if (_questPanel == null)
            {
                Debug.LogError("[QuestPanelTutorial]: _questPanel is null");
                // Without a panel, the finger just created is destroyed and Complete sends the
                // completion message; ForceFinish is not called on this path.
                Object.Destroy(fingerTapQuestButtonObject);
                Complete();
                return;
            }

            // A false result from SetButton takes the same exit as a missing panel.
            var isSetted = fingerTapQuestButtonObject.SetButton(_questPanel.Button);
            if (!isSetted)
            {
                Object.Destroy(fingerTapQuestButtonObject);
                Complete();
            }
        }

        private void QuestPanelOnOnPanelOpened()
        {
            // Input is re-enabled and the handler unsubscribes, so this runs once even if the
            // panel opens again.
            TouchInputSwitcher.EnabledInput(InputDisableTag);
            _questPanel.OnPanelOpened -= QuestPanelOnOnPanelOpened;
            
            QuestItem item = null;
            // Keeps the first item whose quest is a MiddleTime quest of category UpgradeBuilding
            // targeting MarketPlaceEpisode1. For example, an UpgradeBuilding quest for another
            // building is skipped and the scan moves on.
            for (int i = 0; i < _questPanel.QuestItems.Count; i++)
            {
                if (_questPanel.QuestItems[i].Quest.Type != QuestType.MiddleTime)
                    continue;

                var middleTimeQuest = (MiddleTimeQuest)_questPanel.QuestItems[i].Quest;
                if (middleTimeQuest == null)
                    continue;

                if (middleTimeQuest.Category != MiddleTimeQuestCategory.UpgradeBuilding)
                    continue;

                // Relies on every UpgradeBuilding-category quest being an UpgradeBuildingQuest;
                // any other type would throw here.
                var upgradeBuildingQuest = (UpgradeBuildingQuest)middleTimeQuest;
                if (upgradeBuildingQuest.ObjectAlias != InteractionObjectAlias.MarketPlaceEpisode1)
                    continue;

                item = _questPanel.QuestItems[i];
                break;
            }

            // Если не нашло задачу (мб все сделано уже).
            if (item == null)
            {
                Debug.LogError("[QuestPanelTutorial]: Can't find quest item. Maybe it's done.");
                // Unlike the early exits in PointToQuestPanel, this path calls both Complete and
                // ForceFinish.
                Complete();
                _tutorialInfo.ForceFinish();
                return;
            }

            // Указать на кнопку задачи.
            var fingerTapQuestItemObject = (FingerTapQuestItemObject)MonoSingleton<TutorialController>.Instance.GetInterpretableObjectBase(4, () =>
            {
                if (item != null)
                {
                    item.GoToTaskButtonClick();
                }

                Complete();
                _tutorialInfo.ForceFinish();
            });
            fingerTapQuestItemObject.SetQuestItem(item);
        }
    }
}
