// Stand-in for Voxel Busters Native Plugins' game services (Game Center / Google Play Games): sign-in answers after a
// short wait of engine time, as a platform's round trip does, not signed in unless a test accepts it; keeps the
// metadata, progress and scores it was given.
using System;
using System.Collections.Generic;
using UnityEngine;
using VoxelBusters.NativePlugins.GameServices;

namespace VoxelBusters.NativePlugins.GameServices
{
    public delegate void GameServiceViewClosed(string error);
}

namespace VoxelBusters.NativePlugins
{
    public delegate void AuthenticationCompletion(bool success, string error);
    public delegate void ReportProgressCompletion(bool success, string error);
    public delegate void ReportScoreCompletion(bool success, string error);
    public delegate void LoadAchievementDescriptionsCompletion(AchievementDescription[] descriptions, string error);
    public delegate void LoadAchievementsCompletion(Achievement[] achievements, string error);

    public enum eLeaderboardTimeScope { TODAY, WEEK, ALL_TIME }

    public class PlatformValue
    {
        public RuntimePlatform Platform { get; private set; }
        public string Value { get; private set; }

        public enum RuntimePlatform { IOS, ANDROID }

        public static PlatformValue IOS(string value) => new PlatformValue { Platform = RuntimePlatform.IOS, Value = value };
        public static PlatformValue Android(string value) => new PlatformValue { Platform = RuntimePlatform.ANDROID, Value = value };
    }

    public class AchievementMetadata
    {
        public string GlobalID;
        public PlatformValue[] PlatformIDs;
    }

    public class LeaderboardMetadata
    {
        public string GlobalID;
        public PlatformValue[] PlatformIDs;
    }

    public class AchievementDescription
    {
        public string Identifier { get; internal set; }
        public string Title { get; internal set; } = "";
        public string AchievedDescription { get; internal set; } = "";
        public string UnachievedDescription { get; internal set; } = "";
    }

    public class Achievement
    {
        public string Identifier { get; internal set; }
        public double PercentageCompleted { get; internal set; }
        public bool Completed => PercentageCompleted >= 100;
    }

    public class LocalUser
    {
        public const string NotSignedIn = "The local user is not signed in.";
        /// <summary>Seconds of engine time before a sign-in is answered.</summary>
        public const float SignInDelay = 1f;

        static readonly List<(float time, Action answer)> Pending = new List<(float, Action)>();

        public bool SignInAccepted { get; set; }
        public bool IsAuthenticated { get; private set; }
        public string Identifier { get; set; } = "";

        static LocalUser()
        {
            Engine.Updating += () =>
            {
                foreach (var pending in Pending.ToArray())
                {
                    if (pending.time > Time.unscaledTime) continue;
                    Pending.Remove(pending);
                    Engine.Guard(pending.answer);
                }
            };
            Engine.Resetting += Pending.Clear;
        }

        public void Authenticate(AuthenticationCompletion onCompletion)
        {
            Pending.Add((Time.unscaledTime + SignInDelay, () =>
            {
                IsAuthenticated = SignInAccepted;
                onCompletion?.Invoke(IsAuthenticated, IsAuthenticated ? null : NotSignedIn);
            }));
        }
    }

    public class GameService
    {
        public bool Available { get; set; } = true;
        public LocalUser LocalUser { get; } = new LocalUser();
        public AchievementMetadata[] AchievementMetadata { get; private set; } = new AchievementMetadata[0];
        public LeaderboardMetadata[] LeaderboardMetadata { get; private set; } = new LeaderboardMetadata[0];
        public readonly Dictionary<string, double> Progress = new Dictionary<string, double>();
        public readonly Dictionary<string, long> Scores = new Dictionary<string, long>();
        public int AchievementsUIShown { get; private set; }
        public int LeaderboardUIShown { get; private set; }

        string Error => LocalUser.IsAuthenticated ? null : LocalUser.NotSignedIn;

        public bool IsAvailable() => Available;

        public void SetAchievementMetadataCollection(AchievementMetadata[] metadata) => AchievementMetadata = metadata;

        public void SetLeaderboardMetadataCollection(LeaderboardMetadata[] metadata) => LeaderboardMetadata = metadata;

        public void LoadAchievementDescriptions(LoadAchievementDescriptionsCompletion onCompletion)
        {
            if (!LocalUser.IsAuthenticated)
            {
                onCompletion?.Invoke(null, Error);
                return;
            }
            var descriptions = new List<AchievementDescription>();
            // Each description carries only the metadata's global ID with blank texts, where the
            // plugin fills them from the platform.
            foreach (var metadata in AchievementMetadata)
                descriptions.Add(new AchievementDescription { Identifier = metadata.GlobalID });
            onCompletion?.Invoke(descriptions.ToArray(), null);
        }

        public void LoadAchievements(LoadAchievementsCompletion onCompletion)
        {
            if (!LocalUser.IsAuthenticated)
            {
                onCompletion?.Invoke(null, Error);
                return;
            }
            var achievements = new List<Achievement>();
            // Achievements come only from progress reported to this object since it was made, not
            // from the platform.
            foreach (var progress in Progress)
                achievements.Add(new Achievement { Identifier = progress.Key, PercentageCompleted = progress.Value });
            onCompletion?.Invoke(achievements.ToArray(), null);
        }

        public void ReportProgressWithGlobalID(string globalID, double progress, ReportProgressCompletion onCompletion)
        {
            if (LocalUser.IsAuthenticated) Progress[globalID] = progress;
            onCompletion?.Invoke(LocalUser.IsAuthenticated, Error);
        }

        public void ReportScoreWithGlobalID(string globalID, long score, ReportScoreCompletion onCompletion)
        {
            if (LocalUser.IsAuthenticated) Scores[globalID] = score;
            onCompletion?.Invoke(LocalUser.IsAuthenticated, Error);
        }

        public void ShowAchievementsUI(GameServiceViewClosed onCompletion)
        {
            // The call is counted and the callback runs at once instead of opening a view, where
            // the plugin calls back when the player closes it.
            if (LocalUser.IsAuthenticated) AchievementsUIShown++;
            onCompletion?.Invoke(Error);
        }

        /// <summary>
        /// globalID and timeScope are ignored here, and only a count of calls records the request,
        /// where the plugin opens that leaderboard's view for that time scope.
        /// </summary>
        public void ShowLeaderboardUIWithGlobalID(string globalID, eLeaderboardTimeScope timeScope, GameServiceViewClosed onCompletion)
        {
            if (LocalUser.IsAuthenticated) LeaderboardUIShown++;
            onCompletion?.Invoke(Error);
        }
    }
}
