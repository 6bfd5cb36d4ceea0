/*
 * Completes when the map's current house belongs to the configured episode, checked at startup and
 * on each EnterToEpisode message.
 */
using Welvalin.EventSystem.Messages;
using static Welvalin.Shared.Scripts.Game;

namespace Welvalin.App.Achievments
{
    public class EnterToEpisodeAchievment : BaseAchievment
    {
        private int _episodeId;

        public EnterToEpisodeAchievment(AchievmentId id, int episodeId) : base(id)
        {
            _episodeId = episodeId;
            Messeges.Add(MessageType.EnterToEpisode);
        }

        protected override void CheckCondition()
        {
            var currentHouseId = MapManager.GetCurrentHouseId();
            var houseModel = MapManager.GetHouseById(currentHouseId);
            // A current house id with no model never completes the achievement.
            if (houseModel != null && houseModel.Settings.EpisodeId == _episodeId)
            {
                CompleteAchievement();
            }
        }
    }
}
