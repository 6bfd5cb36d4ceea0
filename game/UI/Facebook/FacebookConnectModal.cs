/*
 * Offers to link or unlink a Facebook account, showing the reward from the long-time Facebook
 * quest. Each time the modal is enabled, it rebuilds the connect button and activates the Facebook
 * service. The button switches between login and disconnect according to the locally stored
 * connection state. A successful login stores the user id and token, refreshes the button, sends
 * statistics events including gender and age from the profile, and closes the modal.
 */
namespace Welvalin.UI.Facebook
{
	using System;
	using App.Server.Managers;
	using Services.DevToDevStatistic;
	using global::Facebook.Unity;
	using Services;
	using Shared.Scripts.Panels;
	using Shared.Utils;
	using Quests.Behaviour;
	using Quests.LongTimeQuests;
	using UnityEngine;
	using UnityEngine.UI;
	using TMPro;
	using RuntimeManager = FMODUnity.RuntimeManager;

	public class FacebookConnectModal : ModalPanel
	{
		[SerializeField] private Button _closeButton;
		[SerializeField] private Button _connectButton;
		[SerializeField] private TextMeshProUGUI _goldRewardText;
		[SerializeField] private TextMeshProUGUI _connectButtonText;

		private void OnEnable ()
		{
			RefreshView();
			FacebookService.Instance.Activate();
		}
		
		public void Init()
		{
			var fbQuest = QuestController.Instance.QuestManager.LongTimeQuests.Find(quest => quest.Category == LongTimeQuestCategory.ConnectFacebook);
			// Shows only the first reward's value. If there is no quest or no reward, the text
			// keeps its current content.
			if (fbQuest != null && fbQuest.Rewards.Count > 0)
			{
				_goldRewardText.text = fbQuest.Rewards[0].GetValue().ToString();
			}

			_closeButton.onClick.RemoveAllListeners();
			_closeButton.onClick.AddListener(() =>
			{
				RuntimeManager.PlayOneShot(ButtonClickEvent);
				Close(true);
			});
		}
		
		private void RefreshView()
		{
			// The listener is replaced on every refresh, so exactly one of login or disconnect is
			// attached.
			_connectButton.onClick.RemoveAllListeners();
			if (RequestsManager.Instance.LocalDataManager.IsFbConnected())
			{
				_connectButtonText.text = I2.Loc.ScriptLocalization.Main.settings_fb_btn_disconnect;
				_connectButton.onClick.AddListener(DisconnectHandler);
			}
			else
			{
				_connectButtonText.text = I2.Loc.ScriptLocalization.Main.settings_fb_btn_connect;
				_connectButton.onClick.AddListener(LoginHandler);
			}
		}

		private void DisconnectHandler()
		{
			RequestsManager.Instance.LocalDataManager.DisconnectFb();
			RefreshView();
		}

		private void LoginHandler()
		{
			FacebookService.Instance.Login(accessToken =>
			{
				RequestsManager.Instance.LocalDataManager.ConnectFb(accessToken.UserId, accessToken.TokenString);
				RefreshView();
				// StartCoroutine runs the body at once up to its first yield, so the statistics
				// calls and the profile request are issued during this callback.
				StartCoroutine(CollectFacebookUserData());
				Close(true);
			});
		}

		private static System.Collections.IEnumerator CollectFacebookUserData()
		{
			DevToDevController.Instance.SendConnectedToFacebook();

			FacebookService.Instance.CollectUserData(graphResult =>
			{
				if (graphResult.ResultDictionary.TryGetValue("gender", out string gender))
				{
					DevToDevController.Instance.SendGender(gender);
				}
				
				if (!graphResult.ResultDictionary.TryGetValue("birthday", out string birthdayDate))
					return;
				
				// Takes the first run of four digits as the birth year. Age is the current year
				// minus that year and does not check whether the birthday has passed yet this
				// year.
				var regex = new System.Text.RegularExpressions.Regex(@"\d{4}");
				var match = regex.Match(birthdayDate);
				if (!match.Success)
					return;
				
				var age = DateTime.Today.Year - int.Parse(match.Value);
				// A year equal to or later than the current one gives zero or less, and no age is
				// sent.
				if (age > 0)
				{
					DevToDevController.Instance.SendAge(age);
				}
			});

			yield return true;
		}
	}
}
