/*
 * Runs the start-up sequence as a Unity coroutine. It sets the frame rate and the saved language,
 * starts social login, then in Loading optionally resets the game managers and waits for the GDPR
 * modal. After that it starts cloud login, loads and migrates game data, and opens the last
 * episode or level 1 depending on tutorial progress. Finally it counts launches in PlayerPrefs,
 * uses the count to send first-start and second-start analytics events, and logs the build
 * version.
 */
using System.Collections;
using I2.Loc;
using Welvalin.App.Server.Managers;
using Welvalin.Services;
using Welvalin.Services.CloudService;
using Welvalin.Services.DevToDevStatistic;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Utils;
using Welvalin.SplashScreen;
using Welvalin.Tutorial;
using UnityEngine;

namespace Welvalin.StartScene
{
    public class StartScene : MonoBehaviour
    {
        private enum LocalizationLanguage
        {
            Russian = 1,
            English,
            SimplifiedChinese,
            TraditionalChinese,
            German,
            French,
            Spanish,
            Italian
        }

        [SerializeField] private GdprModal _gdprModal;
        [SerializeField] private LocalizationLanguage _localizationLanguage;

        /// <summary>
        /// PlayerPrefs key for a launch count that persists across runs and is incremented once per
        /// Loading pass.
        /// </summary>
        private const string LaunchCounterKey = "LaunchCounter";

        /// <summary>
        /// Holds Loading in its wait loop; set while the GDPR modal is open and cleared by the
        /// modal's callback.
        /// </summary>
        private bool _blockLoading;

        /// <summary>
        /// Unity runs an IEnumerator Start as a coroutine, so yielding Loading spreads the whole
        /// sequence over as many frames as it needs.
        /// </summary>
        private IEnumerator Start()
        {
            InitApplication();
            MonoSingleton<RequestsManager>.Instance.StartSocialLogin();
            yield return Loading();
        }

        private IEnumerator Loading()
        {
            // The reset flag is cleared right after Game.Reset so that a later Loading pass does
            // not reset the managers again unless the splash screen sets the flag anew.
            if (MonoSingleton<SplashScreen.SplashScreen>.Instance.ResetManagers)
            {
                _blockLoading = false;
                Game.Reset();
                MonoSingleton<SplashScreen.SplashScreen>.Instance.ResetManagers = false;
            }

            if (_gdprModal.NeedToShow())
            {
                _blockLoading = true;
                _gdprModal.Show(() => { _blockLoading = false; });
            }

            // Polls once per frame; if the modal callback never runs, loading never continues past
            // this point.
            while (_blockLoading)
            {
                yield return null;
            }
            
            MonoSingleton<CloudService>.Instance.StartCloudServiceLogin();
            // Migration runs only after the load has finished, because it works on the data just
            // loaded.
            yield return Game.LoadData();
            yield return Game.MigrateLoadedData();
            
            MonoSingleton<SplashScreen.SplashScreen>.Instance.StartOpening();

            if (MonoSingleton<TutorialController>.Instance.IsFirstTutorialBlockCompleted())
            {
                Game.SceneManager.LoadLastEpisode();
            }
            else
            {
                Game.SceneManager.LoadLevel(1);
            }
            
            // Worked example: on a fresh install there is no key, so the count starts at 0 and
            // becomes 1. If the last opened house id is also 0, TrackNPE is stored and the
            // first-start event is sent. On the next launch the count becomes 2 and, because
            // TrackNPE exists, the second-start event is sent.
            bool noProgress = Game.MapManager.GetLastOpenedHouseId() == 0;
            int launchCounter = !PlayerPrefs.HasKey(LaunchCounterKey) ? 0 : PlayerPrefs.GetInt(LaunchCounterKey);
            launchCounter++;
            if (noProgress && launchCounter == 1)
            {
                PlayerPrefs.SetInt("TrackNPE", 1);
                MonoSingleton<DevToDevController>.Instance.SendNpe_FirstStart();
            }

            if (PlayerPrefs.HasKey("TrackNPE") && launchCounter == 2)
            {
                MonoSingleton<DevToDevController>.Instance.SendNpe_SecondStart();
            }

            // Saved only after both checks, so each check sees this launch's number.
            PlayerPrefs.SetInt(LaunchCounterKey, launchCounter);
            Debug.Log($"Version = {Game.GameVersion.BundleVersion} ({Game.GameVersion.BuildNumber})");
        }

        private void InitApplication()
        {
            // A vSyncCount of 0 or below gives -1, the platform default rate; any positive
            // vSyncCount caps the rate at 60.
            Application.targetFrameRate = QualitySettings.vSyncCount <= 0 ? -1 : 60;
            
            // A language code stored earlier under "Language" overrides the I2 localization
            // default.
            if (PlayerPrefs.HasKey("Language"))
            {
                LocalizationManager.CurrentLanguageCode = PlayerPrefs.GetString("Language");
            }
        }
    }
}
