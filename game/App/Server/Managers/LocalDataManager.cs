/*
 * Keeps the player's social identifiers in memory: Game Center id, Google Play id and the Facebook
 * credentials. Construction loads them once, from SaveManager.SaveData.LocalData or, when that is
 * null, from the legacy LocalData.json in the persistent data path. Getters and setters only touch
 * memory; PrepareDataForSave turns the current values back into a JSON object with the same keys,
 * and SaveManager persists it. The static LoadOldSave and DeleteOldSaveFile work on the legacy
 * file alone.
 */
using System;
using System.IO;
using static Welvalin.Shared.Scripts.Game;
using UnityEngine;

namespace Welvalin.App.Server.Managers
{
    public class LocalDataManager
    {
        private const string AuthIdKey = "AuthId";
        private const string TokenKey = "Token";
        private const string SupportIdKey = "SupportId";
        private const string GameCenterIdKey = "GameCenterId";
        private const string GooglePlayIdKey = "GooglePlayId";

        private FacebookManager _facebookManager;
        private string _gameCenterId;
        private string _googlePlayId;

        /// <summary>
        /// Loading in the constructor means SaveManager.SaveData must be ready before the first
        /// instance is made; RequestsManager creates this object lazily on first access.
        /// </summary>
        public LocalDataManager()
        {
            Load();
        }

        private static string FilePath
        {
            // Builds the legacy file path, for example persistentDataPath + "/LocalData.json".
            get { return Application.persistentDataPath + "/" + "LocalData" + ".json"; }
        }

        private FacebookManager FacebookManager
        {
            // Lazy creation keeps the Facebook accessors usable even before Load assigns a parsed
            // instance.
            get { return _facebookManager ?? (_facebookManager = new FacebookManager()); }
            set { _facebookManager = value; }
        }

        public void ConnectFb(string userId, string accessToken)
        {
            FacebookManager.Connect(userId, accessToken);
        }

        public bool IsFbConnected()
        {
            return FacebookManager.IsConnected();
        }

        public void DisconnectFb()
        {
            FacebookManager.Disconnect();
        }

        public string GetFbUserId()
        {
            return FacebookManager.UserId;
        }

        public string GetFbAccessToken()
        {
            return FacebookManager.AccessToken;
        }

        public string GetGameCenterId()
        {
            return _gameCenterId;
        }

        public void SetGameCenterId(string newGameCenterId)
        {
            _gameCenterId = newGameCenterId;
        }

        public bool IsGooglePlayConnected()
        {
            return !string.IsNullOrEmpty(_googlePlayId);
        }

        public void SetSocialIdentifier(string identifier)
        {
            if (GetGooglePlayId() == identifier) return;

            SetGooglePlayId(identifier);
        }

        public string GetGooglePlayId()
        {
            return _googlePlayId;
        }

        public void SetGooglePlayId(string newGooglePlayId)
        {
            _googlePlayId = newGooglePlayId;
        }

        public bool IsGameCenterConnected()
        {
            return !string.IsNullOrEmpty(_gameCenterId);
        }

        private void Load()
        {
            // Current save data wins; the legacy file is the fallback, and a failed read yields an
            // empty JSONObject, so savedData is never null below.
            var savedData = SaveManager.SaveData.LocalData ?? LoadOldSave();

            // Missing keys become empty strings, so the matching IsGameCenterConnected and
            // IsGooglePlayConnected checks return false.
            _gameCenterId = !savedData.HasField(GameCenterIdKey) ? string.Empty : savedData[GameCenterIdKey].str;
            _googlePlayId = !savedData.HasField(GooglePlayIdKey) ? string.Empty : savedData[GooglePlayIdKey].str;
            // The Facebook block is read from the nested object that PrepareDataForSave writes
            // under the same key.
            FacebookManager = !savedData.HasField(FacebookManager.LocalDataKey)
                ? new FacebookManager()
                : new FacebookManager(savedData[FacebookManager.LocalDataKey]);
        }

        public static JSONObject LoadOldSave()
        {
            Debug.Log("Loading old save local data");
            // Any exception while reading or parsing the file is swallowed and an empty JSONObject
            // is returned, so callers get no error.
            try
            {
                return new JSONObject(File.ReadAllText(FilePath));
            }
            catch (Exception)
            {
                //Ignore
            }

            return new JSONObject();
        }

        public JSONObject PrepareDataForSave()
        {
            // Writes the same keys that Load reads, so saving and loading again restores these
            // values.
            var savedData = new JSONObject(JSONObject.Type.OBJECT);

            savedData.AddField(GameCenterIdKey, _gameCenterId);
            savedData.AddField(GooglePlayIdKey, _googlePlayId);
            // Nested as its own JSON object, which the FacebookManager(JSONObject) constructor
            // expects when loading.
            savedData.AddField(FacebookManager.LocalDataKey, FacebookManager.ToJson());

            return savedData;
        }

        public static void DeleteOldSaveFile()
        {
            try
            {
                // Deletion is best-effort: any IO exception is ignored and callers get no failure
                // signal.
                if (File.Exists(FilePath)) File.Delete(FilePath);
            }
            catch (Exception)
            {
                //Ignore
            }
        }
    }
}
