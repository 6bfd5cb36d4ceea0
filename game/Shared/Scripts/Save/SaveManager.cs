/*
 * Keeps one combined save of player progress, map progress and request data in a file in the app's
 * persistent data folder, and mirrors it to cloud key-value storage when that storage is ready.
 * Initialize builds the two save controllers before loading, because LoadAll asks them about
 * legacy files. Loading tries the combined file first, then merges the older per-controller files,
 * and otherwise starts from an empty SaveData. SaveAll serializes the current state, writes the
 * file, uploads the same text and then deletes the legacy files.
 */
using System;
using Welvalin.App.Server.Managers;
using Welvalin.Services.CloudService;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Save.Controllers;
using Welvalin.Shared.Scripts.Save.JsonStructures;
using UnityEngine;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Utils;
using Welvalin.Tutorial;
using Welvalin.Utils;


namespace Welvalin.Shared.Scripts.Save
{
    /// <summary>
    /// Отвечает за загрузку и сохранение данных игры
    /// </summary>
    public class SaveManager : AbstractGameManager
    {
        public PlayerSaveController PlayerSaveController { get; private set; }
        public MapSaveController MapSaveController { get; private set; }
        public SaveData SaveData { get; private set; }

        private const string SaveFileName = "Save.dat";
        /// <summary>
        /// Built from the persistent data folder on every access, and it is the one path used to
        /// read, write, check and delete the save file.
        /// </summary>
        private static string SerializedSavePath { get { return Application.persistentDataPath + "/" + SaveFileName; } }

        /// <summary>
        /// Callers can switch saving off, but only this class reads the flag, and SaveAll does
        /// nothing while it is false.
        /// </summary>
        public bool IsSaveAllowed { private get; set; }

        protected override void Initialize()
        {
            MapSaveController = new MapSaveController();
            PlayerSaveController = new PlayerSaveController();
            IsSaveAllowed = true;
            LoadAll();
        }

        public void SaveAll()
        {
            Debug.Log("Trying to save Game, IsSaveAllowed = " + this.IsSaveAllowed);
            // Both the local flag and the tutorial must allow saving, or nothing is written,
            // uploaded or deleted.
            if (!this.IsSaveAllowed || !MonoSingleton<TutorialController>.Instance.IsSaveAllowed())
            {
                return;
            }
            try
            {
                JSONObject mapData = new JSONObject();
                JSONObject playerData = new JSONObject();
                JSONObject requestsData = RequestsManager.Instance.LocalDataManager.PrepareDataForSave();
                if (MonoSingleton<TutorialController>.Instance.IsSaveAllowed())
                {
                    mapData = this.MapSaveController.PrepareDataForSave();
                    playerData = this.PlayerSaveController.PrepareDataForSave();
                }
                SaveData content = new SaveData(playerData, mapData, requestsData, Game.GameVersion.BundleVersion);
                string textContent = content.ToString();
                bool isFileSaved = SaveDataToFile(textContent);
                // The cloud gets the plain text, while the local file gets the extra StringUtils
                // serialization applied in SaveDataToFile.
                if (MonoSingleton<CloudService>.Instance.IsKeyValueInitialized)
                {
                    CloudService.SaveToCloud(textContent);
                }
                // Runs only after the file write and the cloud step, so the legacy files are
                // removed once the combined save has been written.
                if (isFileSaved)
                {
                    this.RemoveOldSaveFiles();
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message);
            }
        }
        /// <summary>
        /// Replaces the whole file with the StringUtils-serialized text, and errors are logged
        /// rather than thrown; tells whether the file was written.
        /// </summary>
        public static bool SaveDataToFile(string content)
        {
            try
            {
                content = StringUtils.SerializeToString(content);
                System.IO.File.WriteAllText(SerializedSavePath, content);
                return true;
            }
            catch (Exception ex)
            {
                Debug.LogError("Error while saving data to file: " + ex.Message);
                return false;
            }
        }
        public static bool IsSaveFileExists()
        {
            return System.IO.File.Exists(SerializedSavePath);
        }
        public static void RemoveSaveFile()
        {
            try
            {
                if (IsSaveFileExists())
                {
                    System.IO.File.Delete(SerializedSavePath);
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Undoes SaveDataToFile's serialization, and if that step throws, an empty SaveData is
        /// returned instead.
        /// </summary>
        public static SaveData CreateSaveDataFromString(string data)
        {
            try
            {
                data = StringUtils.DeserializeFromString<string>(data);
            }
            catch (Exception ex)
            {
                Debug.LogError("Error while deserializing save file: " + ex.Message);
                return new SaveData();
            }
            return new SaveData(data);
        }
        private void RemoveOldSaveFiles()
        {
            this.PlayerSaveController.DeleteOldSaveFile();
            this.MapSaveController.DeleteOldSaveFile();
            LocalDataManager.DeleteOldSaveFile();
        }
        /// <summary>
        /// The early returns keep the last line from replacing a loaded result, and any exception
        /// while reading also ends in a fresh SaveData.
        /// </summary>
        private void LoadAll()
        {
            try
            {
                Debug.Log("Has SerializedSavePath: " + System.IO.File.Exists(SerializedSavePath));
                if (System.IO.File.Exists(SerializedSavePath))
                {
                    string loadString = System.IO.File.ReadAllText(SerializedSavePath);
                    this.SaveData = CreateSaveDataFromString(loadString);
                    return;
                }
                Debug.Log("Old save files exists: " + (this.PlayerSaveController.IsSaveFileExists() && this.MapSaveController.IsSaveFileExists()));
                // Migration needs both the legacy player file and the legacy map file, so if only
                // one exists the game starts with empty data.
                if (this.PlayerSaveController.IsSaveFileExists() && this.MapSaveController.IsSaveFileExists())
                {
                    this.SaveData = new SaveData(this.PlayerSaveController.LoadOldSave(), this.MapSaveController.LoadOldSave(), LocalDataManager.LoadOldSave(), Game.GameVersion.BundleVersion);
                    return;
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message);
            }
            this.SaveData = new SaveData();
        }
    }
}
