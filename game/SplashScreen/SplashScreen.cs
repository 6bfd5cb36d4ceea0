/*
 * The splash shown while a scene loads. It lives across scene loads, loads the episode with its
 * GUI scene or a level, waits while loading is paused (the cloud-save dialog), and once the scene
 * is loaded announces it: the scene-loaded message, then the splash-screen-open message.
 * ReloadGame starts the game over from the Start scene with the managers rebuilt.
 */
using System.Collections;
using System.Linq;
using I2.Loc;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Welvalin.SplashScreen
{
    public class SplashScreen : MonoSingleton<SplashScreen>
    {
        [SerializeField] private Canvas _canvas;
        [SerializeField] private Image _image;
        [SerializeField] private SplashScreenSprite[] _splashScreenSprites = new SplashScreenSprite[0];

        /// <summary>
        /// Stays true from LoadScene until the Loading coroutine finishes. While it is true, a
        /// LoadScene call without force is ignored.
        /// </summary>
        private bool _isLoading;
        /// <summary>
        /// Only checked before the scene load starts. Setting it once LoadSceneAsync has begun does
        /// not hold back that load.
        /// </summary>
        private bool _isLoadingPaused;

        /// <summary>
        /// Set by ReloadGame. Nothing in this class clears it.
        /// </summary>
        public bool ResetManagers { get; set; }

        protected override void Awake()
        {
            // Set before base.Awake so the flag is already in place when the base class runs.
            _isDontDestroyOnLoad = true;
            base.Awake();
        }

        public void StartOpening()
        {
            // Picks the entry for the configured publisher, then the sprite for the current
            // language. If no language sprite matches, the entry's default sprite is used. A
            // missing LocalizedSprites array counts as empty.
            var splash = _splashScreenSprites.FirstOrDefault(s => s.PublisherType == Game.Config.PublisherType);
            var localized = (splash.LocalizedSprites ?? new LocalizedSprite[0])
                .FirstOrDefault(s => s.SystemLanguageCode == LocalizationManager.CurrentLanguageCode);
            _image.sprite = localized.Sprite != null ? localized.Sprite : splash.DefaultSprite;
            _canvas.gameObject.SetActive(true);
        }

        public void LoadScene(string sceneName, string guiSceneName, bool force)
        {
            if (_isLoading)
            {
                if (!force)
                {
                    return;
                }

                // A forced load stops the running Loading coroutine, and every other coroutine on
                // this component, so only the newest load announces itself.
                StopAllCoroutines();
            }

            _isLoading = true;
            _canvas.gameObject.SetActive(true);
            StartCoroutine(Loading(sceneName, guiSceneName));
        }

        public void PauseGameLoading()
        {
            _isLoadingPaused = true;
        }

        public void ContinueGameLoading()
        {
            _isLoadingPaused = false;
        }

        public void ReloadGame()
        {
            ResetManagers = true;
            _isLoadingPaused = false;
            // An empty GUI scene name loads only the Start scene. The pause flag is cleared first
            // and the load is forced, so it replaces any load in progress and is not held back.
            LoadScene(Shared.Scripts.Managers.SceneManager.StartSceneName, "", true);
        }

        private IEnumerator Loading(string sceneName, string guiSceneName)
        {
            while (_isLoadingPaused)
            {
                yield return null;
            }

            // A single-mode load replaces the open scenes, so the GUI scene must be added
            // afterwards on top of it.
            yield return UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName);
            if (!string.IsNullOrEmpty(guiSceneName))
            {
                yield return UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(guiSceneName, LoadSceneMode.Additive);
            }

            // Messages are enqueued only after both loads finish and the canvas is hidden, with
            // scene-loaded first.
            _isLoading = false;
            _canvas.gameObject.SetActive(false);
            MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new OnSceneLoadedMessage(sceneName));
            MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new SpalashScreeOpenMessage());
        }
    }
}
