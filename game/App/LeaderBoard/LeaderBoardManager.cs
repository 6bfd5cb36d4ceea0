/*
 * Singleton that reports scores to a single leaderboard and shows it through the NPBinding game
 * services. Config.LeaderBoardId serves as the global id and as both the iOS and Android ids.
 * InitializeLeaderBoards registers that metadata and sets the flag PostScoreOnLeaderBoard checks,
 * so scores posted before it are dropped silently. ShowLeaderBordUi needs the player authenticated
 * through RequestsManager; otherwise it starts authentication and returns without showing the
 * leaderboard, so it must be called again afterwards. Awake sets the base _isDontDestroyOnLoad
 * flag before calling base.Awake.
 */
using Welvalin.App.Server.Managers;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Utils;
using UnityEngine;
using VoxelBusters.NativePlugins;
using VoxelBusters.Utility;

namespace Welvalin.App.LeaderBoard {
    public class LeaderBoardManager : MonoSingleton<LeaderBoardManager> {
        bool _loginSuccessful;

        const string LogPrefix = "[LeaderBoard]: ";

        public void InitializeLeaderBoards() {
            var socialAdapter = NPBinding.GameServices;
            socialAdapter.SetLeaderboardMetadataCollection(GenerateLeaderboardMetadata());
            _loginSuccessful = true;
            Debug.Log(LogPrefix + "Initialized");
        }

        public void PostScoreOnLeaderBoard(int score) {
            if (!_loginSuccessful) {
                return;
            }

            // The callback only logs. It captures score so the success log shows the value that
            // was sent, and a failed report is not retried.
            NPBinding.GameServices.ReportScoreWithGlobalID(Config.LeaderBoardId, score, delegate (bool success, string error) {
                if (success) {
                    Debug.Log(LogPrefix + string.Format("Request to report score to leaderboard with GID= {0} finished successfully.", Config.LeaderBoardId));
                    Debug.Log(LogPrefix + string.Format("New score= {0}.", score));
                } else {
                    Debug.Log(LogPrefix + string.Format("Request to report score to leaderboard with GID= {0} failed.", Config.LeaderBoardId));
                    Debug.Log(LogPrefix + string.Format("Error= {0}.", error.GetPrintableString()));
                }
            });
        }

        public void ShowLeaderBordUi() {
            if (!MonoSingleton<RequestsManager>.Instance.IsAuthenticatedToSocialPlatform) {
                MonoSingleton<RequestsManager>.Instance.TryToAuthenticate();
                return;
            }
            // The callback runs when the view is dismissed and logs the error text every time.
            NPBinding.GameServices.ShowLeaderboardUIWithGlobalID(Config.LeaderBoardId, eLeaderboardTimeScope.ALL_TIME, delegate (string error) {
                Debug.Log("Leaderboard view dismissed.");
                Debug.Log(string.Format("Error= {0}.", error.GetPrintableString()));
            });
        }

        protected override void Awake() {
            _isDontDestroyOnLoad = true;
            base.Awake();
        }

        static LeaderboardMetadata[] GenerateLeaderboardMetadata() {
            // Exactly one leaderboard is registered.
            var metadata = new LeaderboardMetadata[1];

            // Please make sure that Global ID provide here matches with the one created on iTunes.
            metadata[0] = new LeaderboardMetadata {
                GlobalID = Config.LeaderBoardId,
                PlatformIDs = new[] {
                    // On iOS, use below API to set leaderboard ID created on itunes connect for respective leaderboards.
                    PlatformValue.IOS(Config.LeaderBoardId),
                    // On Android, use below API to set leaderboard ID created in google play console for respective leaderboards.
                    PlatformValue.Android(Config.LeaderBoardId)
                }
            };

            return metadata;
        }
    }
}
