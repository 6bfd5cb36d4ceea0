/*
 * Static home of the game's managers: LoadData builds them across three frames, MigrateLoadedData
 * then upgrades a save whose version differs from the bundle's, and Reset resets six singletons
 * and clears the managers. SaveManager acts as the loaded flag. While it is set, LoadData returns
 * at once. Config lives for the whole run; GameVersion is replaced on each load.
 */
using System;
using System.Collections;
using Welvalin.App;
using Welvalin.App.Advertising;
using Welvalin.App.RateApp;
using Welvalin.App.Server.Managers;
using Welvalin.Dialogs;
using Welvalin.EventSystem;
using Welvalin.Managers;
using Welvalin.Map.Scripts.Controllers;
using Welvalin.Music;
using Welvalin.Quests.Behaviour;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Scripts.Save;
using Welvalin.Shared.Scripts.Save.MIgrations;
using Welvalin.Shared.Scripts.Settings;
using Welvalin.Shared.Utils;
using Welvalin.Tutorial;

namespace Welvalin.Shared.Scripts
{
    /// <summary>
    /// The game's managers and settings. LoadData creates and initialises the managers in the order their
    /// code needs (the save before the map, the map before the player); Reset drops them so that the
    /// next LoadData builds them again.
    /// </summary>
    public static class Game
    {
        /// <summary>
        /// Created once with the class and never replaced, unlike the managers.
        /// </summary>
        public static GameConfig Config { get; } = new GameConfig();
        public static GameVersion GameVersion { get; private set; }
        public static SaveManager SaveManager { get; private set; }
        public static SceneManager SceneManager { get; private set; }
        public static MapManager MapManager { get; private set; }
        public static PlayerManager Player { get; private set; }
        public static PurchaseManager PurchaseManager { get; private set; }
        public static AdvertisingManager AdvertisingManager { get; private set; }

        private static RateAppManager _rateAppManager;

        /// <summary>
        /// Run in array order by MigrateLoadedData, with a frame yielded after each one.
        /// </summary>
        private static readonly IMigration[] Migrations = { new MigrateTo120() };

        /// <summary>
        /// Seconds since the Unix epoch in UTC, cut down to int.
        /// </summary>
        public static int CurrentUnixTimestamp()
        {
            return (int) DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        /// <summary>
        /// Coroutine: each yield return null ends a frame, splitting the work into three frames.
        /// AdvertisingManager reads MapManager.SettingsController, so MapManager must be
        /// initialised before it. SaveManager is set first, so a second call, even while the first
        /// is still running, ends at once.
        /// </summary>
        public static IEnumerator LoadData()
        {
            if (SaveManager != null)
            {
                yield break;
            }

            GameVersion = new GameVersion();
            SaveManager = new SaveManager();
            SaveManager.Init();
            yield return null;

            SceneManager = new SceneManager();
            SceneManager.Init();
            MapManager = new MapManager();
            MapManager.Init();
            yield return null;

            Player = new PlayerManager();
            Player.Init();
            PurchaseManager = new PurchaseManager();
            PurchaseManager.Init();
            AdvertisingManager = new AdvertisingManager(MapManager.SettingsController.MarketingSettings);
            _rateAppManager = new RateAppManager();
            _rateAppManager.Init();
        }

        /// <summary>
        /// Needs LoadData to have finished, since it reads SaveManager and GameVersion. A version
        /// mismatch runs every migration, whatever version the save came from, and saves once at
        /// the end.
        /// </summary>
        public static IEnumerator MigrateLoadedData()
        {
            if (SaveManager.SaveData.SaveVersion == GameVersion.BundleVersion)
            {
                yield break;
            }

            foreach (IMigration migration in Migrations)
            {
                migration.Migrate();
                yield return null;
            }

            SaveManager.SaveAll();
        }

        /// <summary>
        /// Resets the singletons first, then clears the managers. Clearing SaveManager is what lets
        /// the next LoadData build again; GameVersion is left as is.
        /// </summary>
        public static void Reset()
        {
            MonoSingleton<MessagingSystem>.Instance.ResetInstance();
            MonoSingleton<TutorialController>.Instance.ResetInstance();
            MonoSingleton<QuestController>.Instance.ResetInstance();
            MonoSingleton<DialogsController>.Instance.ResetInstance();
            MonoSingleton<MusicController>.Instance.ResetInstance();
            MonoSingleton<RequestsManager>.Instance.ResetInstance();

            SaveManager = null;
            SceneManager = null;
            MapManager = null;
            Player = null;
            PurchaseManager = null;
            AdvertisingManager = null;
            _rateAppManager = null;
        }
    }
}
