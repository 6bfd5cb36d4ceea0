/*
 * Keeps one game save string under a single key in the Voxel Busters cloud key-value store and
 * offers to restore it at startup. StartCloudServiceLogin subscribes to the store's events and
 * starts initialisation, and a successful initialisation or an account change calls
 * TryToLoadSaveFromCloud. That check acts only when no local save file exists, the cloud holds a
 * non-empty save and no restore is in progress. It then opens CloudSaveFoundModal, whose outcome
 * either writes the save to disk and reloads the game or lets loading continue.
 */
using System;
using Welvalin.Shared.Scripts.Save;
using Welvalin.Shared.Scripts.Save.JsonStructures;
using Welvalin.Shared.Utils;
using UnityEngine;
using VoxelBusters.NativePlugins;

namespace Welvalin.Services.CloudService
{
    public class CloudService : MonoSingleton<CloudService>
    {
        [SerializeField] private CloudSaveFoundModal _cloudSaveFoundModal;
        [SerializeField] private ConfirmSaveLoadModal _confirmSaveLoadModal;

        private bool _isLoadingFromCloud;

        public bool IsKeyValueInitialized { get; private set; }
        private const string SaveKey = "WelvalinSave";

        public static void SaveToCloud(string content)
        {
            NPBinding.CloudServices.SetString(SaveKey, content);
            // Every write is followed by a synchronisation request; content must be non-null
            // because the log line reads its length.
            NPBinding.CloudServices.Synchronise();
            Debug.LogFormat("[CloudService] Save key = {0}, content length = {1} ", SaveKey, content.Length);
        }

        public static void RemoveFromCloud()
        {
            NPBinding.CloudServices.RemoveKey(SaveKey);
        }

        private static bool HasSaveInCloud()
        {
            // A missing key and an empty string both count as no save.
            return !string.IsNullOrEmpty(NPBinding.CloudServices.GetString(SaveKey));
        }

        private static string LoadFromCloud()
        {
            var content = NPBinding.CloudServices.GetString(SaveKey);
            // Only called after HasSaveInCloud succeeds, so content is non-empty here.
            Debug.LogFormat("[CloudService] Load from key = {0}, content length = {1} ", SaveKey, content.Length);
            return content;
        }

        private void CloudServicesOnKeyValueStoreDidChangeExternallyEvent(
            eCloudDataStoreValueChangeReason reason, string[] changedKeys)
        {
            switch (reason)
            {
                case eCloudDataStoreValueChangeReason.SERVER_CHANGE:
                    Debug.Log("[CloudService] another instance of your app using same cloud service account, uploads a new value.");
                    break;
                case eCloudDataStoreValueChangeReason.INITIAL_SYNC_CHANGE:
                    Debug.Log("[CloudService] an attempt to write to key-value storage was discarded because an initial download from cloud server has not yet happened");
                    break;
                case eCloudDataStoreValueChangeReason.QUOTA_VIOLATION_CHANGE:
                    Debug.Log("[CloudService] your app’s key-value store has exceeded its space quota on the cloud server");
                    break;
                case eCloudDataStoreValueChangeReason.ACCOUNT_CHANGE:
                    Debug.Log("[CloudService] user has changed the cloud service account. The keys and values in the local key-value store have been replaced with those from the new account.");
                    // Only an account change triggers a restore attempt; other reasons are just
                    // logged, and an unlisted reason throws ArgumentOutOfRangeException.
                    TryToLoadSaveFromCloud();
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(reason), reason, null);
            }
        }

        private void OnKeyValueStoreInitialised(bool success)
        {
            // Records the result before the early return, so IsKeyValueInitialized is false after
            // a failed initialisation.
            IsKeyValueInitialized = success;
            if (!success)
            {
                Debug.Log("[CloudService] Was not initialized");
                return;
            }

            Debug.Log("[CloudService] Key-Value storage initialized");
            TryToLoadSaveFromCloud();
        }

        private void TryToLoadSaveFromCloud()
        {
            if (SaveManager.IsSaveFileExists() || !HasSaveInCloud() || _isLoadingFromCloud)
            {
                return;
            }

            // Nothing in this class clears the flag, so at most one restore prompt is shown per
            // instance.
            _isLoadingFromCloud = true;

            var saveData = new SaveData(LoadFromCloud());

            _cloudSaveFoundModal.Show(saveData, () => {
                // An unfilled save is not written, but the game reloads either way.
                if (saveData.IsFilled())
                {
                    SaveManager.SaveDataToFile(saveData.ToString());    
                }
                
                SplashScreen.SplashScreen.Instance.ReloadGame();
            }, () => SplashScreen.SplashScreen.Instance.ContinueGameLoading(), _confirmSaveLoadModal);
        }

        public void StartCloudServiceLogin()
        {
            // Handlers are attached before Initialise is called, so a result reported during that
            // call still reaches them.
            CloudServices.KeyValueStoreDidInitialiseEvent += OnKeyValueStoreInitialised;
            CloudServices.KeyValueStoreDidChangeExternallyEvent +=
                CloudServicesOnKeyValueStoreDidChangeExternallyEvent;
            Debug.Log("[CloudService] Trying to initialize...");
            NPBinding.CloudServices.Initialise();
        }

        private void OnDisable()
        {
            // Detaches both static event handlers when the component is disabled.
            CloudServices.KeyValueStoreDidInitialiseEvent -= OnKeyValueStoreInitialised;
            CloudServices.KeyValueStoreDidChangeExternallyEvent -= CloudServicesOnKeyValueStoreDidChangeExternallyEvent;
        }
    }
}
