/*
 * Models a long-running quest that is finished once the player links a Facebook account.
 * BindListener is the entry point after loading. It first checks the stored connection flag and
 * finishes a Started or Opening quest at once. It then subscribes to messages only while the quest
 * is still open. A TutorialActivated message for the Facebook tutorial moves a Pending quest to
 * Opening, or straight to Closed if the account is already linked. A SocialNetworkConnected
 * message for Facebook finishes the quest and drops both listeners. GoToTarget opens the quest
 * pop-up if one is in the scene, then shows the Facebook connect modal.
 */
namespace Welvalin.Quests.LongTimeQuests
{
    using Welvalin.App.Server.Managers;
    using Welvalin.Enums;
    using Welvalin.EventSystem;
    using Welvalin.EventSystem.Messages;
    using Welvalin.EventSystem.Messages.Tutorial;
    using Welvalin.Map.Scripts.Controllers;
    using Welvalin.Quests.Behaviour;
    using Welvalin.Quests.Enums;
    using Welvalin.Shared.Scripts.Enums;
    using Welvalin.Shared.Scripts.Panels;
    using Welvalin.Shared.Utils;
    using Welvalin.UI.Facebook;
    using Welvalin.Tutorial;
    using UnityEngine;

    public class ConnectFacebookQuest : LongTimeQuest
    {
        // Constructors
        public ConnectFacebookQuest()
        {
            Category = LongTimeQuestCategory.ConnectFacebook;
        }

        // Public methods
        public override bool GetQuestProgressState(out float value, out float maxValue)
        {
            // There is no numeric progress: both outputs are -1 and the result is always false, so
            // completion shows only through QuestState.
            value = -1;
            maxValue = -1;
            return false;
        }

        public override void GoToTarget()
        {
            QuestPopUpPanel questPopUp = GameObject.FindObjectOfType<QuestPopUpPanel>();
            if (questPopUp != null)
            {
                questPopUp.OpenPanelClickHandler();
            }

            // init facebook modal
            FacebookConnectModal panel = (FacebookConnectModal)MonoSingleton<global::Shared.Scripts.Panels.PanelsManager>.Instance.GetPanel(ModalPanelType.FacebookConnectModal);
            // Init runs before ShowPanel so the modal is prepared before it appears; the cast
            // above throws InvalidCastException if the panel registered for FacebookConnectModal
            // is another type.
            panel.Init();
            MonoSingleton<global::Shared.Scripts.Panels.PanelsManager>.Instance.ShowPanel(panel);
        }

        public override void GoToTarget(EpisodeSceneController episode)
        {
            // The episode overload does nothing for this quest; only the parameterless GoToTarget
            // acts.
            return;
        }

        public override string GetQuestSpriteName()
        {
            return Category.ToString();
        }

        public override void BindListener()
        {
            // A Started or Opening quest whose account was linked while no listener was bound is
            // finished here, before any subscription happens.
            if (QuestState == QuestState.Started ||
                QuestState == QuestState.Opening)
            {
                if (MonoSingleton<RequestsManager>.Instance.LocalDataManager.IsFbConnected())
                {
                    QuestState = QuestState.Finished;
                }
            }

            // Finished and Closed quests never subscribe, while Pending ones do because they
            // still wait for the Facebook tutorial to open them.
            if (QuestState == QuestState.Finished ||
                QuestState == QuestState.Closed)
            {
                return;
            }

            MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.SocialNetworkConnected, HandleSocialNetworkConnectedMessage);
            MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.TutorialActivated, HandleTutorialActivatedMessage);
        }

        public override bool IsCanBeAutofinished()
        {
            // Depends only on the stored connection flag, not on QuestState.
            return MonoSingleton<RequestsManager>.Instance.LocalDataManager.IsFbConnected();
        }

        // Private methods
        private bool HandleTutorialActivatedMessage(IMessage msg)
        {
            // Only a Pending quest reacts, so a repeated tutorial message cannot move an Opening
            // or Finished quest back.
            if (QuestState != QuestState.Pending)
            {
                return false; 
            }

            TutorialActivatedMessage message = (TutorialActivatedMessage) msg;
            if (message.TutorialType != TutorialType.FacebookTutorial)
            {
                return false;
            }

            // Example: the tutorial fires with the account already linked, so the quest goes from
            // Pending to Closed and skips Opening; otherwise it becomes Opening and waits for the
            // connect message.
            QuestState = MonoSingleton<RequestsManager>.Instance.LocalDataManager.IsFbConnected() ? 
                QuestState.Closed : 
                QuestState.Opening;

            return false;
        }

        private bool HandleSocialNetworkConnectedMessage(IMessage msg)
        {
            // A connection made before the tutorial opened the quest, or after it ended, is
            // ignored here.
            if (QuestState == QuestState.Pending ||
                QuestState == QuestState.Finished ||
                QuestState == QuestState.Closed)
            {
                return false;
            }

            SocialNetworkConnectedMessage message = (SocialNetworkConnectedMessage) msg;
            if (message.SocialNetwork != SocialNetworkType.Facebook)
            {
                return false;
            }

            QuestState = QuestState.Finished;
            // Both handlers are removed once finished, so neither runs for later messages.
            MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.SocialNetworkConnected, HandleSocialNetworkConnectedMessage);
            MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.TutorialActivated, HandleTutorialActivatedMessage);

            return false;
        }
    }
}
