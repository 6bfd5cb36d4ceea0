/*
 * Names each tutorial, with None at -1.
 */
namespace Welvalin.Tutorial
{
    public enum TutorialType
    {
        None = -1,
        /// <summary>
        /// Later members count up implicitly, so DrawPaddleAboveTheHole is 13, and inserting one
        /// shifts all later values.
        /// </summary>
        LaunchBallAndUsePaddleTutorial = 0,
        MovableBricksAndBombingSpellTutorial,
        QuestPanelTutorial,
        MarketplaceAndQuestPanelTutorial,
        BombingSpellTutorial,
        FacebookTutorial,
        EnoughConsumableToBuildMarketTutorial,
        ProtectiveWallTutorial,
        SelectNewLevel,
        RepairLevel,
        UseFarm,
        LaunchBallForCombo,
        ResourceLimit,
        DrawPaddleAboveTheHole
    }
}
