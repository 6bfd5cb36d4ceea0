/*
 * Every event-bus message exposes its kind through Type, so a handler given only an IMessage can
 * branch on it before casting to a concrete message. The codes are explicit integers from None =
 * -1 up to 53, so anything that stores or compares them depends on each member keeping its value;
 * new members belong at the end with a fresh number. This enum shares its name with the sharing
 * MessageType in Welvalin.App.NativeSharing.Messages, so a file that imports both namespaces must
 * qualify it.
 */
namespace Welvalin.EventSystem.Messages
{
    public interface IMessage
    {
        MessageType Type { get; }
    }

    public enum MessageType
    {
        /// <summary>
        /// None is -1, so a field left at its default value reads LevelUnlock, not None.
        /// </summary>
        None                                        =  -1,
        LevelUnlock                                 =   0,
        LevelComplete                               =   1,
        QuestStarted                                =   2,
        QuestComplete                               =   3,
        EnterToEpisode                              =   4,
        BallProduced                                =   5,
        UpgratInteractionObject                     =   6,
        TriggerActiveted                            =   7,
        InteractiveObjectEnabled                    =   8,
        InteractiveObjectBuilded                    =   9,
        EnterToLevel                                =  10,
        AllInteractionObjectsConsumedForQuests      =  11,
        InteractiveObjectEnabledWithConsumable      =  12,
        QuestTakeMessage                            =  13,
        TutorialActivated                           =  14,
        TutorialComplete                            =  15,
        DialogOpen                                  =  16,
        DialogComplete                              =  17,
        TutorialEvent                               =  18,
        BrickDestroyed                              =  19,
        SplashScreeOpen                             =  20,
        KingBrickHealthChanged                      =  21,
        SocialNetworkConnected                      =  22,
        ConsumableCountChanged                      =  23,
        AfterLevelCompletedFirstTime                =  24,
        AfterInteractionBuildingCompleted           =  25,
        BonusCaught                                 =  26,
        BonusAppeared                               =  27,
        DialogItemOpened                            =  28,
        ActionPerformed                             =  29,
        /// <summary>
        /// 30 is skipped: ActionPerformed is 29 and ChestOpened is 31, so a loop over 0 to 53 meets
        /// one unnamed code.
        /// </summary>
        ChestOpened                                 =  31,
        DialogNothingToShow                         =  32,
        ResourceAppeared                            =  33,
        UpgradeHouse                                =  34,
        MarketplaceExchangeFinished                 =  35,
        LevelLost                                   =  36,
        RewardedAdvWatched                          =  37,
        RewardTakenFromLevelComplete                =  38,
        OnApplicationPause                          =  39,
        SceneLoaded                                 =  40,
        AchievmentComplete                          =  41,
        PortalCompleted                             =  42,
        WrongBallLaunch                             =  43,
        InterfaceResourceChanged                    =  44,
        LevelCleaned                                =  45,
        ModalPanelOpened                            =  46,
        ModalPanelClosed                            =  47,
        ModalPanelStartShow                         =  48,
        BallCountChanged                            =  49,
        FifaLevelCompletedMessage                   =  50,
        FifaTourWin                                 =  51,
        FifaTourLoose                               =  52,
        /// <summary>
        /// Highest code in use; counting None, Enum.GetValues returns 54 members.
        /// </summary>
        OfferBoughtMessage                          =  53,
    }
}
