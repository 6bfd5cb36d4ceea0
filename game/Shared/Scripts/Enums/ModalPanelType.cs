/*
 * Identifies each modal panel the UI can open; stored as a byte, so every value must stay within 0
 * to 255.
 */
namespace Welvalin.Shared.Scripts.Enums
{
    public enum ModalPanelType : byte
    {
        Shop,
        Rewards,
        Quests,
        StartLevel,
        NewStartLevel,
        BuyTurn,
        BuySpell,
        EndLevel,
        BuildConfirmation,
        PausePanel,
        RepairInteractionObject,
        MarketPlaceInteractionObject,
        Chest,
        TakeShopItem,
        Worlds,
        SimpleBallCookingSlotModal,
        SkilledBallCookingSlotModal,
        NotEnoughResourcesModal,
        NotEnoughSimpleBallModal,
        NotEnoughConsumableModal,
        NoInternetModal,
        BuyBall,
        SettingsModal,
        FacebookConnectModal,
        NoEnergyToStartModal,
        PauseModal,
        BuyFireBuff,
        TooDifficultModal,
        ChestPopup,
        ExitModal,
        StartLevelModal,
        UpgradeHouseModal,
        UseSpellPanel,
        ShareNewWorldPanel,
        ShareCompletedAchievementPanel,
        
        /// <summary>
        /// CleanLevelPanel is pinned to 40, leaving 35 to 39 unused; LevelGoal and LanguagesModal
        /// follow as 41 and 42.
        /// </summary>
        CleanLevelPanel = 40,
        LevelGoal,
        LanguagesModal,
        
        /// <summary>
        /// The Fifa group continues the count from 43 to 51 and OfferModal becomes 52, so inserting
        /// a member above shifts every later value.
        /// </summary>
        FifaNewEventModal,
        FifaStatisticsModal,
        FifaRulesModal,
        FifaStartTourModal,
        FifaBuyTurnPanel,
        FifaCooldownInfoModal,
        FifaLooseTourModal,
        FifaEventCompleteModal,
        FifaStartLevelModal,
        

        OfferModal

    }
}
