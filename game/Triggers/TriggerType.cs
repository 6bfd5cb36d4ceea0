/*
 * Lists trigger kinds with explicit numbers from 0 for None to 15, so reordering members never
 * changes their values.
 */
namespace Welvalin.Triggers
{
    public enum TriggerType
    {
        None = 0,
        
        BallProduced = 1,
        LevelUnlocked = 2,
        LevelCompleted = 3,
        QuestStarting = 4,
        QuestCompleted = 5,
        OpenEpisode = 6,
        EnterToLevel = 7,
        AllInteractionObjectsConsumedForQuestsCollected = 8,
        TutorActivated = 9,
        TutorialEvent = 10,
        DialogComplete = 11,
        InteractionObjectBuilded = 12,
        SocialNetworkConnected = 13,
        EnoughConsumableTrigger = 14,

        /// <summary>
        /// False sits at 15, after the event kinds numbered 1 to 14.
        /// </summary>
        False = 15
        
        
    }
}
