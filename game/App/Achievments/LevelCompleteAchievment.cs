/*
 * Completes once the given house reports IsOpened, checked at startup and on each LevelComplete
 * message; an unknown house id is ignored.
 */
using Welvalin.EventSystem.Messages;
using Welvalin.Map.Houses.Models;
using static Welvalin.Shared.Scripts.Game;

namespace Welvalin.App.Achievments
{
    public class LevelCompleteAchievment : BaseAchievment
    {
        private readonly int _houseId;

        public LevelCompleteAchievment(AchievmentId id, int houseId) : base(id)
        {
            _houseId = houseId;
            Messeges.Add(MessageType.LevelComplete);
        }

        protected override void CheckCondition()
        {
            var houseModel = MapManager.GetHouseById(_houseId);
            if (houseModel == null)
            {
                return; 
            }

            if (houseModel.IsOpened())
            {
                CompleteAchievement();
            }
        }
    }
}
