/*
 * Puts the fixed values that the build and its services need into one object: debug switches, iOS
 * and Android identifiers, the in-app product prefix, analytics keys, social login apps, the ad
 * platform, signing ids, the publisher, the leaderboard and the store page. Every field is
 * readonly and set only in the constructor, so a GameConfig never changes after it is created.
 */
using Welvalin.App.Advertising;
using Welvalin.Shared.Scripts.Enums;

namespace Welvalin.Shared.Scripts.Settings
{
    public class GameConfig
    {
        public readonly bool IsDevelopMode;
        public readonly bool IsDebugInfoEnabled;

        public readonly string IosBundleId;
        public readonly string ItunesAppId;

        public readonly string AndroidPackageName;
        public readonly string AndroidAppId;

        /// <summary>
        /// Given the same value as the iOS bundle id and the Android package name.
        /// </summary>
        public readonly string ShopProductIdPrefix;
        public readonly DevToDevSettings DevToDev;
        /// <summary>
        /// Each entry pairs a display name with an app id and a client token, and the constructor
        /// supplies one entry.
        /// </summary>
        public readonly FacebookAppSettings[] FacebookAppSettingses;
        public readonly AdvertisingPlatformType AdvPlatformType;

        public readonly string IosProvisionProfileId;
        public readonly string AppleDeveloperTeamId;

        public readonly PublisherType PublisherType;
        public readonly string LeaderBoardId;

        public readonly string AppLink;

        public GameConfig()
        {
            IsDevelopMode = false;
            IsDebugInfoEnabled = false;

            IosBundleId = "com.examplestudio.welvalin";
            ItunesAppId = "YOUR_ITUNES_APP_ID";

            AndroidPackageName = "com.examplestudio.welvalin";
            AndroidAppId = "YOUR_ANDROID_APP_ID";

            ShopProductIdPrefix = "com.examplestudio.welvalin";

            DevToDev = new DevToDevSettings("YOUR_DEVTODEV_APP_KEY", "YOUR_DEVTODEV_SECRET_KEY");

            FacebookAppSettingses = new[]
            {
                new FacebookAppSettings
                {
                    Name = "Welvalin",
                    AppId = "YOUR_FACEBOOK_APP_ID",
                    ClientToken = "YOUR_FACEBOOK_CLIENT_TOKEN"
                }
            };

            AdvPlatformType = AdvertisingPlatformType.Appodeal;

            IosProvisionProfileId = "YOUR_IOS_PROVISION_PROFILE_ID";
            AppleDeveloperTeamId = "YOUR_APPLE_TEAM_ID";

            PublisherType = PublisherType.Elvevio;

            LeaderBoardId = "YOUR_LEADERBOARD_ID";

            AppLink = "https://play.google.com/store/apps/details?id=com.examplestudio.welvalin";
        }
    }
}
