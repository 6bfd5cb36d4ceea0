/*
 * Runs the Facebook connect tutorial step when the Facebook service is available. Init subscribes
 * to social network connection messages, announces activation, opens the Facebook connect modal
 * and immediately force-finishes the tutorial record. The subscription stays alive until a
 * Facebook connection message arrives, which calls Complete to unsubscribe.
 */
using DG.Tweening;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.Tutorial;
using Welvalin.Services;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Utils;
using Welvalin.UI.Facebook;
using Shared.Scripts.Panels;

namespace Welvalin.Tutorial.Behaviour
{
	public class FacebookTutorial : ITutorialBehaviour
	{
		private TutorialInfo _tutorialInfo;

		public TutorialType Type
		{
			get { return TutorialType.FacebookTutorial; }
		}

		public void Init(TutorialInfo info)
		{
			// With no Facebook service nothing is subscribed and _tutorialInfo stays unset;
			// Complete repeats this check so it never removes a listener that was not added.
			if (!FacebookService.IsAvailable())
			{
				return;
			}
			_tutorialInfo = info;
			MessagingSystem.Instance.AddListener(MessageType.SocialNetworkConnected,
				SocialNetworkConnectedHandler);
			MessagingSystem.Instance.EnqueueMessage(new TutorialActivatedMessage(Type));
			var panel = PanelsManager.Instance.GetPanel(ModalPanelType.FacebookConnectModal);
			if (panel != null)
			{
				var fbConnectModal = (FacebookConnectModal) panel;
				fbConnectModal.Init();
				PanelsManager.Instance.ShowPanel(fbConnectModal);
			}
			// Runs whether or not the modal was found, so the tutorial is marked finished before
			// the player connects.
			_tutorialInfo.ForceFinish();
		}

		public void Update()
		{
		}

		public void Complete()
		{
			if (!FacebookService.IsAvailable())
			{
				return;
			}
			MessagingSystem.Instance.RemoveListener(MessageType.SocialNetworkConnected,
				SocialNetworkConnectedHandler);
			OnAfterComplete(_tutorialInfo);
		}

		public void OnAfterComplete(TutorialInfo info)
		{
		}

		/// <summary>
		/// Returns false for every message; connections to any network other than Facebook are
		/// ignored and keep the handler subscribed.
		/// </summary>
		private bool SocialNetworkConnectedHandler(IMessage message)
		{
			var msg = (SocialNetworkConnectedMessage) message;
			if (msg.SocialNetwork == Enums.SocialNetworkType.Facebook)
			{
				Complete();
			}
			return false;
		}
	}
}
