/*
 * Serializable settings data for advertising limits. One top-level object holds arrays of
 * per-placement entries for level, episode and interstitial ads. Every entry inherits the enable
 * flag, available count, refresh period and cooldown from BaseAdvSettings and adds its own
 * placement key.
 */
using System;

namespace Welvalin.App.Advertising
{
    [Serializable]
    public class MarketingSettings
    {
        public int NumberOfLoosesToSkipLevel;

        public LevelAdvSettings[] LevelAdvSettings;

        public EpisodeAdvSettings[] EpisodeAdvSettings;

        public InterstitialAdvSettings[] InterstitialAdvSettings;
    }

    [Serializable]
    public class BaseAdvSettings
    {
        public bool IsEnabled;

        public int AvailableCount;

        public int RefreshPeriod;

        public int Cooldown;

        /// <summary>
        /// 24 * 60 gives 1440. Because the field is static, Unity serialization does not store it,
        /// and every instance sees the same value.
        /// </summary>
        public static int DefaultRefreshPeriod = 24 * 60;
    }

    [Serializable]
    public class LevelAdvSettings : BaseAdvSettings
    {
        public AdvTypeOnLevel LevelAdvPlacement;

        public int MaxCountPerLevel;
    }

    [Serializable]
    public class EpisodeAdvSettings : BaseAdvSettings
    {
        public EpisodeAdvPlacement EpisodeAdvPlacement;
    }

    [Serializable]
    public class InterstitialAdvSettings : BaseAdvSettings
    {
        public Interfaces.InterstitialType InterstitialType;

        public int AvailableFromLevel;
    }
}
