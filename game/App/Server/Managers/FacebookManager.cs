/*
 * Holds a Facebook user id and access token and moves them to and from JSON under the "user_id"
 * and "access_token" keys, nested in local data under LocalDataKey. The account counts as
 * connected only when both values are non-empty. Connect stores the credentials and queues a
 * SocialNetworkConnectedMessage for Facebook; Disconnect resets both to empty strings and queues
 * nothing.
 */
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.Shared.Utils;
using UnityEngine;

namespace Welvalin.App.Server.Managers
{
    public class FacebookManager
    {
        public const string LocalDataKey = "fb";
        private const string UserIdKey = "user_id";
        private const string AccessTokenKey = "access_token";

        public FacebookManager()
        {
            UserId = string.Empty;
            AccessToken = string.Empty;
        }

        /// <summary>
        /// When either key is missing, both properties stay null rather than empty; IsConnected
        /// still returns false because it uses IsNullOrEmpty.
        /// </summary>
        public FacebookManager(JSONObject jsonObject)
        {
            if (jsonObject.HasFields(UserIdKey, AccessTokenKey))
            {
                UserId = jsonObject[UserIdKey].str;
                AccessToken = jsonObject[AccessTokenKey].str;
            }
        }

        public string UserId { get; private set; }

        public string AccessToken { get; private set; }

        public bool IsConnected()
        {
            return !string.IsNullOrEmpty(UserId) && !string.IsNullOrEmpty(AccessToken);
        }

        public void Connect(string userId, string accessToken)
        {
            Debug.Log("FB Connected to " + userId);

            UserId = userId;
            AccessToken = accessToken;

            // Credentials are stored before the message is queued, so listeners that handle it
            // read the new values.
            MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(
                new SocialNetworkConnectedMessage(Enums.SocialNetworkType.Facebook), 0);
        }

        public void Disconnect()
        {
            UserId = string.Empty;
            AccessToken = string.Empty;
        }

        public JSONObject ToJson()
        {
            var savedData = new JSONObject(JSONObject.Type.OBJECT);
            savedData.AddField(UserIdKey, UserId);
            savedData.AddField(AccessTokenKey, AccessToken);

            return savedData;
        }
    }
}
