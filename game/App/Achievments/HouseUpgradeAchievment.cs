/*
 * Completes when the houses of one episode reach a required level, checked at startup and on each
 * UpgradeHouse message. The check covers either every house in the episode or at least one,
 * depending on the CheckType chosen in the constructor.
 */
using Welvalin.EventSystem.Messages;
using Welvalin.Map.Houses.Models;
using static Welvalin.Shared.Scripts.Game;

namespace Welvalin.App.Achievments
{
    public class HouseUpgradeAchievment : BaseAchievment
    {
        /// <summary>
        /// Any needs one house at or above the level; All needs every house there.
        /// </summary>
        public enum CheckType
        {
            Any,
            All,
        }

        private readonly int _houseLevel;
        private readonly int _episodeId;
        private readonly CheckType _checkType;

        public HouseUpgradeAchievment(AchievmentId id, int houseLevel, int episodeId, CheckType checkType) : base(id)
        {
            _houseLevel = houseLevel;
            _episodeId = episodeId;
            _checkType = checkType;
            Messeges.Add(MessageType.UpgradeHouse);
        }

        protected override void CheckCondition()
        {
            var housesInEpisode = MapManager.GetHouseModelsByEpisode(_episodeId);
            // Without this return, CheckAll over an empty array would yield true, so an episode
            // with no houses never completes the achievement.
            if (housesInEpisode == null || housesInEpisode.Length == 0)
            {
                return;
            }

            var isConditionFilled = _checkType == CheckType.All ? CheckAll(housesInEpisode) : CheckAny(housesInEpisode);

            if (isConditionFilled)
            {
                CompleteAchievement();
            }
        }

        /// <summary>
        /// Stops at the first house below the level. With levels {2, 3} and _houseLevel 3, it
        /// returns false.
        /// </summary>
        private bool CheckAll(HouseModel[] housesInEpisode)
        {
            var result = true;
            foreach (var houseModel in housesInEpisode)
            {
                if (houseModel.Level < _houseLevel)
                {
                    result = false;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Stops at the first house at or above the level. With levels {2, 3} and _houseLevel 3, it
        /// returns true.
        /// </summary>
        private bool CheckAny(HouseModel[] housesInEpisode)
        {
            var result = false;
            foreach (var houseModel in housesInEpisode)
            {
                if (houseModel.Level >= _houseLevel)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }
    }
}
