/*
 * Singleton component for connectivity and platform sign-in. It lazily owns a LocalDataManager and
 * drops it on reset, so the next access reloads from current save data. It checks network
 * reachability for callers and starts authentication with the native game services through
 * NPBinding. After a successful sign-in it initializes leaderboards and achievements, sets
 * IsAuthenticatedToSocialPlatform and stores the platform user identifier in LocalDataManager. It
 * also saves all data when the app is paused outside the start scene.
 */
using System;
using System.Collections;
using Welvalin.App.Achievments;
using Welvalin.App.LeaderBoard;
using Welvalin.Shared.Utils;
using UnityEngine;
using static Welvalin.Shared.Scripts.Game;
using VoxelBusters.NativePlugins;

namespace Welvalin.App.Server.Managers
{
    public class RequestsManager : MonoSingleton<RequestsManager>
    {
        private LocalDataManager _localDataManager;

        public bool IsAuthenticatedToSocialPlatform { get; private set; }

        public LocalDataManager LocalDataManager
        {
            get { return _localDataManager ?? (_localDataManager = new LocalDataManager()); }
        }

        /// <summary>
        /// Clearing the cached instance forces a fresh LocalDataManager, and so a fresh Load, on
        /// next access.
        /// </summary>
        protected override void OnReset()
        {
            _localDataManager = null;
        }

        public void CheckInternetAccessAndDo(Action internetEnabledAction, Action internetDisabledAction)
        {
            CheckInternetAccess(internetEnabledAction, internetDisabledAction);
        }

        public void StartSocialLogin()
        {
            StartCoroutine(LoginToSocial());
        }

        /// <summary>
        /// Returns true only when an authentication request was started; the result of sign-in
        /// arrives later in the callback. It returns false when game services are unavailable or
        /// the user is already signed in.
        /// </summary>
        public bool TryToAuthenticate()
        {
            if (!NPBinding.GameServices.IsAvailable())
            {
                Debug.Log("[Social]: Is Not Available.");
                return false;
            }

            Debug.Log("[Social]:  GameServices are available.");

            if (NPBinding.GameServices.LocalUser.IsAuthenticated)
            {
                Debug.Log("[Social]: User already authenticated");
                return false;
            }

            Debug.Log("[Social]: Trying login to social");
            NPBinding.GameServices.LocalUser.Authenticate(delegate(bool success, string error)
            {
                // A failed result is ignored when the local user is already authenticated, and the
                // sign-in still goes through the success steps.
                if (!success && !NPBinding.GameServices.LocalUser.IsAuthenticated)
                {
                    Debug.Log("[Social]: Can't authenticate user: " + error);
                    return;
                }

                Debug.Log("[Social]: Authenticate successfully.");

                // Steps run in order inside one try; an exception in leaderboard or achievement
                // setup is logged and skips the later steps, including the authenticated flag and
                // identifier.
                try
                {
                    LeaderBoardManager.Instance.InitializeLeaderBoards();
                    AchievmentsManager.Instance.InitializeAchievments();
                    IsAuthenticatedToSocialPlatform = true;
                    LocalDataManager.SetSocialIdentifier(NPBinding.GameServices.LocalUser.Identifier);
                }
                catch (Exception ex)
                {
                    Debug.Log(ex.Message);
                }
            });
            return true;
        }


        /// <summary>
        /// The coroutine does not wait for sign-in to finish: it ends at once when no request
        /// starts, and otherwise yields a single value.
        /// </summary>
        private IEnumerator LoginToSocial()
        {
            if (!TryToAuthenticate())
            {
                yield break;
            }

            yield return true;
        }

        private void OnApplicationPause(bool paused)
        {
            // Saves only when the app is going into pause, not on resume, and never while the
            // start scene is loaded.
            if (!paused || SceneManager.IsStartSceneLoaded()) return;

            SaveManager.SaveAll();
        }

        private void CheckInternetAccess(Action internetEnabledAction, Action internetDisabledAction)
        {
            // Only NotReachable goes to the disabled action; any carrier or local network
            // reachability counts as enabled.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                internetDisabledAction();
            }
            else
            {
                internetEnabledAction();
            }
        }
    }
}
