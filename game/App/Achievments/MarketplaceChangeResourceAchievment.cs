/*
 * Completes as soon as the market exchange manager holds at least one finished exchange position,
 * checked at startup and on each MarketplaceExchangeFinished message.
 */
using Welvalin.EventSystem.Messages;
using static Welvalin.Shared.Scripts.Game;

namespace Welvalin.App.Achievments
{
    public class MarketplaceChangeResourceAchievment : BaseAchievment
    {
        public MarketplaceChangeResourceAchievment(AchievmentId id) : base(id)
        {
            Messeges.Add(MessageType.MarketplaceExchangeFinished);
        }

        protected override void CheckCondition()
        {
            var localMarketPosition = MapManager.MarketExchangePositionManager;
            if (localMarketPosition.ExchangeFinishedPositions.Count > 0)
            {
                CompleteAchievement();
            }
        }
    }
}
