/*
 * Holds an achievement's iOS id and its Android ids keyed by publisher, and picks the Android id
 * for the configured publisher.
 */
using System.Collections.Generic;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;

namespace Welvalin.App.Achievments
{
    public class AchievmentId 
    {
        private readonly string _iOsId;
        private readonly Dictionary<PublisherType, string> _androidIds;

        public AchievmentId(
            string iIosId,
            Dictionary<PublisherType,string> androidIds)
        {
            _iOsId = iIosId;
            _androidIds = androidIds;
        }

        public string IosId
        {
            get => _iOsId;
        }
        
        public string AndroidId
        {
            // Looked up on every read, so a publisher absent from the table gives an empty string
            // rather than an exception.
            get => _androidIds.TryGetValue(Config.PublisherType, out var result)
                ? result
                : string.Empty;
        }

        /// <summary>
        /// Returns the Android id, not the iOS one.
        /// </summary>
        public string GetId()
        {
            return AndroidId;
        }
    }
}
