/*
 * Settings button that connects or disconnects Facebook. It uses the same login, storage and
 * statistics path as the connect modal but closes nothing afterwards. On enable it refreshes the
 * button and activates the service, and it deactivates its own object when the service is
 * unavailable.
 */
namespace Welvalin.UI.Facebook
{
	using System;
	using App.Server.Managers;
	using Services.DevToDevStatistic;
	using global::Facebook.Unity;
	using Services;
	using Shared.Utils;
	using UnityEngine;
	using UnityEngine.UI;
	using TMPro;

	public class FacebookSettingsController : MonoBehaviour
	{
		[SerializeField] private Button _button;
		[SerializeField] private TextMeshProUGUI _buttonText;

		private void OnEnable()
		{
			RefreshView();
			FacebookService.Instance.Activate();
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
				StartCoroutine(CollectFacebookUserData());
			});
		}

		private void RefreshView()
		{
			if (!FacebookService.IsAvailable())
			{
				gameObject.SetActive(false);
			}

			_button.onClick.RemoveAllListeners();
			// Each refresh attaches exactly one handler, chosen from the stored connection state,
			// so after a connect or disconnect the button switches its action.
			if (RequestsManager.Instance.LocalDataManager.IsFbConnected())
			{
				_buttonText.text = I2.Loc.ScriptLocalization.Main.settings_fb_btn_disconnect;
				_button.onClick.AddListener(DisconnectHandler);
			}
			else
			{
				_buttonText.text = I2.Loc.ScriptLocalization.Main.settings_fb_btn_connect;
				_button.onClick.AddListener(LoginHandler);
			}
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

				// The first four-digit run is treated as the birth year; if none is found, no age
				// is sent.
				var regex = new System.Text.RegularExpressions.Regex(@"\d{4}");
				var match = regex.Match(birthdayDate);
				if (!match.Success)
					return;

				// Age is the current year minus the matched year, so a matched year equal to or
				// after the current one gives zero or less and nothing is sent.
				var age = DateTime.Today.Year - int.Parse(match.Value);
				if (age > 0)
				{
					DevToDevController.Instance.SendAge(age);
				}
			});

			yield return true;
		}
	}
}
